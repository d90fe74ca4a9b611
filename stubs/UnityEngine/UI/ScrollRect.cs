// Stand-in for Unity's UnityEngine.UI.ScrollRect: the scrolled content and its inertia; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour
	{
		[HideInInspector] [SerializeField] RectTransform m_Content;
		public Vector2 velocity { get; set; }

		// A scroll view from a missing prefab had its content wired: a blank child stands in for it.
		public RectTransform content
		{
			get
			{
				if (m_Content is null && gameObject.isPlaceholder)
				{
					var go = new GameObject("Content", true, true, gameObject.isAsset);
					go.transform.SetParent(transform, false);
					m_Content = (RectTransform)go.transform;
				}
				return m_Content;
			}
			set => m_Content = value;
		}
	}
}
