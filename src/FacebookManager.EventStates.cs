public partial class FacebookManager : Singleton<FacebookManager>
{
	/// <summary>
	/// SendAppEventCoppa states of the age popup.
	/// </summary>
	public static class CoppaState
	{
		public const int ASK = 0;
		public const int AGREE = 1;
	}

	/// <summary>
	/// SendAppEventPPFunnel steps of the age and privacy popup.
	/// </summary>
	public static class PPFunnelState
	{
		public const int ASK = 1;
		public const int ANSWER = 2;
		public const int ASK_7 = 7;
		public const int ANSWER_8 = 8;
	}

	/// <summary>
	/// SendAppEventLifeShopTracking steps (see also GameConstant's life-shop steps).
	/// </summary>
	public enum LifeshopTracker
	{
		NO_LIFE_RETRY = 11,
	}
}
