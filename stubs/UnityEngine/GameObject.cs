// Stand-in for Unity's UnityEngine API: GameObject (components, activation, lookup).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_DontDestroyOnLoad;
		bool m_ActiveSelf = true;
		bool m_ActiveInHierarchy;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (register)
			{
				Engine.Register(this);
				m_ActiveInHierarchy = true;
			}
		}

		public Transform transform { get { return m_Transform; } }

		/// <summary>
		/// Any int is stored as the layer in this stub, unlike Unity, which rejects a layer outside
		/// 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag
		/// has not been defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy { get { return m_ActiveInHierarchy; } }

		/// <summary>Activates or deactivates; runs Awake/OnEnable or OnDisable down the hierarchy.</summary>
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			RefreshActive();
		}

		/// <summary>Recomputes activeInHierarchy here and below and sends the messages that the changes call for.</summary>
		internal void RefreshActive()
		{
			if (m_Destroyed) return;
			Transform parent = m_Transform.parent;
			bool now = m_ActiveSelf && (parent == null || parent.gameObject.m_ActiveInHierarchy);
			if (now == m_ActiveInHierarchy)
				return;
			m_ActiveInHierarchy = now;
			foreach (Component c in m_Components.ToArray())
			{
				if (c.m_Destroyed || c.m_GameObject != this) continue;
				if (m_ActiveInHierarchy != now) break;
				c.OnActiveChanged(now);
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.gameObject.RefreshActive();
		}

		/// <summary>Sets the state of a clone before it joins the scene (no messages).</summary>
		internal void SetActiveQuiet(bool self, bool inHierarchy)
		{
			m_ActiveSelf = self;
			m_ActiveInHierarchy = inHierarchy;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds a component; Awake (and OnEnable) run at once when the object is active.</summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null) AddComponent(t);
			Component c = CreateComponent(componentType);
			AttachComponent(c);
			if (m_ActiveInHierarchy) c.OnActiveChanged(true);
			return c;
		}

		internal static Component CreateComponent(Type componentType)
		{
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
				throw new ArgumentException("AddComponent: " + componentType + " is not a component type");
			return (Component)Activator.CreateInstance(componentType, true);
		}

		internal void AttachComponent(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is MonoBehaviour) Engine.Register((MonoBehaviour)c);
		}

		internal void RemoveComponent(Component c)
		{
			c.OnDestroying();
			m_Components.Remove(c);
			if (c is MonoBehaviour) Engine.Unregister((MonoBehaviour)c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
			return list.ToArray();
		}

		/// <summary>The first component of type T on this object or an active descendant (depth first).</summary>
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>(false);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !go.m_ActiveInHierarchy) return;
			foreach (Component c in go.m_Components)
				if (c is T && !c.m_Destroyed) list.Add((T)(object)c);
			foreach (Transform child in go.m_Transform.m_Children)
				Collect(child.gameObject, includeInactive, list);
		}

		/// <summary>An active GameObject by name, or by a path such as "a/b" ("/a" for a root).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool rooted = name[0] == '/';
			string path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			foreach (GameObject go in Engine.AllGameObjects())
			{
				if (!go.m_ActiveInHierarchy) continue;
				if (slash < 0)
				{
					if (go.name == path && (!rooted || go.transform.parent == null)) return go;
				}
				else if (go.name == path.Substring(0, slash) && (!rooted || go.transform.parent == null))
				{
					Transform t = go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.m_ActiveInHierarchy) return t.gameObject;
				}
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			Transform parent = m_Transform.parent;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.gameObject.DestroyNow();
			if (m_ActiveInHierarchy)
				foreach (Component c in m_Components.ToArray())
					if (c is MonoBehaviour) ((MonoBehaviour)c).SendDisable();
			foreach (Component c in m_Components.ToArray())
			{
				if (c is Transform) continue;
				RemoveComponent(c);
				c.m_Destroyed = true;
			}
			if (parent != null) parent.m_Children.Remove(m_Transform);
			m_Transform.m_Parent = null;
			m_Transform.m_Destroyed = true;
			m_Destroyed = true;
			Engine.Unregister(this);
		}

		internal override Object CloneAsset() { return null; }
	}
}
