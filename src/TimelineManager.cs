using UniRx;

/// <summary>
/// The phase the level is in. The board takes a finger only in ReadyInput; hints, goal hints and
/// the game flow follow the changes of currentEventTypeRxProp.
/// </summary>
public class TimelineManager : Singleton<TimelineManager>
{
	public enum EventType
	{
		None,
		GameStart,
		StartSlide,
		ReadyInput,
		PlayTurn,
		Finale,
		GameFailEnd,
	}

	protected TimelineManager() { }

	public ReactiveProperty<EventType> currentEventTypeRxProp = new ReactiveProperty<EventType>(EventType.None);

	public void SetEventType(EventType eventType)
	{
		currentEventTypeRxProp.Value = eventType;
	}
}
