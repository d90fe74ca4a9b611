namespace Dorteria.GDPR
{
	/// <summary>
	/// The server's gdpr_policy.
	/// </summary>
	public enum GDPRPolicyType
	{
		USE_COMPANY = 0,
		NRU = 1,
		ALL = 2,
		OFF = 3,
	}
}
