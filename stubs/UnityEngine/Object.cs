// Stand-in for Unity's UnityEngine API: Object, Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		DontSaveInEditor = 4,
		DontSave = 52
	}

	/// <summary>
	/// Base of everything Unity owns. A destroyed object compares equal to null and is false as a
	/// bool, as in Unity.
	/// </summary>
	public class Object
	{
		static int s_NextId;

		internal bool m_Destroyed;
		int m_InstanceID = ++s_NextId;
		string m_Name;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		internal bool IsAlive { get { return !m_Destroyed; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (o == null && other != null) return false;
			return this == o;
		}

		public override int GetHashCode() { return m_InstanceID; }

		public override string ToString() { return (IsNull(this) ? "null" : name) + " (" + GetType().FullName + ")"; }

		/// <summary>Destroys at the end of the current frame (or after t seconds).</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow() { m_Destroyed = true; }

		/// <summary>Lets a root GameObject (or a component's) survive Application.LoadLevel.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }

		/// <summary>The first active object (or component) of the given type.</summary>
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		/// <summary>All active objects (or active and enabled components) of the given type.</summary>
		public static Object[] FindObjectsOfType(Type type) { return Engine.FindObjects(type, false); }

		/// <summary>The clone made by Instantiate: assets copy their data; GameObjects are cloned by Cloner.</summary>
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_InstanceID = ++s_NextId;
			return copy;
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }

		public override string name
		{
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
		}

		/// <summary>Unity 4's shortcut to the Camera on this GameObject.</summary>
		public Camera camera { get { return GetComponent<Camera>(); } }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			if (this is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			if (m_GameObject != null) m_GameObject.RemoveComponent(this);
			m_Destroyed = true;
		}

		/// <summary>Called by the GameObject when its hierarchy activation changes.</summary>
		internal virtual void OnActiveChanged(bool active) { }

		internal virtual void OnDestroying() { }
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				OnEnabledChanged();
			}
		}

		internal virtual void OnEnabledChanged() { }

		internal bool isActiveAndEnabled { get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	/// <summary>
	/// Base of every script. The stand-in calls Unity's messages (Awake, OnEnable, Start, Update,
	/// FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy, OnLevelWasLoaded, OnApplicationPause,
	/// OnApplicationQuit) by name through reflection, as Unity does, public or private, declared
	/// on the script's class or a base class.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnableSent;
		internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

		internal override void OnEnabledChanged()
		{
			if (!m_Awoken || m_GameObject == null || !m_GameObject.activeInHierarchy) return;
			if (enabled) SendEnable();
			else SendDisable();
		}

		internal void SendEnable()
		{
			if (m_OnEnableSent) return;
			m_OnEnableSent = true;
			Engine.Send(this, "OnEnable");
		}

		internal void SendDisable()
		{
			if (!m_OnEnableSent) return;
			m_OnEnableSent = false;
			Engine.Send(this, "OnDisable");
		}

		internal override void OnActiveChanged(bool active)
		{
			if (active)
			{
				if (!m_Awoken)
				{
					m_Awoken = true;
					Engine.Send(this, "Awake");
				}
				if (enabled && !m_Destroyed) SendEnable();
			}
			else
			{
				SendDisable();
				StopAllCoroutines();
			}
		}

		internal override void OnDestroying()
		{
			SendDisable();
			StopAllCoroutines();
			if (m_Awoken) Engine.Send(this, "OnDestroy");
		}

		/// <summary>Debug.Log under another name.</summary>
		public static void print(object message) { Debug.Log(message); }

		/// <summary>Starts a coroutine; it runs at once up to its first yield.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_GameObject == null || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			m_Coroutines.Add(c);
			Engine.StartCoroutine(c);
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop();
		}
	}
}
