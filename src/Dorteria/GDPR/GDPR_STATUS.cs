namespace Dorteria.GDPR
{
	/// <summary>
	/// Whether the player accepted the privacy terms.
	/// </summary>
	public enum GDPR_STATUS
	{
		NOT_ACCPETED = 0,
		ACCEPTED = 1,
	}
}
