/*
 * Plain data holder with an enabled flag, four URL strings and a level; the constructor starts it
 * disabled, with empty URLs and level 50.
 */
using JsonFx.Json;

public class StudioCrossPromotionInfo
{
	public bool enabled;
	public string urlAOS;
	public string urlAWS;
	public string urlIOS;
	public string urlImage;
	public int level;

    public StudioCrossPromotionInfo()
    {
        this.enabled = false;
        this.urlAOS = string.Empty;
        this.urlAWS = string.Empty;
        this.urlIOS = string.Empty;
        this.urlImage = string.Empty;
        this.level = 50;
    }
}
