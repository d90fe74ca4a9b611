using System;

/// <summary>
/// A level marked hard in game init (hardLevelList).
/// </summary>
[Serializable]
public class HardLevelInfo
{
	public int gid;
}
