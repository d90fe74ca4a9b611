using UnityEngine;

namespace Dorteria.UnityEngine.UI.Ext
{
	/// <summary>
	/// A dynamic scroll list running from the bottom up: index 0 is at the bottom of the content.
	/// </summary>
	public class DynamicScrollRectVerticalReverse : DynamicScrollRect
	{
		protected override Vector2 Direction
		{
			get { return new Vector2(0f, 1f); }
		}
	}
}
