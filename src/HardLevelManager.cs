/*
 * Holds the gids from the hard-level list in a set that Initialize rebuilds and IsHardLevel looks
 * up.
 */
using System.Collections.Generic;

/// <summary>
/// Knows which levels game init marked as hard.
/// </summary>
public class HardLevelManager : Singleton<HardLevelManager>
{
	protected HardLevelManager() { }

	private HashSet<int> hardLevels = new HashSet<int>();

	public void Initialize(List<HardLevelInfo> hardLevelList)
	{
		// Cleared first, so each call replaces the last list; a null list leaves no level hard.
		hardLevels.Clear();
		if (hardLevelList == null)
		{
			return;
		}
		foreach (HardLevelInfo info in hardLevelList)
		{
			hardLevels.Add(info.gid);
		}
	}

	public bool IsHardLevel(int level)
	{
		return hardLevels.Contains(level);
	}
}
