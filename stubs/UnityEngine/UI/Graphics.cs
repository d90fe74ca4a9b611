// Stand-in for Unity's UnityEngine.UI graphics (Graphic, MaskableGraphic, Text, Image, RawImage): they hold what would be drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public virtual string text { get; set; } = "";
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public float lineSpacing { get; set; } = 1;
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		// The object takes the sprite's size in pixels.
		public void SetNativeSize()
		{
			// Unity's SetNativeSize also sets anchorMax to anchorMin and divides the rect by the
			// sprite's pixels-per-unit ratio; this stub does neither.
			if (sprite != null && rectTransform != null)
				rectTransform.sizeDelta = sprite.rect.size;
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public void SetNativeSize()
		{
			if (texture != null && rectTransform != null)
				rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
		}
	}
}
