/// <summary>
/// Amazon challenge: the moments at which a challenge reward is asked for.
/// </summary>
public class AWSChallenge
{
	public enum MOMENT_TYPE
	{
		level50,
		level150,
		treasure5,
	}
}
