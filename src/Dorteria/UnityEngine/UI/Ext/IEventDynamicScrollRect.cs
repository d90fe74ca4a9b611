using UnityEngine;

namespace Dorteria.UnityEngine.UI.Ext
{
	/// <summary>
	/// Owner of a dynamic scroll list: fills a pooled item object for the index it is moved to and
	/// returns the object to show there.
	/// </summary>
	public interface IEventDynamicScrollRect
	{
		GameObject GetReplaceObject(GameObject replaceObj, int index);
	}
}
