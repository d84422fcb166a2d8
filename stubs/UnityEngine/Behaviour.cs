// Stand-in for the Unity engine's Behaviour / MonoBehaviour, coroutines and message calls by name: plain replacement so the
// game's scripts run without Unity. Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy are found by reflection
// (public or private) and called by Host's frame loop; OnGUI and Reset are never called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				if (this is MonoBehaviour b) Host.SyncBehaviour(b);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken, m_started, m_onEnabled;
		internal bool m_resolved;
		internal Action m_update, m_late;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		internal bool IsLive
		{
			get { return m_awoken && !m_destroyed && m_enabled && m_go.m_world == 1 && m_go.activeInHierarchy; }
		}

		internal void Resolve()
		{
			if (m_resolved) return;
			m_resolved = true;
			m_update = Messages.Action(this, "Update");
			m_late = Messages.Action(this, "LateUpdate");
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName)
		{
			var m = Messages.Find(GetType(), methodName, false);
			if (m == null) { Console.Error.WriteLine("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name); return null; }
			return Host.StartCoroutine(this, (IEnumerator)m.Invoke(this, null));
		}
		internal void Halt() { foreach (var c in m_coroutines.ToArray()) Host.EndCoroutine(c); }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		internal double m_resumeAt;
		internal int m_yieldFrame;
		internal Coroutine m_waitFor;
	}

	// Finds and calls methods by name, public or private, the way Unity's messages and SendMessage do.
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_cache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, bool oneParamAllowed)
		{
			var key = (type, name, oneParamAllowed);
			if (s_cache.TryGetValue(key, out var found)) return found;
			MethodInfo best = null;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && best == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == 0 || (n == 1 && oneParamAllowed)) { if (best == null || n > best.GetParameters().Length) best = m; }
				}
			return s_cache[key] = best;
		}

		internal static Action Action(MonoBehaviour b, string name)
		{
			var m = Find(b.GetType(), name, false);
			if (m == null) return null;
			if (m.ReturnType == typeof(void)) return (Action)Delegate.CreateDelegate(typeof(Action), b, m);
			return () => m.Invoke(b, null);
		}

		internal static void Call(MonoBehaviour b, string name)
		{
			var m = Find(b.GetType(), name, false);
			if (m == null) return;
			Guard(() =>
			{
				var r = m.Invoke(b, null);
				if (r is IEnumerator e) b.StartCoroutine(e);
			});
		}

		// Calls the method on every MonoBehaviour of the object that has it (with the argument if it takes one).
		internal static bool Send(GameObject go, string name, object arg, bool withArg)
		{
			if (go == null || string.IsNullOrEmpty(name)) return false;
			bool any = false;
			foreach (var c in go.m_components.ToArray())
			{
				if (!(c is MonoBehaviour b) || b.m_destroyed) continue;
				var m = Find(b.GetType(), name, true);
				if (m == null) continue;
				any = true;
				var ps = m.GetParameters();
				object[] a = ps.Length == 0 ? null : new[] { Convert(withArg ? arg : null, ps[0].ParameterType) };
				Guard(() => m.Invoke(b, a));
			}
			return any;
		}

		static object Convert(object v, Type t)
		{
			if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsInstanceOfType(v)) return v;
			if (v is IConvertible && (t.IsPrimitive || t == typeof(string))) return System.Convert.ChangeType(v, t);
			return v;
		}

		// Like Unity, an exception in a game script is logged and the frame goes on; it is also kept in Host.Errors.
		internal static void Guard(Action a)
		{
			try { a(); }
			catch (TargetInvocationException e) { Host.Report(e.InnerException ?? e); }
			catch (Exception e) { Host.Report(e); }
		}
	}
}
