// Stand-in for the Unity engine's Resources and assets (TextAsset, Sprite, Texture2D, Shader, Material, AudioClip): plain replacement so
// the game's scripts run without Unity. Text assets are real files under RootPath (found by name with any extension), prefabs are
// templates registered through Host.RegisterPrefab, and any other asset is a blank placeholder made on demand.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		public const int SheetSize = 1024;	// blank sprites in a sheet from LoadAll<Sprite>
		public static string RootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
		static readonly Dictionary<(string, Type), Object> s_cache = new Dictionary<(string, Type), Object>();
		static readonly Dictionary<string, Sprite[]> s_sheets = new Dictionary<string, Sprite[]>();

		internal static void Clear() { s_cache.Clear(); s_sheets.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			path = path.Replace('\\', '/');
			if ((type == typeof(Object) || type == typeof(GameObject)) && Host.s_prefabs.TryGetValue(path, out var prefab)) return prefab;
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				var file = FindFile(path);
				if (file != null) return new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file)) { m_name = Path.GetFileName(path) };
				return null;
			}
			if (type == typeof(GameObject) || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract) return null;
			if (typeof(Component).IsAssignableFrom(type)) return null;
			var key = (path, type);
			if (!s_cache.TryGetValue(key, out var o))
			{
				// Other types get a blank instance, cached per path and type, even when no asset
				// exists, whereas Unity returns null for a missing asset.
				o = (Object)Activator.CreateInstance(type, true);
				o.m_name = Path.GetFileName(path);
				s_cache[key] = o;
			}
			return o;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			// Any path gives a copy of the same 1024 blank sprites, whereas Unity returns the
			// sprites sliced from the texture, or an empty array if there are none.
			if (typeof(T) == typeof(Sprite))
			{
				if (!s_sheets.TryGetValue(path, out var sheet))
				{
					sheet = new Sprite[SheetSize];
					string n = Path.GetFileName(path);
					for (int i = 0; i < sheet.Length; i++) sheet[i] = new Sprite { m_name = n + "_" + i };
					s_sheets[path] = sheet;
				}
				return (T[])(object)sheet.Clone();
			}
			var one = Load<T>(path);
			return one == null ? new T[0] : new[] { one };
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(RootPath, path);
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			if (File.Exists(full)) return full;
			var hits = Directory.GetFiles(dir, name + ".*");
			Array.Sort(hits, StringComparer.Ordinal);
			foreach (var h in hits) if (Path.GetFileNameWithoutExtension(h) == name && !h.EndsWith(".meta")) return h;
			return null;
		}
	}

	public class TextAsset : Object
	{
		readonly string m_text;
		readonly byte[] m_bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) : this(text, System.Text.Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(string text, byte[] bytes) { m_text = text; m_bytes = bytes; }
		public string text { get { return m_text; } }
		public byte[] bytes { get { return m_bytes; } }
		public override string ToString() { return m_text; }
	}

	// A blank texture is an opaque white square.
	public class Texture2D : Object
	{
		readonly Color[] m_pixels;
		public const int BlankSize = 8;	// 64 blocks per enemy: four enemies fit in Data.BLOCK_BANK (640)
		public int width { get; }
		public int height { get; }
		public Texture2D() : this(BlankSize, BlankSize) { }
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_pixels = new Color[width * height];
			for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = Color.white;
		}
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return m_pixels[y * width + x];
		}
	}

	public class Sprite : Object
	{
		static Texture2D s_blank;
		Texture2D m_texture;
		public Texture2D texture { get { return m_texture ?? (m_texture = s_blank ?? (s_blank = new Texture2D())); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { m_texture = texture }; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here, whereas Unity returns null for an unknown name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { m_name = name }; }
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Material() { }
		public Material(Shader shader) { }
		public Material(Material source) { m_name = source.m_name; color = source.color; }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// These are fixed values for every clip, whereas Unity reports each clip's real length and
		/// sample rate.
		/// </summary>
		public float length { get { return 1f; } }
		public int frequency { get { return 44100; } }
	}
}
