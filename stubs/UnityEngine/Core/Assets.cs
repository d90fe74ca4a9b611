// Stand-in for Unity's asset types (Texture, Texture2D, Sprite, TextAsset, AudioClip, Material, Font, ScriptableObject).
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		// Takes the size from a PNG or JPEG header; nothing is decoded to pixels, since nothing is drawn.
		public bool LoadImage(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 24)
				return false;
			if (bytes[0] == 0x89 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
			{
				width = (bytes[16] << 24) | (bytes[17] << 16) | (bytes[18] << 8) | bytes[19];
				height = (bytes[20] << 24) | (bytes[21] << 16) | (bytes[22] << 8) | bytes[23];
				return true;
			}
			for (int i = 2; bytes[0] == 0xFF && bytes[1] == 0xD8 && i + 8 < bytes.Length;)
			{
				if (bytes[i] != 0xFF)
					return false;
				byte marker = bytes[i + 1];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					height = (bytes[i + 5] << 8) | bytes[i + 6];
					width = (bytes[i + 7] << 8) | bytes[i + 8];
					return true;
				}
				i += 2 + ((bytes[i + 2] << 8) | bytes[i + 3]);
			}
			return false;
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		// A sprite covering a whole texture, named after it.
		internal static Sprite Of(Texture2D texture) =>
			new Sprite { texture = texture, rect = new Rect(0, 0, texture.width, texture.height), name = texture.name };
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		internal TextAsset(byte[] bytes) { data = bytes; }
		public byte[] bytes => data;
		public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
		public override string ToString() => text;
	}

	// Blank clips (no audio is loaded) last no time.
	public sealed class AudioClip : Object
	{
		public float length => 0;
	}
	public sealed class Material : Object { }
	public sealed class Font : Object { }
	public class ScriptableObject : Object { }
}
