// Stand-in for Unity's UnityEngine.UI layout (LayoutElement, VerticalLayoutGroup, CanvasScaler, LayoutRebuilder): settings kept, layout inert.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public float minWidth { get; set; } = -1;
		public float minHeight { get; set; } = -1;
		public float preferredHeight { get; set; } = -1;
	}

	[RequireComponent(typeof(RectTransform))]
	public class VerticalLayoutGroup : UIBehaviour { }

	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
		public float matchWidthOrHeight { get; set; }
	}

	public static class LayoutRebuilder
	{
		// Nothing is laid out here: positions stay where the code put them.
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}
}
