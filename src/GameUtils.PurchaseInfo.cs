public partial class GameUtils
{
    /// <summary>
    /// Calls the two-argument overload with false as its second argument.
    /// </summary>
    public static void SetCoinPurchaseInfo(int cid)
    {
        SetCoinPurchaseInfo(cid, false);
    }

    /// <summary>
    /// Same pattern, for packages.
    /// </summary>
    public static void SetPackagePurchaseInfo(int pid)
    {
        SetPackagePurchaseInfo(pid, false);
    }
}
