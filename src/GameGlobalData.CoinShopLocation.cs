public partial class GameGlobalData
{
    /// <summary>
    /// Where the coin shop was opened from (the values of CoinShopLocation).
    /// </summary>
    public enum eCOINS_SHOP_LOCATION
    {
        LOBBY = 0,
        START_POPUP = 1,
        INGAME_POPUP = 2,
        MOVE_POPUP = 3,
        LIFE_POPUP = 4,
        EVENT_POPUP = 5,
    }
}
