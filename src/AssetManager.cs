using UnityEngine;

/// <summary>
/// Loads UI and FX prefabs by name from Resources (UI/ and FX/).
/// </summary>
public static class AssetManager
{
	public static GameObject LoadUI(string prefabName)
	{
		return Resources.Load<GameObject>("UI/" + prefabName);
	}

	public static GameObject LoadFX(string prefabName)
	{
		return Resources.Load<GameObject>("FX/" + prefabName);
	}
}
