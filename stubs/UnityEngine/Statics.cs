// Stand-in for the Unity engine's static services (Time, Random, Input, Screen, Application, Debug, PlayerPrefs, Event) and the
// inspector attributes: plain replacement so the game's scripts run without Unity. The host sets Input through its setters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time, s_unscaled;
		static float s_scale = 1f;
		internal static int s_frame;
		public static float deltaTime { get; private set; }
		public static float time { get { return (float)s_time; } }
		public static float timeScale { get { return s_scale; } set { s_scale = value < 0f ? 0f : value; } }

		internal static void Advance(float step)
		{
			s_frame++;
			deltaTime = step * s_scale;
			s_time += deltaTime;
			s_unscaled += step;
		}
		internal static void Reset() { s_time = s_unscaled = 0; s_scale = 1f; deltaTime = 0f; s_frame = 0; }
	}

	// Repeatable: setting seed restarts the sequence.
	public static class Random
	{
		static System.Random s_rng = new System.Random(0);
		static int s_seed;
		public static int seed { get { return s_seed; } set { s_seed = value; s_rng = new System.Random(value); } }
		public static int Range(int min, int max) { return max > min ? s_rng.Next(min, max) : min; }
		public static float Range(float min, float max) { return min + (float)s_rng.NextDouble() * (max - min); }
	}

	public enum KeyCode { None, Delete, LeftShift, LeftControl }

	public static class Input
	{
		static bool s_held, s_down;
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>(), s_keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get; set; }
		/// <summary>
		/// Only button 0 is tracked, so other buttons always read false, unlike Unity.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButton(int button) { return button == 0 && (s_held || s_down); }
		public static bool GetKey(KeyCode key) { return s_keys.Contains(key) || s_keysDown.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		// Host side: one-frame flags last until the end of the next Host.Frame().
		public static void SetMouseDown() { s_down = true; s_held = true; }
		public static void SetMouseUp() { s_held = false; }
		public static void SetKey(KeyCode k, bool held)
		{
			if (held) { if (s_keys.Add(k)) s_keysDown.Add(k); }
			else s_keys.Remove(k);
		}
		public static void PressKey(KeyCode k) { s_keysDown.Add(k); }

		internal static void EndFrame() { s_down = false; s_keysDown.Clear(); }
		internal static void Clear() { EndFrame(); s_held = false; s_keys.Clear(); mousePosition = Vector3.zero; touchCount = 0; }
	}

	public static class Screen
	{
		/// <summary>
		/// These are fixed defaults that the host may set, whereas Unity reports the real screen
		/// size.
		/// </summary>
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
	}

	public static class Application
	{
		public static string LastOpenedURL { get; set; }
		/// <summary>
		/// This only records the URL, whereas Unity opens it in the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { LastOpenedURL = url; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
	}

	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string message) : base(message) { }
	}

	// Kept as a JSON object of strings in FilePath; written by Save().
	public static class PlayerPrefs
	{
		static string s_path = Path.Combine(AppContext.BaseDirectory, "playerprefs.json");
		static Dictionary<string, string> s_data;

		public static string FilePath { get { return s_path; } set { s_path = value; s_data = null; } }
		static Dictionary<string, string> Data
		{
			get
			{
				if (s_data == null)
				{
					s_data = File.Exists(s_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(s_path)) : null;
					s_data = s_data ?? new Dictionary<string, string>();
				}
				return s_data;
			}
		}
		internal static void Forget() { s_data = null; }

		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteAll() { Data.Clear(); }
		public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; }
		/// <summary>
		/// Only this call writes the file, whereas Unity also writes prefs on its own when the
		/// application quits.
		/// </summary>
		public static void Save()
		{
			var dir = Path.GetDirectoryName(Path.GetFullPath(s_path));
			if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
			File.WriteAllText(s_path, JsonSerializer.Serialize(Data));
		}
	}

	public enum EventType { Ignore, MouseUp, MouseDrag }
	public class Event
	{
		public static Event current { get; set; } = new Event();
		public EventType type { get; set; } = EventType.Ignore;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}
}
