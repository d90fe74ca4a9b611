public partial class CoppaGDPRChecker : Singleton<CoppaGDPRChecker>
{
    /// <summary>
    /// Age states as the app-event queue names them: a child is a player under 13.
    /// </summary>
    public static class eAUTH_AGE_STATE
    {
        public const CoppaAgeState KID = CoppaAgeState.UNDER;
    }
}
