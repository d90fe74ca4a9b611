namespace NotifyMessage
{
	/// <summary>
	/// Kinds of on-screen notice; NotifyMessageManager.listPrefabs follows this order.
	/// </summary>
	public enum eType
	{
	}
}
