/// <summary>
/// The server's coppa_policy.
/// </summary>
public enum COPPACPolicyType
{
	OFF = 0,
	CHECK_AT_LOGIN = 1,
}
