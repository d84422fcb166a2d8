// Stand-in for the Unity engine's player loop: plain replacement so the game's scripts run without Unity.
// The host (examples/Play, the tests) builds the scene, registers prefab templates and drives frames through this class.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Time moves by the fixed FrameStep on every Frame, unlike Unity, where deltaTime follows the
	/// real length of each frame.
	/// </summary>
	public static class Host
	{
		public static float FrameStep = 1f / 30f;	// game seconds per frame at timeScale 1 (unscaled)
		public static bool Loading;				// while true, Awake of new or activated behaviours waits for EndLoading
		public static readonly List<Exception> Errors = new List<Exception>();	// exceptions thrown by game scripts (also printed)

		internal static readonly List<GameObject> s_scene = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		internal static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<(Object obj, double due)> s_destroys = new List<(Object, double)>();
		static bool s_inFrame;

		public static IEnumerable<GameObject> SceneObjects { get { return s_scene.FindAll(g => !g.m_destroyed); } }

		public static void Reset()
		{
			foreach (var g in s_scene)
			{
				g.m_destroyed = true;
				foreach (var c in g.m_components) c.m_destroyed = true;
			}
			s_scene.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_prefabs.Clear();
			Errors.Clear();
			global::iTween.Clear();
			Time.Reset();
			Input.Clear();
			Random.seed = 0;
			Resources.Clear();
			PlayerPrefs.Forget();
			Application.LastOpenedURL = null;
			global::SocialConnector.Clear();
			Loading = false;
			s_inFrame = false;
		}

		public static void EndLoading()
		{
			Loading = false;
			for (int i = 0; i < s_behaviours.Count; i++) SyncBehaviour(s_behaviours[i]);
		}

		public static GameObject Template(string name) { return new GameObject(name, 2); }

		public static void RegisterPrefab(string resourcesPath, GameObject template) { s_prefabs[resourcesPath.Replace('\\', '/')] = template; }

		public static void Run(float seconds)
		{
			int n = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Frame()
		{
			s_inFrame = true;
			Time.Advance(FrameStep);
			var list = s_behaviours.ToArray();
			foreach (var b in list)
				if (!b.m_started && b.IsLive) { b.m_started = true; Messages.Call(b, "Start"); }
			foreach (var b in list)
				if (b.m_started && b.IsLive) { b.Resolve(); if (b.m_update != null) Messages.Guard(b.m_update); }
			RunCoroutines();
			global::iTween.Tick(Time.deltaTime);
			foreach (var b in list)
				if (b.m_started && b.IsLive) { b.Resolve(); if (b.m_late != null) Messages.Guard(b.m_late); }
			ProcessDestroys();
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_scene.RemoveAll(g => g.m_destroyed);
			s_inFrame = false;
			Input.EndFrame();
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Console.Error.WriteLine("Exception: " + e);
		}

		// ---- activation: Awake / OnEnable / OnDisable, and coroutines stopping with their object ----

		internal static void Sync(GameObject g)
		{
			foreach (var c in g.m_components.ToArray()) if (c is MonoBehaviour b) SyncBehaviour(b);
			foreach (var ch in g.transform.m_children.ToArray()) Sync(ch.m_go);
		}

		internal static void SyncBehaviour(MonoBehaviour b)
		{
			if (b.m_destroyed || b.m_go == null) return;
			var g = b.m_go;
			if (g.m_world == 1 && !g.m_destroyed && g.activeInHierarchy)
			{
				if (!b.m_awoken)
				{
					if (Loading) return;
					b.m_awoken = true;
					Messages.Call(b, "Awake");
					if (b.m_destroyed || !g.activeInHierarchy) return;
				}
				if (b.m_enabled && !b.m_onEnabled) { b.m_onEnabled = true; Messages.Call(b, "OnEnable"); }
				else if (!b.m_enabled && b.m_onEnabled) { b.m_onEnabled = false; Messages.Call(b, "OnDisable"); }
			}
			else
			{
				if (b.m_onEnabled) { b.m_onEnabled = false; Messages.Call(b, "OnDisable"); }
				if (b.m_coroutines.Count > 0) b.Halt();
			}
		}

		// Moves a hierarchy into the scene (1) or out of it (0 / 2: templates are never updated nor found).
		internal static void SetWorld(GameObject root, int world)
		{
			if (root.m_world != world) Move(root, world);
			if (world == 1) Sync(root);
		}
		static void Move(GameObject g, int world)
		{
			int old = g.m_world;
			g.m_world = world;
			if (old == 1)
			{
				s_scene.Remove(g);
				foreach (var c in g.m_components) if (c is MonoBehaviour b) { s_behaviours.Remove(b); b.Halt(); }
			}
			if (world == 1)
			{
				s_scene.Add(g);
				foreach (var c in g.m_components) if (c is MonoBehaviour b) s_behaviours.Add(b);
			}
			foreach (var ch in g.transform.m_children) Move(ch.m_go, world);
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			// Outside Frame, a Destroy without delay takes effect at once; Unity, like the other
			// branch here, always defers it until after the current Update loop.
			if (!s_inFrame && t <= 0f) DestroyNow(obj);
			else s_destroys.Add((obj, Time.s_time + Math.Max(0f, t)));
		}

		static void ProcessDestroys()
		{
			for (int i = 0; i < s_destroys.Count; i++)
			{
				if (s_destroys[i].due > Time.s_time + 1e-6) continue;
				var o = s_destroys[i].obj;
				s_destroys.RemoveAt(i--);
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			if (o is GameObject g) DestroyGameObject(g, true);
			else if (o is Transform t) DestroyGameObject(t.m_go, true);
			else if (o is Component c)
			{
				if (c is MonoBehaviour b) Retire(b);
				c.m_go?.m_components.Remove(c);
				c.m_destroyed = true;
			}
			else o.m_destroyed = true;
		}

		static void DestroyGameObject(GameObject g, bool detach)
		{
			if (g.m_destroyed) return;
			foreach (var ch in g.transform.m_children.ToArray()) DestroyGameObject(ch.m_go, false);
			foreach (var c in g.m_components.ToArray())
			{
				if (c is MonoBehaviour b) Retire(b);
				c.m_destroyed = true;
			}
			if (detach) g.transform.m_parent?.m_children.Remove(g.transform);
			g.m_destroyed = true;
		}

		static void Retire(MonoBehaviour b)
		{
			if (b.m_destroyed) return;
			if (b.m_onEnabled) { b.m_onEnabled = false; Messages.Call(b, "OnDisable"); }
			if (b.m_awoken) Messages.Call(b, "OnDestroy");
			b.Halt();
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { m_owner = owner };
			// Unity logs an error when a coroutine is started on an inactive object; here an
			// already finished coroutine is returned without a message.
			if (routine == null || owner.m_destroyed || owner.m_go.m_world != 1 || !owner.m_go.activeInHierarchy)
			{
				co.m_done = true;
				return co;
			}
			co.m_stack.Push(routine);
			owner.m_coroutines.Add(co);
			s_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void EndCoroutine(Coroutine co)
		{
			co.m_done = true;
			co.m_owner.m_coroutines.Remove(co);
		}

		static void Step(Coroutine co)
		{
			while (!co.m_done)
			{
				var top = co.m_stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Report(e); EndCoroutine(co); return; }
				if (co.m_done) return;
				if (!more)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { EndCoroutine(co); return; }
					continue;
				}
				var y = top.Current;
				co.m_yieldFrame = Time.s_frame;
				co.m_resumeAt = 0;
				co.m_waitFor = null;
				if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
				if (y is Coroutine other) co.m_waitFor = other;
				else if (y is WaitForSeconds w) co.m_resumeAt = Time.s_time + w.m_seconds;
				// Any other yielded value, such as Unity's WaitForEndOfFrame, resumes in the next
				// frame here, while Unity resumes that one at the end of the current frame.
				return;
			}
		}

		static void RunCoroutines()
		{
			foreach (var co in s_coroutines.ToArray())
			{
				if (co.m_done) continue;
				var o = co.m_owner;
				if (o.m_destroyed || o.m_go.m_world != 1 || !o.m_go.activeInHierarchy) { EndCoroutine(co); continue; }
				if (Time.s_frame > co.m_yieldFrame && Time.s_time + 1e-6 >= co.m_resumeAt && (co.m_waitFor == null || co.m_waitFor.m_done))
					Step(co);
			}
			s_coroutines.RemoveAll(c => c.m_done);
		}
	}
}
