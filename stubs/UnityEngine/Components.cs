// Stand-in for the Unity engine's built-in components (Renderer, SpriteRenderer, TrailRenderer, Camera, AudioSource):
// plain replacement so the game's scripts run without Unity. Nothing is drawn or heard; the values are kept for the scripts and
// the host. The camera is a perspective camera (unless orthographic is set) over a fixed portrait screen (Screen.width x height).
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_shared;
		[NonSerialized] bool m_ownsMaterial;
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		// Like Unity: the first read gives this renderer its own copy of the material.
		public Material material
		{
			get
			{
				if (!m_ownsMaterial) { m_shared = m_shared == null ? new Material() : new Material(m_shared); m_ownsMaterial = true; }
				return m_shared;
			}
			set { m_shared = value; m_ownsMaterial = false; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer { }

	public class Camera : Behaviour
	{
		static Camera s_main;
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The enabled Camera on the active scene object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				if (s_main != null && s_main.m_enabled && s_main.m_go.m_world == 1 && s_main.m_go.tag == "MainCamera" && s_main.m_go.activeInHierarchy) return s_main;
				s_main = null;
				foreach (var g in Host.s_scene)
				{
					if (g.m_destroyed || g.tag != "MainCamera" || !g.activeInHierarchy) continue;
					var c = g.GetComponent<Camera>();
					if (c != null && c.m_enabled) return s_main = c;
				}
				return null;
			}
		}

		float HalfHeight(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }

		// v.x, v.y in 0..1 across the screen; v.z is the distance from the camera along its forward axis.
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeight(v.z), hw = hh * aspect;
			var local = new Vector3((v.x * 2f - 1f) * hw, (v.y * 2f - 1f) * hh, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
	}

	// Playing lasts while looping, else for the clip's length in unscaled time.
	public class AudioSource : Behaviour
	{
		[NonSerialized] bool m_playing;
		[NonSerialized] double m_since;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		[NonSerialized] int m_start;
		// 再生中は経過時間ぶんサンプル位置が進む
		public int timeSamples
		{
			get { return m_playing && clip != null ? m_start + (int)((Time.s_unscaled - m_since) * clip.frequency) : m_start; }
			set { m_start = value; m_since = Time.s_unscaled; }
		}
		public bool isPlaying { get { return m_playing && clip != null && (loop || Time.s_unscaled - m_since < clip.length); } }
		public void Play() { m_playing = true; m_since = Time.s_unscaled; }
		public void Stop() { m_playing = false; m_start = 0; }
	}
}
