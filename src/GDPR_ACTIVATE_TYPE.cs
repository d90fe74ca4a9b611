/// <summary>
/// Who is asked for consent: everyone, new players only, or no one.
/// </summary>
public enum GDPR_ACTIVATE_TYPE
{
	ALL,
	NRU_ONLY,
	OFF,
}
