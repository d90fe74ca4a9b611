// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, pointer event data and the handler interfaces.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	/// <summary>
	/// This stub's BaseEventData is built with no arguments, unlike Unity's, whose only constructor
	/// takes the EventSystem the event belongs to.
	/// </summary>
	public class BaseEventData { }

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	// What a finger did: the host fills it when it presses a control.
	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }
		public InputButton button { get; set; }
		public Vector2 position { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
