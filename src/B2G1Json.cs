using System;

/// <summary>
/// Buy-2-get-1 settings from game init (payExtraInfo): code 200 = event active, popCoolTime in
/// seconds.
/// </summary>
[Serializable]
public class B2G1Json
{
	public int code;
	public int popCoolTime;
}
