namespace Dorteria.GDPR
{
	/// <summary>
	/// The server's gdpr_status number; no value is read by name.
	/// </summary>
	public enum AgreementStatus
	{
	}
}
