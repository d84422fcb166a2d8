// Stand-in for the Unity engine's UnityEngine.Object (with Instantiate / Destroy): plain replacement so the game's scripts run without Unity.
// A destroyed object compares equal to null; Instantiate clones a whole hierarchy and re-points references that pointed inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	/// <summary>
	/// Instantiate rebuilds a GameObject or component with its whole hierarchy; any other Object is
	/// copied member by member, so its arrays and other reference fields stay shared with the
	/// original, where Unity duplicates that data.
	/// </summary>
	public class Object
	{
		internal string m_name = "";
		internal bool m_destroyed;
		static int s_nextId;
		readonly int m_id = ++s_nextId;

		public string name
		{
			get { return this is Component c ? (c.m_go != null ? c.m_go.m_name : "") : m_name; }
			set { if (this is Component c) { if (c.m_go != null) c.m_go.m_name = value; } else m_name = value; }
		}

		public int GetInstanceID() { return m_id; }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override bool Equals(object o) { return o is Object other ? this == other : (o == null && m_destroyed); }
		public override int GetHashCode() { return m_id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Host.ScheduleDestroy(obj, t); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, false, default, default); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, true, position, rotation); }

		internal Object ShallowCopy() { return (Object)MemberwiseClone(); }
	}

	// Copies a hierarchy the way Instantiate does: components are new instances (so field initializers run), then their serialized
	// fields are copied; references into the original hierarchy are re-pointed at the matching clone.
	internal static class Cloner
	{
		public static Object Clone(Object original, bool pose, Vector3 pos, Quaternion rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.m_go;
			if (src == null)
			{
				var copy = original.ShallowCopy();
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<(Component, Component)>();
			GameObject root = Build(src, map, pairs);
			foreach (var (a, b) in pairs) CopyFields(a, b, map);
			root.m_name = src.m_name + "(Clone)";
			if (pose) { root.transform.position = pos; root.transform.rotation = rot; }
			Host.SetWorld(root, 1);
			return map[original];
		}

		static GameObject Build(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src.m_name, 0);
			g.tag = src.tag;
			g.m_activeSelf = src.m_activeSelf;
			map[src] = g;
			Transform st = src.transform, dt = g.transform;
			map[st] = dt;
			dt.m_pos = st.m_pos; dt.m_rot = st.m_rot; dt.m_scale = st.m_scale;
			if (st is RectTransform sr && dt is RectTransform dr)
			{
				dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.sizeDelta = sr.sizeDelta;
			}
			for (int i = 1; i < src.m_components.Count; i++)
			{
				var sc = src.m_components[i];
				var c = (Component)Activator.CreateInstance(sc.GetType(), true);
				g.Attach(c);
				map[sc] = c;
				pairs.Add((sc, c));
			}
			foreach (var child in st.m_children)
			{
				var cg = Build(child.m_go, map, pairs);
				cg.transform.m_parent = dt;
				dt.m_children.Add(cg.transform);
			}
			return g;
		}

		// Game scripts: public fields not [NonSerialized] and [SerializeField] private ones. Stand-in components: all their fields but [NonSerialized].
		static void CopyFields(Component a, Component b, Dictionary<Object, Object> map)
		{
			if (a is Behaviour ba) ((Behaviour)b).m_enabled = ba.m_enabled;
			var stubs = typeof(Object).Assembly;
			for (Type t = a.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool stub = t.Assembly == stubs;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
					if (!stub && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
					if (TryCopy(f.GetValue(a), map, out var v)) f.SetValue(b, v);
				}
			}
		}

		static bool TryCopy(object v, Dictionary<Object, Object> map, out object r)
		{
			r = v;
			if (v == null) return true;
			if (v is Object o) { if (map.TryGetValue(o, out var m)) r = m; return true; }
			var t = v.GetType();
			if (v is string || t.IsPrimitive || t.IsEnum) return true;
			if (v is Delegate) return false;
			if (v is Array arr)
			{
				if (arr.Rank != 1) return false;
				var na = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) if (TryCopy(arr.GetValue(i), map, out var e)) na.SetValue(e, i);
				r = na;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(TryCopy(e, map, out var ce) ? ce : e);
				r = nl;
				return true;
			}
			if (v is UnityEventBase ev) { r = ev.CloneWith(map); return true; }
			// A value of a [Serializable] class passes by reference, so the clone shares the very
			// instance the original holds, also inside copied arrays and lists; Unity gives each
			// clone its own copy.
			return t.IsValueType || (t.Attributes & TypeAttributes.Serializable) != 0;
		}
	}
}
