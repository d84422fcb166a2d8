// Stand-in for the Unity engine's Transform and RectTransform: plain replacement so the game's scripts run without Unity.
// World values follow the parent chain: position = the parent's world translation, rotation and scale applied to localPosition.
// RectTransform.anchoredPosition is the x/y of localPosition (anchors and sizeDelta are kept but not laid out).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		internal Vector3 m_pos;
		internal Quaternion m_rot = Quaternion.identity;
		internal Vector3 m_scale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_pos; } set { m_pos = value; } }
		public Quaternion localRotation { get { return m_rot; } set { m_rot = value.Normalized(); } }
		public Vector3 localScale { get { return m_scale; } set { m_scale = value; } }
		public Vector3 localEulerAngles { get { return m_rot.eulerAngles; } set { m_rot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_parent == null ? m_pos : m_parent.TransformPoint(m_pos); }
			set { m_pos = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return m_parent == null ? m_rot : m_parent.rotation * m_rot; }
			set { m_rot = (m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value).Normalized(); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get
			{
				var s = m_scale;
				// The product ignores rotation, so under a rotated, non-uniformly scaled parent it
				// can differ from Unity, which derives lossyScale from the world matrix.
				for (var p = m_parent; p != null; p = p.m_parent) s = Vector3.Scale(s, p.m_scale);
				return s;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var q = m_pos + m_rot * Vector3.Scale(m_scale, p);
			return m_parent == null ? q : m_parent.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 w)
		{
			var q = m_parent == null ? w : m_parent.InverseTransformPoint(w);
			var l = Quaternion.Inverse(m_rot) * (q - m_pos);
			return new Vector3(Div(l.x, m_scale.x), Div(l.y, m_scale.y), Div(l.z, m_scale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		internal bool IsChildOf(Transform p)
		{
			for (var t = this; t != null; t = t.m_parent) if (ReferenceEquals(t, p)) return true;
			return false;
		}

		// Direct child by name, or a path of names separated by '/'; inactive children are found too.
		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.m_children) if (c.m_go.m_name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, null) || p.m_destroyed) p = null;
			if (!Reparent(p, worldPositionStays)) return;
			Host.SetWorld(m_go, p != null ? p.m_go.m_world : (m_go.m_world == 2 ? 2 : 1));
		}

		internal bool Reparent(Transform p, bool stays)
		{
			if (ReferenceEquals(p, m_parent)) return false;
			if (p != null && p.IsChildOf(this)) return false;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			m_parent?.m_children.Remove(this);
			m_parent = p;
			p?.m_children.Add(this);
			if (stays)
			{
				position = wp;
				rotation = wr;
				var ps = p == null ? Vector3.one : p.lossyScale;
				m_scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			return true;
		}

		public void SetSiblingIndex(int index)
		{
			var s = m_parent?.m_children;
			// A root transform keeps its place here, whereas in Unity the call also reorders root
			// objects in the scene.
			if (s == null) return;
			s.Remove(this);
			s.Insert(Mathf.Clamp(index, 0, s.Count), this);
		}
	}

	public sealed class RectTransform : Transform
	{
		public Vector2 anchoredPosition { get { return new Vector2(m_pos.x, m_pos.y); } set { m_pos = new Vector3(value.x, value.y, m_pos.z); } }
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
	}
}
