using System;
using System.Collections.Generic;

/// <summary>
/// Saved as JSON through LocalDataManager.SetPopupViewCountJson.
/// </summary>
[Serializable]
public class PopupViewCountList
{
	public List<PopupViewCount> list = new List<PopupViewCount>();
}
