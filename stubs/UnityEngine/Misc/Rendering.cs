// Stand-in for Unity's Camera, Canvas, Renderer, MeshRenderer, SpriteRenderer, ParticleSystem and ParticleSystemRenderer: settings kept, nothing drawn.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// The first enabled camera of an active object tagged "MainCamera".
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
	}

	public class Canvas : Behaviour
	{
		public bool overrideSorting { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component { }
}
