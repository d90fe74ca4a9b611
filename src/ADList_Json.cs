using System;

/// <summary>
/// One ad rule from game init. Interstitial types come in pairs (see InterstitialInfo.Init);
/// exclude_country is a comma-separated list of country codes.
/// </summary>
[Serializable]
public class ADList_Json
{
	public int ad_type;
	public int ad_activation;
	public int unlock_level;
	public int reg_since_ago;
	public string exclude_country = string.Empty;
	public int play_count;
	public int shown_to_payer;
	public int view_limit;
}
