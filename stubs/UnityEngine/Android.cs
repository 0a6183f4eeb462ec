// Stand-in for Unity's UnityEngine API: the Android Java bridge, standing for a device on which none of the queried packages or providers are installed.
using System;

namespace UnityEngine
{
	internal sealed class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// <summary>
	/// A Java object on a simulated device. It knows the few calls an app makes about itself:
	/// UnityPlayer.currentActivity; the activity's getPackageName, getPackageManager,
	/// getContentResolver and getFilesDir (Application.persistentDataPath); Uri.parse.
	/// The device has only this app: getPackageInfo of another package throws
	/// NameNotFoundException, getInstallerPackageName gives null (not installed from a store),
	/// a content-provider query gives null (no such provider). Any other call throws
	/// AndroidJavaException, as a missing Java method does.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>The app's package name on the simulated device.</summary>
		internal const string PackageName = "com.valdefen.gin";

		readonly string m_Class;
		readonly object m_Value;

		internal AndroidJavaObject(string className, object value, bool simulated)
		{
			m_Class = className;
			m_Value = value;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			switch (m_Class + "." + methodName)
			{
				case "com.unity3d.player.UnityPlayerActivity.getPackageName":
					return Result<T>(PackageName);
				case "com.unity3d.player.UnityPlayerActivity.getPackageManager":
					return Result<T>(new AndroidJavaObject("android.content.pm.PackageManager", null, true));
				case "com.unity3d.player.UnityPlayerActivity.getContentResolver":
					return Result<T>(new AndroidJavaObject("android.content.ContentResolver", null, true));
				case "com.unity3d.player.UnityPlayerActivity.getFilesDir":
					return Result<T>(new AndroidJavaObject("java.io.File", Application.persistentDataPath, true));
				case "java.io.File.getAbsolutePath":
				case "java.io.File.getPath":
				case "java.io.File.toString":
				case "android.net.Uri.toString":
					return Result<T>(m_Value);
				case "android.content.pm.PackageManager.getInstallerPackageName":
					return Result<T>(null);
				case "android.content.pm.PackageManager.getPackageInfo":
					if (args.Length > 0 && PackageName.Equals(args[0]))
						return Result<T>(new AndroidJavaObject("android.content.pm.PackageInfo", args[0], true));
					throw new AndroidJavaException("android.content.pm.PackageManager$NameNotFoundException: " + (args.Length > 0 ? args[0] : null));
				case "android.content.ContentResolver.query":
					return Result<T>(null);
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method '" + methodName + "' in " + m_Class);
		}

		public void Call(string methodName, params object[] args)
		{
			Call<object>(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (m_Class == "android.net.Uri" && methodName == "parse" && args.Length == 1)
				return Result<T>(new AndroidJavaObject("android.net.Uri", args[0], true));
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method '" + methodName + "' in " + m_Class);
		}

		public T Get<T>(string fieldName)
		{
			if (m_Class == "android.content.pm.PackageInfo")
			{
				if (fieldName == "versionCode") return Result<T>(1);
				if (fieldName == "versionName") return Result<T>("1.0");
				if (fieldName == "packageName") return Result<T>(m_Value);
			}
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no field '" + fieldName + "' in " + m_Class);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (m_Class == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity")
				return Result<T>(new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity", null, true));
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field '" + fieldName + "' in " + m_Class);
		}

		static T Result<T>(object value)
		{
			if (value == null)
			{
				if (default(T) != null) throw new AndroidJavaException("java.lang.NullPointerException");
				return default(T);
			}
			if (value is T) return (T)value;
			throw new AndroidJavaException("java.lang.ClassCastException: " + value.GetType().Name + " is not " + typeof(T).Name);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, null, true) { }
	}
}
