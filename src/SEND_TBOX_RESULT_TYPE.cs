/// <summary>
/// continue_type of a treasure-level result that ran out of time (after the ContinueType values).
/// </summary>
public enum SEND_TBOX_RESULT_TYPE
{
	TIMEOUT = 4,
}
