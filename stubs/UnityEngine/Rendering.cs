// Stand-in for Unity's UnityEngine API: meshes, renderers, materials, shaders, textures, sprites and fonts, kept as data (nothing is drawn).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Mesh() { name = ""; }

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }

		public void Clear()
		{
			vertices = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
			colors = new Color[0];
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			Vector3[] v = vertices;
			if (v.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(v[0], Vector3.zero);
			foreach (Vector3 p in v) b.Encapsulate(p);
			bounds = b;
		}

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.vertices = (Vector3[])vertices.Clone();
			m.uv = (Vector2[])uv.Clone();
			m.triangles = (int[])triangles.Clone();
			m.colors = (Color[])colors.Clone();
			return m;
		}
	}

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;

		/// <summary>The mesh; reading it without one creates an empty mesh, as Unity does.</summary>
		public Mesh mesh
		{
			// Unity's getter first duplicates an assigned shared mesh so edits stay with this
			// object; this stub returns the assigned mesh itself.
			get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; }
			set { m_Mesh = value; }
		}
	}

	public class Renderer : Component
	{
		Material m_Material;

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

		/// <summary>Unity 4's shadow switch.</summary>
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public enum SpriteMeshType
	{
		FullRect = 0,
		Tight = 1
	}

	/// <summary>A sprite cut from a texture; only its name is kept (nothing is drawn).</summary>
	public sealed class Sprite : Object
	{
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return new Sprite { name = texture != null ? texture.name : "" };
		}
	}

	/// <summary>A shader by name; every name is found (nothing is drawn).</summary>
	public sealed class Shader : Object
	{
		/// <summary>
		/// Unity returns null for a name it has no shader for; here each call builds a new Shader,
		/// so two calls with one name give unequal objects.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; name = ""; }

		public Material(Material source)
		{
			shader = source.shader;
			mainTexture = source.mainTexture;
			name = source.name;
		}

		internal Shader shader { get; set; }
		public Texture mainTexture { get; set; }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		BGRA32 = 14,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
		ATC_RGB4 = 35,
		ATC_RGBA8 = 36,
		ATF_RGB_DXT1 = 38,
		ATF_RGBA_JPG = 39,
		ATF_RGB_JPG = 40
	}

	/// <summary>A texture kept as a pixel array (made on first use); PNG sizes are read from the file header.</summary>
	public sealed class Texture2D : Texture
	{
		Color[] m_Pixels;
		bool m_Mipmap;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
			m_Mipmap = mipmap;
			name = "";
		}

		public TextureFormat format { get; private set; }

		public int mipmapCount
		{
			get
			{
				if (!m_Mipmap) return 1;
				int n = 1;
				for (int s = Math.Max(m_Width, m_Height); s > 1; s >>= 1) n++;
				return n;
			}
		}

		Color[] Pixels
		{
			get
			{
				if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height) m_Pixels = new Color[m_Width * m_Height];
				return m_Pixels;
			}
		}

		public Color[] GetPixels() { return (Color[])Pixels.Clone(); }

		/// <summary>Only level 0 exists; other mip levels read as level 0.</summary>
		public Color[] GetPixels(int miplevel) { return GetPixels(); }

		/// <summary>
		/// Levels other than 0 are ignored, whereas Unity writes the colors into that mip level.
		/// </summary>
		public void SetPixels(Color[] colors, int miplevel) { if (miplevel == 0) SetPixels(colors); }

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) Pixels[y * m_Width + x] = color;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Width * m_Height) throw new ArgumentException("Array size must be at least width*height");
			m_Pixels = (Color[])colors.Clone();
		}

		internal Color GetPixel(int x, int y)
		{
			// Out-of-range coordinates clamp to the edge pixel here; Unity's GetPixel is public
			// and clamps or repeats by the texture's wrap mode.
			if (m_Width == 0 || m_Height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return Pixels[y * m_Width + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color a = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color b = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(a, b, fy);
		}

		/// <summary>Reads from RenderTexture.active; nothing is ever drawn there, so the area becomes clear.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			Color[] p = Pixels;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
				{
					int px = destX + x, py = destY + y;
					if (px >= 0 && py >= 0 && px < m_Width && py < m_Height) p[py * m_Width + px] = Color.clear;
				}
		}

		/// <summary>
		/// Does nothing: no mip levels are rebuilt, and pixels stay readable after
		/// makeNoLongerReadable, whereas Unity uploads the texture and then refuses pixel reads
		/// when that flag is set.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

		/// <summary>Takes the size from PNG data (the pixels stay blank); false if the data is no PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			// Unity also loads JPG data and its pixels; here JPG fails this check and the call
			// returns false.
			if (!PngSize(data, out w, out h)) return false;
			m_Width = w;
			m_Height = h;
			m_Pixels = null;
			return true;
		}

		internal static bool PngSize(byte[] data, out int width, out int height)
		{
			width = height = 0;
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		/// <summary>Encodes the pixels as an 8-bit RGBA PNG.</summary>
		public byte[] EncodeToPNG()
		{
			Color[] p = Pixels;
			byte[] raw = new byte[(m_Width * 4 + 1) * m_Height];
			int i = 0;
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw[i++] = 0;
				for (int x = 0; x < m_Width; x++)
				{
					Color c = p[y * m_Width + x];
					raw[i++] = ToByte(c.r); raw[i++] = ToByte(c.g); raw[i++] = ToByte(c.b); raw[i++] = ToByte(c.a);
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, (uint)m_Width);
			BigEndian(ihdr, 4, (uint)m_Height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static byte ToByte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255f); }

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xffffffff;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, ~crc);
			s.Write(tail, 0, 4);
		}

		internal override Object CloneAsset()
		{
			Texture2D t = (Texture2D)base.CloneAsset();
			if (m_Pixels != null) t.m_Pixels = (Color[])m_Pixels.Clone();
			return t;
		}
	}

	public sealed class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
	}

	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	/// <summary>Unity 4's glyph record.</summary>
	public struct CharacterInfo
	{
		public Rect uv;
		public Rect vert;
		public float width;
		public bool flipped;
	}

	/// <summary>
	/// A dynamic font. Requested characters get simple metrics (a box 0.6 of the size wide and as
	/// tall as the size) in a blank texture; nothing is rasterised.
	/// </summary>
	public sealed class Font : Object
	{
		public delegate void FontTextureRebuildCallback();

		readonly HashSet<string> m_Requested = new HashSet<string>();

		internal Font() { name = ""; material = new Material(Shader.Find("Font")) { mainTexture = new Texture2D(256, 256) }; }

		public Material material { get; private set; }

		public FontTextureRebuildCallback textureRebuildCallback { get; set; }

		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
			foreach (char c in characters ?? "") m_Requested.Add(c + ":" + size + ":" + style);
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			info = new CharacterInfo();
			if (!m_Requested.Contains(ch + ":" + size + ":" + style)) return false;
			float w = ch == ' ' ? size * 0.3f : size * 0.6f;
			info.width = w;
			info.vert = new Rect(0f, 0f, w, -size);
			info.uv = new Rect(0f, 0f, 0f, 0f);
			return true;
		}
	}

	/// <summary>Immediate-mode GUI; nothing is drawn, but the last frame's DrawTexture calls are kept in drawn.</summary>
	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }

		/// <summary>What the last frame's OnGUI drew: each texture's screen rectangle (origin top left) and GUI.color.</summary>
		public static readonly List<KeyValuePair<Rect, Color>> drawn = new List<KeyValuePair<Rect, Color>>();

		public static void DrawTexture(Rect position, Texture image) { drawn.Add(new KeyValuePair<Rect, Color>(position, color)); }
	}

	/// <summary>Editor gizmos; drawing does nothing.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
