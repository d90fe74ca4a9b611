/// <summary>
/// Loading-screen tips. A tip row from the server names its kind by ToolTipType; LEVEL tips are
/// tied to levels (a list of levels, or a range).
/// </summary>
public static class ToolTip
{
	public enum ToolTipType
	{
		NONE = 0,
		LEVEL = 1,
	}
}
