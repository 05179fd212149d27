// Stand-in for the Unity engine API: shaders, materials, textures, cameras, sprites and renderers; nothing is drawn, what is set is kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Shader
	{
		internal static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

		public static int PropertyToID(string name) { return Engine.Hash(name); }

		public static void SetGlobalFloat(string name, float value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalFloat(int id, float value) { s_Globals[id] = value; }
		public static void SetGlobalColor(int id, Color value) { s_Globals[id] = value; }

		public static float GetGlobalFloat(string name) { return GetGlobalFloat(PropertyToID(name)); }
		public static float GetGlobalFloat(int id) { return s_Globals.TryGetValue(id, out object v) ? (float)v : 0; }
		public static Color GetGlobalColor(string name) { return GetGlobalColor(PropertyToID(name)); }
		public static Color GetGlobalColor(int id) { return s_Globals.TryGetValue(id, out object v) ? (Color)v : default(Color); }
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

		static int Id(string name) { return Shader.PropertyToID(name); }

		public void SetTexture(string name, Texture value) { m_Values[Id(name)] = value; }
		public void SetFloat(string name, float value) { m_Values[Id(name)] = value; }
		public void SetColor(int id, Color value) { m_Values[id] = value; }
		public void SetTextureScale(string name, Vector2 value) { m_Values[Id(name + "_ST")] = value; }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { ARGB32 = 5 }
	public enum RenderTextureFormat { ARGB32 = 0 }

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		readonly Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			m_Pixels = new Color[width * height];
		}

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors) { System.Array.Copy(colors, m_Pixels, m_Pixels.Length); }

		// Nothing is ever drawn, so the active render texture, or else the screen, holds black pixels.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture from = RenderTexture.active;
			int sw = from != null ? from.width : Screen.width, sh = from != null ? from.height : Screen.height;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++) {
					int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
					if (sx >= 0 && sy >= 0 && sx < sw && sy < sh && dx >= 0 && dy >= 0 && dx < width && dy < height)
						m_Pixels[dy * width + dx] = Color.black;
				}
		}

		/// <summary>
		/// Does nothing here, while Unity's Apply uploads changed pixels to the GPU; GetPixels
		/// reads the kept array either way.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5;
		public float fieldOfView = 60;
		public RenderTexture targetTexture;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get {
				foreach (Behaviour b in Engine.s_Behaviours)
					if (b is Camera c && c.isActiveAndEnabled && c.tag == "MainCamera")
						return c;
				return null;
			}
		}

		public void Render() { }

		// Orthographic projection through the camera's transform: 0..1 across the view, z the depth along it.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(p.x / (2 * orthographicSize * aspect) + 0.5f, p.y / (2 * orthographicSize) + 0.5f, p.z);
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}

	public class TrailRenderer : Component
	{
		public void Clear() { }
	}

	public class ParticleSystem : Component
	{
	}

	public struct LayerMask
	{
		static readonly string[] s_Builtin = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
		internal static readonly List<string> s_Custom = new List<string>();

		// Built-in names keep Unity's indexes; any other name gets the next free index from 8 on first use.
		public static int NameToLayer(string layerName)
		{
			// An unknown name is given a layer here, unlike Unity, which returns -1 for a name
			// that no layer has.
			int i = System.Array.IndexOf(s_Builtin, layerName);
			if (i >= 0)
				return i;
			if (!s_Custom.Contains(layerName))
				s_Custom.Add(layerName);
			return 8 + s_Custom.IndexOf(layerName);
		}
	}
}
