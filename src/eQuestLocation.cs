/// <summary>
/// Values of GameGlobalData.questProcessBy.
/// </summary>
public static class eQuestLocation
{
	public const int QUEST_MENU = 1;
}
