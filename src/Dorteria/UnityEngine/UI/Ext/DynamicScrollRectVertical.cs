using UnityEngine;

namespace Dorteria.UnityEngine.UI.Ext
{
	/// <summary>
	/// A dynamic scroll list running from the top down.
	/// </summary>
	public class DynamicScrollRectVertical : DynamicScrollRect
	{
		protected override Vector2 Direction
		{
			get { return new Vector2(0f, -1f); }
		}
	}
}
