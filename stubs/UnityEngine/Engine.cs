// Stand-in for Unity's UnityEngine API: the player loop that the host drives (not a Unity type), plus Time and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Plays the part of Unity's player loop. The host calls Frame() once a frame; each frame
	/// advances Time by FrameTime and runs, in order: pending Starts, FixedUpdate steps (with
	/// WaitForFixedUpdate coroutines), Update, coroutines waiting on null /
	/// WaitForSeconds / WWW / AsyncOperation / another coroutine, LateUpdate, OnGUI,
	/// WaitForEndOfFrame coroutines, Destroy calls, and finally a pending LoadLevel.
	/// Exceptions thrown by scripts are logged, as Unity does, and kept in Exceptions.
	/// </summary>
	public static class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> s_Levels = new Dictionary<string, Action>();
		static readonly List<string> s_LevelOrder = new List<string>();
		static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
		static string s_PendingLevel;
		static bool s_PendingAdditive;
		static AsyncOperation s_PendingOperation;
		static bool s_InFrame;

		/// <summary>Seconds of game time per frame (Time.deltaTime). Default 1/30.</summary>
		public static float FrameTime = 1f / 30f;

		/// <summary>Every exception a script threw inside a message or coroutine (also logged).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>Runs one frame of the player loop.</summary>
		public static void Frame()
		{
			s_InFrame = true;
			try
			{
				Time.frameCount++;
				Time.time += FrameTime;
				Time.deltaTime = FrameTime;
				Input.BeginFrame();
				RunStarts();
				while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
				{
					Time.fixedTime += Time.fixedDeltaTime;
					Time.deltaTime = Time.fixedDeltaTime;
					Broadcast("FixedUpdate", true);
					ResumeCoroutines(Coroutine.Wait.FixedUpdate);
					Time.deltaTime = FrameTime;
					RunStarts();
				}
				Broadcast("Update", true);
				ResumeCoroutines(Coroutine.Wait.Frame);
				Broadcast("LateUpdate", true);
				GUI.drawn.Clear();
				Broadcast("OnGUI", true);
				ResumeCoroutines(Coroutine.Wait.EndOfFrame);
				RunDestroys();
				Screen.EndFrame();
			}
			finally
			{
				s_InFrame = false;
			}
			if (s_PendingLevel != null)
			{
				string level = s_PendingLevel;
				s_PendingLevel = null;
				DoLoadLevel(level, s_PendingAdditive, s_PendingOperation);
			}
		}

		/// <summary>Runs frames until the given seconds of game time have passed.</summary>
		public static void Run(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time + FrameTime * 0.5f < end) Frame();
		}

		/// <summary>Registers a scene that Application.LoadLevel can load by name; its index is the order of registration.</summary>
		public static void RegisterLevel(string name, Action build)
		{
			if (!s_Levels.ContainsKey(name)) s_LevelOrder.Add(name);
			s_Levels[name] = build;
		}

		/// <summary>Sends OnApplicationPause(paused) to every active script, as when the app goes to the background or returns.</summary>
		public static void SetApplicationPaused(bool paused)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.isActiveAndEnabled) Send(b, "OnApplicationPause", paused);
		}

		/// <summary>Destroys every object and clears time, input, levels, resources and preferences caches, for a fresh start in the same process.</summary>
		public static void Reset()
		{
			// Scripts may create objects while being destroyed (a lazy singleton asked for in OnDestroy); those go too.
			for (int round = 0; round < 10 && s_Objects.Count > 0; round++)
				foreach (GameObject go in s_Objects.ToArray())
					if (go.transform.parent == null) go.DestroyNow();
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			s_Levels.Clear();
			s_LevelOrder.Clear();
			s_PendingLevel = null;
			Exceptions.Clear();
			Time.Reset();
			Input.Reset();
			Resources.ClearCache();
			PlayerPrefs.Reload();
			Application.Reset();
			Screen.Reset();
			WWW.requestedURLs.Clear();
		}

		// ---- registry ----

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static void Unregister(GameObject go) { s_Objects.Remove(go); }

		internal static void Register(MonoBehaviour b) { s_Behaviours.Add(b); }

		internal static void Unregister(MonoBehaviour b) { s_Behaviours.Remove(b); }

		internal static GameObject[] AllGameObjects() { return s_Objects.ToArray(); }

		internal static Object[] FindObjects(Type type, bool includeInactive)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in s_Objects)
			{
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.m_Components)
				{
					if (!type.IsInstanceOfType(c) || c.m_Destroyed) continue;
					if (!includeInactive && c is Behaviour && !((Behaviour)c).enabled) continue;
					list.Add(c);
				}
			}
			// Loaded assets only for FindObjectsOfTypeAll; Unity's FindObjectsOfType returns none.
			if (includeInactive) list.AddRange(Resources.LoadedAssets(type));
			// Typed like Unity's result, so that "as T[]" works.
			Object[] result = typeof(Object).IsAssignableFrom(type) ? (Object[])Array.CreateInstance(type, list.Count) : new Object[list.Count];
			list.CopyTo(result);
			return result;
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			(Type, string, int) key = (type, name, argCount);
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount && !m.IsGenericMethodDefinition) { found = m; break; }
				if (found != null) break;
			}
			s_Methods[key] = found;
			return found;
		}

		/// <summary>Calls a Unity message on one script if it defines it; an IEnumerator result runs as a coroutine.</summary>
		internal static void Send(MonoBehaviour b, string message, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), message, args.Length);
			if (m == null && args.Length > 0) { m = FindMethod(b.GetType(), message, 0); args = new object[0]; }
			if (m == null) return;
			try
			{
				object result = m.Invoke(b, args);
				if (result is IEnumerator && b.gameObject != null && b.gameObject.activeInHierarchy) b.StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
			}
		}

		internal static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		static void Broadcast(string message, bool requireStarted)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.isActiveAndEnabled && (!requireStarted || b.m_Started)) Send(b, message);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Started || !b.isActiveAndEnabled) continue;
				b.m_Started = true;
				Send(b, "Start");
			}
		}

		/// <summary>Sends a message to every active script (OnLevelWasLoaded, OnApplicationQuit...).</summary>
		internal static void BroadcastAll(string message, params object[] args)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
				if (b.isActiveAndEnabled) Send(b, message, args);
		}

		// ---- coroutines ----

		internal static void StartCoroutine(Coroutine c)
		{
			s_Coroutines.Add(c);
			Step(c);
		}

		internal static void RemoveCoroutine(Coroutine c) { s_Coroutines.Remove(c); }

		static void ResumeCoroutines(Coroutine.Wait phase)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (!c.m_Done && c.IsReady(phase)) Step(c);
		}

		/// <summary>Runs a coroutine on to its next yield and records what it waits for.</summary>
		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e);
					c.Stop();
					return;
				}
				if (c.m_Done) return;
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) { c.Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)y);
					continue;
				}
				c.SetWait(y);
				return;
			}
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
			{
				if (d.Value > Time.time + 1e-5f) continue;
				s_Destroys.Remove(d);
				if (d.Key) d.Key.DestroyNow();
			}
		}

		// ---- levels ----

		internal static int LevelIndex(string name) { return s_LevelOrder.IndexOf(name); }

		internal static string LevelName(int index) { return index >= 0 && index < s_LevelOrder.Count ? s_LevelOrder[index] : null; }

		internal static int LevelCount { get { return s_LevelOrder.Count; } }

		/// <summary>Loads at the end of the current frame, or at once when called outside a frame.</summary>
		internal static void LoadLevel(string name, bool additive, AsyncOperation op)
		{
			if (name == null || !s_Levels.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered by the host.");
				return;
			}
			// An async load always waits for the end of a frame, so at least one frame sees it loading.
			if (s_InFrame || op != null) { s_PendingLevel = name; s_PendingAdditive = additive; s_PendingOperation = op; }
			else DoLoadLevel(name, additive, op);
		}

		static void DoLoadLevel(string name, bool additive, AsyncOperation op)
		{
			if (!additive)
			{
				foreach (GameObject go in s_Objects.ToArray())
					if (go.transform.parent == null && !go.m_DontDestroyOnLoad) go.DestroyNow();
				Application.loadedLevel = LevelIndex(name);
				Application.loadedLevelName = name;
			}
			try
			{
				s_Levels[name]();
			}
			catch (Exception e)
			{
				LogException(e);
			}
			if (op != null) op.m_Done = true;
			BroadcastAll("OnLevelWasLoaded", LevelIndex(name));
		}
	}

	public static class Time
	{
		static float s_FixedDeltaTime = 0.02f;

		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		internal static float fixedTime { get; set; }
		internal static int frameCount { get; set; }

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { s_FixedDeltaTime = Math.Max(value, 0.0001f); }
		}

		internal static void Reset()
		{
			time = deltaTime = fixedTime = 0f;
			frameCount = 0;
			s_FixedDeltaTime = 0.02f;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A running coroutine: a stack of iterators (for yielded IEnumerators) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, FixedUpdate, EndOfFrame }

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Root;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		Wait m_Phase;
		int m_Frame;
		float m_Until;
		object m_On;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Root = routine;
			m_Stack.Push(routine);
		}

		internal void SetWait(object y)
		{
			m_Frame = Time.frameCount;
			m_Until = 0f;
			m_On = null;
			m_Phase = Wait.Frame;
			if (y is WaitForFixedUpdate) m_Phase = Wait.FixedUpdate;
			else if (y is WaitForEndOfFrame) m_Phase = Wait.EndOfFrame;
			else if (y is WaitForSeconds) m_Until = Time.time + ((WaitForSeconds)y).m_Seconds;
			else if (y is Coroutine || y is WWW || y is AsyncOperation) m_On = y;
		}

		internal bool IsReady(Wait phase)
		{
			if (phase != m_Phase) return false;
			if (phase == Wait.Frame && m_Frame == Time.frameCount) return false;
			if (m_Until > 0f && Time.time + 1e-5f < m_Until) return false;
			if (m_On is Coroutine) return ((Coroutine)m_On).m_Done;
			if (m_On is WWW) return ((WWW)m_On).isDone;
			if (m_On is AsyncOperation) return ((AsyncOperation)m_On).isDone;
			return true;
		}

		internal void Stop()
		{
			m_Done = true;
			m_Owner.m_Coroutines.Remove(this);
			Engine.RemoveCoroutine(this);
		}
	}
}
