using System;

/// <summary>
/// Views left of one session-start popup; name is the popup id.
/// </summary>
[Serializable]
public class PopupViewCount
{
	public int name;
	public int count;
}
