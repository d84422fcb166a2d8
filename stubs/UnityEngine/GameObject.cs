// Stand-in for the Unity engine's GameObject and Component: plain replacement so the game's scripts run without Unity.
// Every GameObject carries a RectTransform (a Transform with the UI layout fields), so GetComponent<RectTransform>() always answers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The tag setter takes any string, and FindGameObjectWithTag returns null for a tag nobody
	/// uses, where Unity throws for a tag not defined in its tag list.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal int m_world;	// 0: being built by Instantiate, 1: in the scene, 2: a template (prefab)

		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object", 1) { }
		public GameObject(string name) : this(name, 1) { }
		public GameObject(string name, params Type[] components) : this(name, 1) { foreach (var t in components) AddComponent(t); }
		internal GameObject(string name, int world)
		{
			m_name = name;
			m_world = world;
			Attach(new RectTransform());
			if (world == 1) Host.s_scene.Add(this);
		}

		public Transform transform { get { return (Transform)m_components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (var t = transform; t != null; t = t.m_parent) if (!t.m_go.m_activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value) return;
			m_activeSelf = value;
			Host.Sync(this);
		}

		internal void Attach(Component c)
		{
			c.m_go = this;
			m_components.Add(c);
			if (c is MonoBehaviour b && m_world == 1) Host.s_behaviours.Add(b);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour b && m_world == 1) Host.SyncBehaviour(b);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in m_components) if (c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(transform, includeInactive, l);
			return l.ToArray();
		}
		static void Collect<T>(Transform t, bool inactive, List<T> l)
		{
			if (!inactive && !t.m_go.activeInHierarchy) return;
			foreach (var c in t.m_go.m_components) if (c is T x) l.Add(x);
			foreach (var ch in t.m_children) Collect(ch, inactive, l);
		}

		// Active objects in the scene only (never templates).
		public static GameObject Find(string name)
		{
			// Only whole names are compared, so "parent/child" matches nothing unless an object
			// carries that exact name, while Unity's Find walks such paths.
			foreach (var g in Host.s_scene) if (!g.m_destroyed && g.m_name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var g in Host.s_scene) if (!g.m_destroyed && g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_go;

		public GameObject gameObject { get { return m_go; } }
		public Transform transform { get { return m_go?.transform; } }

		public T GetComponent<T>() { return m_go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return m_go.GetComponent(type); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_go.GetComponentsInChildren<T>(includeInactive); }
	}
}
