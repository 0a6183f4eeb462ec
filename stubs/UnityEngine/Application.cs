// Stand-in for Unity's UnityEngine API: Application, RuntimePlatform, AsyncOperation, Debug and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		XBOX360 = 10,
		Android = 11
	}

	/// <summary>
	/// The running app. platform is Android; persistentDataPath and dataPath may be set by the
	/// host; OpenURL and Quit only print to standard output (Quit also saves PlayerPrefs and sends
	/// OnApplicationQuit); LoadLevel loads a scene that the host registered with Engine.RegisterLevel.
	/// </summary>
	public static class Application
	{
		static string s_PersistentDataPath;

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		public static bool isPlaying { get { return true; } }

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>Where PlayerPrefs and the app's files live; the host sets it (default: a folder under the temp directory).</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityEngine.persistentData");
				return s_PersistentDataPath;
			}
			set
			{
				string full = Path.GetFullPath(value);
				if (full == s_PersistentDataPath) return;
				Directory.CreateDirectory(full);
				s_PersistentDataPath = full;
				PlayerPrefs.Reload();
			}
		}

		/// <summary>The game's data folder: the parent of the Resources root.</summary>
		public static string dataPath
		{
			get { return Path.GetDirectoryName(Resources.rootPath.TrimEnd('/', '\\')).Replace('\\', '/'); }
		}

		public static string loadedLevelName { get; internal set; } = "";

		internal static int loadedLevel { get; set; }

		/// <summary>The URLs passed to OpenURL, for the host to inspect.</summary>
		public static readonly List<string> openedURLs = new List<string>();

		/// <summary>True once Quit has been called.</summary>
		public static bool isQuitRequested { get; private set; }

		public static bool HasProLicense() { return false; }

		public static void OpenURL(string url)
		{
			openedURLs.Add(url);
			Console.Out.WriteLine("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			Console.Out.WriteLine("Application.Quit");
			if (isQuitRequested) return;
			isQuitRequested = true;
			Engine.BroadcastAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}

		public static void LoadLevel(string name) { Engine.LoadLevel(name, false, null); }

		public static void LoadLevel(int index) { Engine.LoadLevel(Engine.LevelName(index), false, null); }

		public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true, null); }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadLevel(name, false, op);
			return op;
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadLevel(name, true, op);
			return op;
		}

		internal static void Reset()
		{
			loadedLevel = 0;
			loadedLevelName = "";
			isQuitRequested = false;
			openedURLs.Clear();
			Debug.isDebugBuild = true;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;

		internal AsyncOperation() { }

		public bool isDone { get { return m_Done; } }

		public float progress { get { return m_Done ? 1f : 0f; } }
	}

	/// <summary>Writes to standard output: Log as is, warnings and errors with a prefix.</summary>
	public static class Debug
	{
		/// <summary>True unless the host plays a release build (reset to true by Engine.Reset).</summary>
		public static bool isDebugBuild { get; set; } = true;

		public static void Log(object message) { Console.Out.WriteLine(message); }

		public static void Log(object message, Object context) { Log(message); }

		public static void LogWarning(object message) { Console.Out.WriteLine("WARNING: " + message); }

		public static void LogWarning(object message, Object context) { LogWarning(message); }

		public static void LogError(object message) { Console.Out.WriteLine("ERROR: " + message); }

		public static void LogError(object message, Object context) { LogError(message); }

		internal static void LogException(Exception exception) { Console.Out.WriteLine("EXCEPTION: " + exception); }
	}

	/// <summary>
	/// Preferences kept in memory and written to PlayerPrefs.txt in Application.persistentDataPath
	/// by Save (and by Application.Quit); read from there on first use and when the path changes.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null) Load();
				return s_Values;
			}
		}

		internal static void Reload() { s_Values = null; }

		static void Load()
		{
			string path = FilePath;
			s_Values = new Dictionary<string, object>();
			if (!File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				switch (parts[0])
				{
					case "i": s_Values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "f": s_Values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
					default: s_Values[key] = value; break;
				}
			}
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string value = kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
				sb.Append(type).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void SetInt(string key, int value) { Values[key] = value; }

		public static void SetFloat(string key, float value) { Values[key] = value; }

		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static float GetFloat(string key) { return GetFloat(key, 0f); }

		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}

		public static string GetString(string key) { return GetString(key, ""); }

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}
	}
}
