// Stand-in for Unity's UI system (UnityEngine.UI: Graphic, Image, Text, Selectable, Button, Slider) and UnityEngine.Events:
// plain replacement so the game's scripts run without Unity. Nothing is drawn; the host reads the values and clicks buttons
// with onClick.Invoke().
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public abstract class UnityEventBase
	{
		internal abstract UnityEventBase CloneWith(Dictionary<Object, Object> map);
	}

	public class UnityEvent : UnityEventBase
	{
		List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { m_calls.Add(call); }
		// An exception in a listener is logged (and kept in Host.Errors) as Unity does; the other listeners still run.
		public void Invoke() { foreach (var c in m_calls.ToArray()) Messages.Guard(() => c()); }

		// A copied event keeps its listeners; a listener on an object of the copied hierarchy moves to that object's copy.
		internal override UnityEventBase CloneWith(Dictionary<Object, Object> map)
		{
			var e = (UnityEvent)Activator.CreateInstance(GetType(), true);
			foreach (var c in m_calls)
				e.m_calls.Add(c.Target is Object t && map.TryGetValue(t, out var nt) ? (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), nt, c.Method) : c);
			return e;
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public abstract class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Image : Graphic
	{
		float m_fill = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return m_fill; } set { m_fill = Mathf.Clamp01(value); } }
	}

	// preferredWidth is approximated as (characters of the longest line) x fontSize.
	public class Text : Graphic
	{
		string m_text = "";
		public string text { get { return m_text; } set { m_text = value ?? ""; } }
		public int fontSize { get; set; } = 14;
		public float preferredWidth
		{
			get
			{
				int n = 0;
				foreach (var line in m_text.Split('\n')) n = Math.Max(n, line.TrimEnd('\r').Length);
				return n * fontSize;
			}
		}
	}

	public class Selectable : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Slider : Selectable
	{
		float m_value;
		public float value { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }	// 0..1, as the game's bars use it
	}
}
