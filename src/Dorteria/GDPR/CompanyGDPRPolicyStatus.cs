namespace Dorteria.GDPR
{
	/// <summary>
	/// The company consent policy (gdpr_dorteria.status), numbered as GDPRPolicyType.
	/// </summary>
	public enum CompanyGDPRPolicyStatus
	{
		UNKNOWN = 0,
		NRU = 1,
		ALL = 2,
		OFF = 3,
	}
}
