/// <summary>
/// Header of the league inform popup (LeagueInformPopup.ShowPopup, as Showpopup ids 28 to 30 pass 0 to 2).
/// </summary>
public enum HEADER_TYPE
{
	HEADER_TYPE__PROMOTION = 1,
	HEADER_TYPE__DEMOTION = 2,
}
