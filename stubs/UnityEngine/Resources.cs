// Stand-in for Unity's UnityEngine API: Resources, read from the game's Resources folder, and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>The contents of a text or .bytes file under Resources.</summary>
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		/// <summary>For the host: a text asset holding these bytes.</summary>
		public TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; name = ""; }

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }

		public override string ToString() { return text; }
	}

	/// <summary>
	/// Loads assets from rootPath (Unity's Assets/Resources; by default the first
	/// game/Resources found above the program or the working directory). A path
	/// names a file without its extension, as in Unity. .bytes/.txt/.xml/.json/.csv/.html files
	/// give a TextAsset; images a blank Texture2D of the file's PNG size; .mat a Material (its
	/// mainTexture: an image of the same name beside it, else a blank texture); sound files an
	/// AudioClip; a missing file, or a file that cannot be the requested type, gives null.
	/// The same file gives the same object each time until UnloadAsset.
	/// </summary>
	public static class Resources
	{
		static readonly string[] TextExtensions = { ".bytes", ".txt", ".xml", ".json", ".csv", ".html", ".htm", ".yaml" };
		static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".gif", ".bmp" };
		static readonly string[] AudioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Added = new Dictionary<string, Object>();
		static string s_Root;

		public static string rootPath
		{
			get
			{
				if (s_Root == null) s_Root = FindDefaultRoot();
				return s_Root;
			}
			set
			{
				s_Root = value == null ? null : Path.GetFullPath(value);
				ClearCache();
			}
		}

		static string FindDefaultRoot()
		{
			foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string candidate = Path.Combine(d.FullName, "game", "Resources");
					if (Directory.Exists(candidate)) return candidate;
				}
			return Path.Combine(Directory.GetCurrentDirectory(), "Resources");
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		/// <summary>For the host and tests: Load(path) gives this object, as a prefab saved at that path under Resources would (a file there still wins).</summary>
		public static void AddAsset(string path, Object asset) { s_Added[path.Replace('\\', '/').Trim('/')] = asset; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			path = path.Replace('\\', '/').Trim('/');
			Object asset = LoadFile(path, systemTypeInstance), added;
			if (asset == null && s_Added.TryGetValue(path, out added) && added && systemTypeInstance.IsInstanceOfType(added)) asset = added;
			return asset;
		}

		static Object LoadFile(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(rootPath, Path.GetDirectoryName(path) ?? "");
			string baseName = Path.GetFileName(path);
			if (!Directory.Exists(dir) || baseName.Length == 0) return null;
			string[] files = Directory.GetFiles(dir);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (Path.GetFileNameWithoutExtension(file) != baseName || file.EndsWith(".meta")) continue;
				Object asset;
				if (!s_Cache.TryGetValue(file, out asset) || !asset)
				{
					asset = FromFile(file);
					if (asset == null) continue;
					s_Cache[file] = asset;
				}
				if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
			}
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		/// <summary>Every asset in the folder and its subfolders (or the one file that the path names).</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			path = (path ?? "").Replace('\\', '/').Trim('/');
			string dir = Path.Combine(rootPath, path);
			if (Directory.Exists(dir))
			{
				List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
				files.Sort(StringComparer.Ordinal);
				foreach (string file in files)
				{
					if (file.EndsWith(".meta")) continue;
					string rel = Path.GetRelativePath(rootPath, file).Replace('\\', '/');
					string noExt = rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
					Object asset = Load(noExt, systemTypeInstance);
					if (asset != null && !list.Contains(asset)) list.Add(asset);
				}
			}
			else
			{
				Object asset = Load(path, systemTypeInstance);
				if (asset != null) list.Add(asset);
			}
			return list.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> kv in s_Cache)
				if (ReferenceEquals(kv.Value, assetToUnload)) keys.Add(kv.Key);
			foreach (string k in keys) s_Cache.Remove(k);
		}

		/// <summary>Every object, active or not, plus the loaded assets, of the given type.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindObjects(type, true); }

		internal static IEnumerable<Object> LoadedAssets(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (Object o in s_Cache.Values)
				if (type.IsInstanceOfType(o) && o && !list.Contains(o)) list.Add(o);
			return list;
		}

		internal static void ClearCache() { s_Cache.Clear(); s_Added.Clear(); }

		static bool Has(string[] list, string ext) { return Array.IndexOf(list, ext) >= 0; }

		static Object FromFile(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			string name = Path.GetFileNameWithoutExtension(file);
			Object asset = null;
			if (Has(TextExtensions, ext)) asset = new TextAsset(File.ReadAllBytes(file));
			else if (Has(ImageExtensions, ext)) asset = BlankTexture(file);
			else if (ext == ".mat")
			{
				Texture2D tex = null;
				foreach (string image in ImageExtensions)
					if (File.Exists(Path.ChangeExtension(file, image))) { tex = BlankTexture(Path.ChangeExtension(file, image)); break; }
				if (tex == null) tex = new Texture2D(256, 256) { name = name };
				asset = new Material(Shader.Find("Sprites/Default")) { mainTexture = tex };
			}
			else if (Has(AudioExtensions, ext)) asset = AudioClip.FromFile(name, File.ReadAllBytes(file));
			else if (ext == ".ttf" || ext == ".otf" || ext == ".fontsettings") asset = new Font();
			if (asset == null) return null;
			asset.name = name;
			return asset;
		}

		static Texture2D BlankTexture(string file)
		{
			byte[] head = new byte[24];
			using (FileStream fs = File.OpenRead(file)) fs.ReadAtLeast(head, head.Length, false);
			int w, h;
			if (!Texture2D.PngSize(head, out w, out h)) { w = 256; h = 256; }
			return new Texture2D(w, h, TextureFormat.ARGB32, false) { name = Path.GetFileNameWithoutExtension(file) };
		}
	}
}
