/// <summary>
/// TreasureContinuePopup.index: 0 is the plain continue layout.
/// </summary>
public enum TREASURE_POPUP_TYPE
{
	TREAUSRE_SCORE_KEEP = 1,
}
