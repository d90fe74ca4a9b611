/// <summary>
/// A league member or friend as parsed from the server (NetworkManager.ParseUserInfo, league_rank).
/// </summary>
public class UserInfo
{
	public string ca_uid;
	public string fb_uid;
	public string fname;
	public string name;
	public string fbImgsrc;
	public int gameLevel;
	public int starPoint;
	public int goldPoint;
	public int coin;
	public int sendAbleTime;
	public int honor_point;
	public int leagueRank;
}
