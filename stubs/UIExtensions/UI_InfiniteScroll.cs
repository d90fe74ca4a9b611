// Stand-in for Unity UI Extensions' UI_InfiniteScroll: nothing is drawn here, so wrapping the scroll's items end to end moves nothing seen; it logs what it wraps.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
	public class UI_InfiniteScroll : MonoBehaviour
	{
		public void Init(int itemCount)
		{
			ScrollRect scroll = GetComponent<ScrollRect>();
			int items = scroll != null && scroll.content != null ? scroll.content.childCount : 0;
			Debug.Log("[UI_InfiniteScroll stand-in] " + name + ": " + items + " items wrap endlessly (" + itemCount + ")");
		}
	}
}
