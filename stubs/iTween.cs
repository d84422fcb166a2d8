// Stand-in for the iTween tweening library: written from the game's own calls (Hash, MoveTo, MoveAdd, ScaleTo, ScaleAdd, RotateTo,
// RotateAdd, ColorTo, ShakePosition, ShakeScale, ValueTo) so the scripts run without Unity. Tweens advance in UnityEngine.Host's
// frame loop on scaled game time, pause while their object is inactive and end when it is destroyed.
// Keys: x/y/z (only the given axes change), position/amount/scale/rotation (Vector3), color, from/to (ValueTo), time (default 1),
// delay, easetype (default easeOutExpo), looptype, isLocal, onupdate/oncomplete (called by method name on the components of
// onupdatetarget/oncompletetarget, else of the tweened object; ValueTo's onupdate gets the value), oncompleteparams.
// "To" tweens set values; "Add" and "Shake" tweens apply their change on top of whatever else moves the object, and a shake
// takes its offset back at the end. A new MoveTo/ScaleTo/RotateTo/ColorTo/Shake stops a running one of the same kind on the object.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Running tweens live in this static list rather than as iTween components on their objects, so
/// nothing is attached to the tweened object and there is no Stop method.
/// </summary>
public static class iTween
{
	/// <summary>
	/// This lists fewer curves than iTween, which also offers circular, elastic, spring and punch
	/// easings.
	/// </summary>
	public enum EaseType
	{
		linear, easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo, easeInBack, easeOutBack, easeInOutBack,
		easeInBounce, easeOutBounce, easeInOutBounce,
	}
	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, MoveAdd, Scale, ScaleAdd, Rotate, RotateAdd, Color, ShakePosition, ShakeScale, Value }

	sealed class Tween
	{
		public GameObject go;
		public Kind kind;
		public float time, delay, clock;
		public EaseType ease;
		public LoopType loop;
		public bool local, started, done;
		public float?[] axis = new float?[3];
		public Vector3 from, applied;
		public float vFrom, vTo, value;
		public Color color;
		public List<(Component, Color)> painted;
		public string onupdate, oncomplete;
		public GameObject updateTarget, completeTarget;
		public object updateParams, completeParams;
		public Vector3 Amount { get { return new Vector3(axis[0] ?? 0f, axis[1] ?? 0f, axis[2] ?? 0f); } }
	}

	static readonly List<Tween> s_tweens = new List<Tween>();
	static System.Random s_shake = new System.Random(1);	// not UnityEngine.Random: shaking must not disturb the game's sequence

	public static Hashtable Hash(params object[] args)
	{
		var h = new Hashtable(StringComparer.OrdinalIgnoreCase);
		// An odd final argument is dropped here, whereas iTween logs an error and returns null
		// when the count is odd.
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.Move, args, "position"); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, Kind.MoveAdd, args, "amount"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.Scale, args, "scale"); }
	public static void ScaleAdd(GameObject target, Hashtable args) { Launch(target, Kind.ScaleAdd, args, "amount"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.Rotate, args, "rotation"); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, Kind.RotateAdd, args, "amount"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.ShakePosition, args, "amount"); }
	public static void ShakeScale(GameObject target, Hashtable args) { Launch(target, Kind.ShakeScale, args, "amount"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.Value, args, null); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, Kind.Color, args, null); }
	public static void ColorTo(GameObject target, Color color, float time) { ColorTo(target, Hash("color", color, "time", time)); }

	static float F(object o) { return Convert.ToSingle(o, System.Globalization.CultureInfo.InvariantCulture); }
	static T E<T>(object o, T def) where T : struct
	{
		if (o is T t) return t;
		return o != null && Enum.TryParse(o.ToString(), true, out T r) ? r : def;
	}

	static void Launch(GameObject go, Kind kind, Hashtable a, string vectorKey)
	{
		if (go == null) return;
		// Keys not read here, such as speed, ignoretimescale, onstart, path and looktarget, are
		// dropped without notice, whereas iTween uses them to set the duration from a speed, run
		// on unscaled time, call back at the start, and follow a path or face a target.
		var t = new Tween
		{
			go = go,
			kind = kind,
			time = a.ContainsKey("time") ? F(a["time"]) : 1f,
			delay = a.ContainsKey("delay") ? F(a["delay"]) : 0f,
			ease = E(a["easetype"], EaseType.easeOutExpo),
			loop = E(a["looptype"], LoopType.none),
			local = a["islocal"] is bool b && b,
			onupdate = a["onupdate"] as string,
			oncomplete = a["oncomplete"] as string,
			updateTarget = a["onupdatetarget"] as GameObject ?? go,
			completeTarget = a["oncompletetarget"] as GameObject ?? go,
			updateParams = a["onupdateparams"],
			completeParams = a["oncompleteparams"],
		};
		if (vectorKey != null && a[vectorKey] != null)
		{
			object v = a[vectorKey];
			Vector3 w = v is Transform tr ? (kind == Kind.Scale ? tr.localScale : kind == Kind.Rotate ? tr.eulerAngles : tr.position) : v is Vector2 v2 ? (Vector3)v2 : (Vector3)v;
			for (int i = 0; i < 3; i++) t.axis[i] = w[i];
		}
		string[] names = { "x", "y", "z" };
		for (int i = 0; i < 3; i++) if (a[names[i]] != null) t.axis[i] = F(a[names[i]]);
		if (kind == Kind.Value)
		{
			t.vFrom = a["from"] != null ? F(a["from"]) : 0f;
			t.vTo = a["to"] != null ? F(a["to"]) : 0f;
		}
		if (kind == Kind.Color)
		{
			t.color = a["color"] is Color c ? c : Color.white;
			if (a["a"] != null || a["alpha"] != null) t.color.a = F(a["a"] ?? a["alpha"]);
		}
		s_tweens.Add(t);
	}

	internal static void Clear() { s_tweens.Clear(); s_shake = new System.Random(1); }

	internal static void Tick(float dt)
	{
		foreach (var t in s_tweens.ToArray())
		{
			if (t.done) continue;
			if (t.go == null) { t.done = true; continue; }
			if (!t.go.activeInHierarchy) continue;
			t.clock += dt;
			if (t.clock < t.delay) continue;
			if (!t.started) Begin(t);
			float run = t.clock - t.delay, p;
			bool end = false;
			if (t.time <= 0f) { p = 1f; end = true; }
			else
			{
				float c = run / t.time;
				if (t.loop == LoopType.none) { end = c >= 1f; p = end ? 1f : c; }
				else
				{
					int n = (int)Math.Floor(c);
					float f = c - n;
					p = t.loop == LoopType.pingPong && n % 2 == 1 ? 1f - f : f;
				}
			}
			Apply(t, p);
			if (t.onupdate != null && t.onupdate.Length > 0)
			{
				if (t.kind == Kind.Value) Messages.Send(t.updateTarget, t.onupdate, t.value, true);
				else Messages.Send(t.updateTarget, t.onupdate, t.updateParams, t.updateParams != null);
			}
			if (end && !t.done)
			{
				Finish(t);
				if (!string.IsNullOrEmpty(t.oncomplete)) Messages.Send(t.completeTarget, t.oncomplete, t.completeParams, t.completeParams != null);
			}
		}
		s_tweens.RemoveAll(x => x.done);
	}

	static void Begin(Tween t)
	{
		t.started = true;
		var tr = t.go.transform;
		switch (t.kind)
		{
			case Kind.Move: t.from = t.local ? tr.localPosition : tr.position; break;
			case Kind.Scale: t.from = tr.localScale; break;
			case Kind.Rotate: t.from = t.local ? tr.localEulerAngles : tr.eulerAngles; break;
			case Kind.Color:
				t.painted = new List<(Component, Color)>();
				// Only SpriteRenderer and UI Graphic colors are tinted, whereas iTween's ColorTo
				// changes the material colors of renderers.
				foreach (var sr in t.go.GetComponentsInChildren<SpriteRenderer>(true)) t.painted.Add((sr, sr.color));
				foreach (var g in t.go.GetComponentsInChildren<Graphic>(true)) t.painted.Add((g, g.color));
				break;
		}
		bool exclusive = t.kind == Kind.Move || t.kind == Kind.Scale || t.kind == Kind.Rotate || t.kind == Kind.Color
			|| t.kind == Kind.ShakePosition || t.kind == Kind.ShakeScale;
		if (!exclusive) return;
		foreach (var o in s_tweens)
			if (o != t && o.started && !o.done && o.kind == t.kind && ReferenceEquals(o.go, t.go)) Finish(o);
	}

	static void Apply(Tween t, float p)
	{
		var tr = t.go.transform;
		float e = Ease(t.ease, p);
		switch (t.kind)
		{
			case Kind.Move:
			{
				var v = t.local ? tr.localPosition : tr.position;
				for (int i = 0; i < 3; i++) if (t.axis[i].HasValue) v[i] = t.from[i] + (t.axis[i].Value - t.from[i]) * e;
				if (t.local) tr.localPosition = v; else tr.position = v;
				break;
			}
			case Kind.Scale:
			{
				var v = tr.localScale;
				for (int i = 0; i < 3; i++) if (t.axis[i].HasValue) v[i] = t.from[i] + (t.axis[i].Value - t.from[i]) * e;
				tr.localScale = v;
				break;
			}
			case Kind.Rotate:
			{
				var v = t.local ? tr.localEulerAngles : tr.eulerAngles;
				for (int i = 0; i < 3; i++) if (t.axis[i].HasValue) v[i] = t.from[i] + Mathf.DeltaAngle(t.from[i], t.axis[i].Value) * e;
				if (t.local) tr.localEulerAngles = v; else tr.eulerAngles = v;
				break;
			}
			case Kind.MoveAdd: tr.position += tr.rotation * Step(t, t.Amount * e); break;
			case Kind.ScaleAdd: tr.localScale += Step(t, t.Amount * e); break;
			case Kind.RotateAdd: tr.localRotation = tr.localRotation * Quaternion.Euler(Step(t, t.Amount * e)); break;
			case Kind.ShakePosition:
			case Kind.ShakeScale:
			{
				var amt = t.Amount * (1f - p);
				var off = new Vector3(amt.x * Rnd(), amt.y * Rnd(), amt.z * Rnd());
				Shift(t, Step(t, off));
				break;
			}
			case Kind.Color:
				foreach (var (c, start) in t.painted)
				{
					if (c == null) continue;
					var col = start + (t.color - start) * e;
					if (c is SpriteRenderer sr) sr.color = col; else ((Graphic)c).color = col;
				}
				break;
			case Kind.Value: t.value = t.vFrom + (t.vTo - t.vFrom) * e; break;
		}
	}

	// The change since the last frame for tweens that add to the object's own motion.
	static Vector3 Step(Tween t, Vector3 offset)
	{
		var d = offset - t.applied;
		t.applied = offset;
		return d;
	}
	static float Rnd() { return (float)(s_shake.NextDouble() * 2.0 - 1.0); }
	static void Shift(Tween t, Vector3 d)
	{
		var tr = t.go.transform;
		if (t.kind == Kind.ShakeScale) tr.localScale += d;
		else if (t.local) tr.localPosition += d;
		else tr.position += d;
	}

	static void Finish(Tween t)
	{
		t.done = true;
		if ((t.kind == Kind.ShakePosition || t.kind == Kind.ShakeScale) && t.go != null) { Shift(t, -t.applied); t.applied = Vector3.zero; }
	}

	static float Ease(EaseType type, float t)
	{
		const float s = 1.70158f, s2 = s * 1.525f;
		switch (type)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: return 1f - Pow(1f - t, 3);
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * Pow(1f - t, 3);
			case EaseType.easeInQuart: return Pow(t, 4);
			case EaseType.easeOutQuart: return 1f - Pow(1f - t, 4);
			case EaseType.easeInOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(1f - t, 4);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case EaseType.easeInOutSine: return 0.5f * (1f - Mathf.Cos(Mathf.PI * t));
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				return t <= 0f ? 0f : t >= 1f ? 1f : t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * t);
			case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
			case EaseType.easeOutBack: { float u = t - 1f; return 1f + u * u * ((s + 1f) * u + s); }
			case EaseType.easeInOutBack:
			{
				float u = 2f * t;
				if (u < 1f) return 0.5f * u * u * ((s2 + 1f) * u - s2);
				u -= 2f;
				return 0.5f * (u * u * ((s2 + 1f) * u + s2) + 2f);
			}
			case EaseType.easeOutBounce: return Bounce(t);
			case EaseType.easeInBounce: return 1f - Bounce(1f - t);
			case EaseType.easeInOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * (1f + Bounce(2f * t - 1f));
			default: return t;
		}
	}
	static float Pow(float f, int n) { float r = 1f; for (int i = 0; i < n; i++) r *= f; return r; }
	static float Bounce(float t)
	{
		const float k = 7.5625f, d = 2.75f;
		if (t < 1f / d) return k * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
		t -= 2.625f / d;
		return k * t * t + 0.984375f;
	}
}
