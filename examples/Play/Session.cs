// One game run: builds the scene and turns the typed commands into frames, touches, keys and clicks
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Session holds no fields of its own: each command works on the scene and the game's static state
/// through Host, Input, Scene and Data, so the commands act in the order they are given.
/// </summary>
public class Session
{
	public const float FlickPixels = 100f;   // > 40 px (battle attack) and > 10 px (field step)
	public const float After = 0.3f;         // run after a flick: PlayerController waits 0.3 s before the next attack

	public Session(string prefsPath)
	{
		// The prefs path is set before Scene.Build and before any frame runs, so any prefs read
		// during them use this file.
		PlayerPrefs.FilePath = prefsPath;
		Scene.Build();
		// Frames run until Data.blockLoad reaches Data.BLOCK_BANK, with 20 seconds of frame time
		// as a cap: t grows by Host.FrameStep per frame, so at most 20 / FrameStep frames run
		// (1200 if a step were 1/60 s) even if loading never finishes.
		for (float t = 0; Data.blockLoad < Data.BLOCK_BANK && t < 20f; t += Host.FrameStep) Host.Frame();
	}

	public string Do(string line)
	{
		// A null separator array splits on any whitespace, and RemoveEmptyEntries drops the gaps,
		// so "flick   30  -80" gives three words.
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines whose first word starts with # give no output.
		if (w.Length == 0 || w[0].StartsWith("#")) return "";
		try
		{
			switch (w[0])
			{
			// Seconds are parsed in the invariant culture, so 0.5 means half a second whatever the
			// machine's locale.
			case "wait": Host.Run(F(w[1])); return "";
			// Three words take a pixel offset (flick 30 -80); two words take a direction name.
			case "flick": return w.Length == 3 ? Flick(F(w[1]), F(w[2])) : Flick(w[1]);
			// A tap is a touch with no drag: down at the centre, two frames there, up, then 0.1 s
			// of frames.
			case "tap": Touch(Vector3.zero, 2, 0.1f); return "";
			case "click": return Click(w);
			case "key":
				// key keeps the key down for exactly one frame and releases it on the next; hold
				// keeps it down through Host.Run for the given seconds.
				Input.SetKey(Key(w[1]), true); Host.Frame();
				Input.SetKey(Key(w[1]), false); Host.Frame();
				return "";
			case "hold":
				Input.SetKey(Key(w[1]), true); Host.Run(F(w[2]));
				Input.SetKey(Key(w[1]), false); Host.Frame();
				return "";
			case "show": return Show();
			case "map": return Map();
			}
			return "error: unknown command: " + line.Trim() + "\n";
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			// Only a missing word (IndexOutOfRangeException), an unparsable number
			// (FormatException) or an unknown key name (ArgumentException from Enum.Parse) ends
			// here; any other exception goes up to the caller.
			return "error: bad command: " + line.Trim() + "\n";
		}
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
	/// <summary>
	/// Names match KeyCode names in any letter case; a name that is not one throws
	/// ArgumentException, which Do reports as a bad command.
	/// </summary>
	static KeyCode Key(string s) => Enum.Parse<KeyCode>(s, true);

	string Flick(string dir)
	{
		switch (dir)
		{
		case "up": return Flick(0, FlickPixels);
		case "down": return Flick(0, -FlickPixels);
		case "left": return Flick(-FlickPixels, 0);
		case "right": return Flick(FlickPixels, 0);
		}
		return "error: flick up|down|left|right or flick DX DY\n";
	}

	// finger down at the centre, dragged over 3 frames, released at the end point
	string Flick(float dx, float dy) { Touch(new Vector3(dx, dy, 0), 3, After); return ""; }

	/// <summary>
	/// The finger goes down at the screen centre for one frame, then moves in equal steps so that
	/// frame i is at c + drag * i / frames; a flick up (100 px over 3 frames) gives y offsets of
	/// about 33.3, 66.7 and 100.
	/// </summary>
	static void Touch(Vector3 drag, int frames, float after)
	{
		Vector3 c = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		Input.mousePosition = c;
		Input.touchCount = 1;
		Input.SetMouseDown();
		Scene.TouchDown();
		Host.Frame();
		for (int i = 1; i <= frames; i++)
		{
			Input.mousePosition = c + drag * i / frames;
			Host.Frame();
		}
		Input.SetMouseUp();
		Scene.TouchUp();
		Host.Frame();
		// touchCount drops to 0 only after the release frame, so that frame still sees one touch,
		// at the end point.
		Input.touchCount = 0;
		Host.Run(after);
	}

	string Click(string[] w)
	{
		GameObject g;
		string what = string.Join(" ", w.Skip(1));
		// item N picks the Nth of Scene.Slots, list N the Nth active direct child of ListMenu in
		// scene order, and any other form the first active object of that name with a Button;
		// ElementAtOrDefault gives null for an index past the end or below 0, which ends as "no
		// active button" rather than throwing.
		if (w.Length == 3 && w[1] == "item") g = Scene.Slots.ElementAtOrDefault(int.Parse(w[2]));
		else if (w.Length == 3 && w[1] == "list")
			g = Host.SceneObjects.Where(o => o != null && o.transform.parent == Scene.ListMenu.transform && o.activeInHierarchy)
				.ElementAtOrDefault(int.Parse(w[2]));
		else g = Host.SceneObjects.FirstOrDefault(o => o != null && o.name == w[1] && o.activeInHierarchy && o.GetComponent<Button>() != null);
		Button b = g != null && g.activeInHierarchy ? g.GetComponent<Button>() : null;
		if (b == null) return "error: no active button " + what + "\n";
		// The checks run in this order, so a button that is both off screen and not interactable
		// is reported as off screen.
		if (!OnScreen(g.transform)) return "error: " + what + " is off screen\n";
		if (!b.interactable) return "error: " + what + " is not interactable\n";
		// The listeners run directly, then one frame lets the game react before the next command.
		b.onClick.Invoke();
		Host.Frame();
		return "";
	}

	// the canvas is Screen.width x height with its origin at the centre; each object's centre adds up over its parents
	static bool OnScreen(Transform t)
	{
		float x = 0, y = 0, w = Screen.width, h = Screen.height;
		for (; t != null && t.gameObject != Scene.Canvas; t = t.parent)
		{
			RectTransform r = (RectTransform)t;
			// With anchorMin.x = 1 and anchoredPosition.x = -50 on a 640-wide screen, this level
			// adds -50 + 0.5 * 640 = 270, inside the half width of 320; only anchorMin is used.
			x += r.anchoredPosition.x + (r.anchorMin.x - 0.5f) * w;
			y += r.anchoredPosition.y + (r.anchorMin.y - 0.5f) * h;
		}
		// Only the object's centre is tested, not its size, and a centre exactly on the edge
		// counts as on screen.
		return Mathf.Abs(x) <= w / 2 && Mathf.Abs(y) <= h / 2;
	}

	static GameObject Find(string name) => Host.SceneObjects.FirstOrDefault(o => o != null && o.name == name);
	static string Line(string s) => s.Replace("\r", "").Replace("\n", "\\n");

	static string Show()
	{
		StringBuilder s = new StringBuilder();
		// Texts come in Host.SceneObjects order; inactive objects, disabled Text components and
		// empty strings are skipped.
		foreach (GameObject g in Host.SceneObjects)
		{
			Text t = g != null && g.activeInHierarchy ? g.GetComponent<Text>() : null;
			if (t != null && t.enabled && !string.IsNullOrEmpty(t.text))
				s.Append(g.name).Append(": ").Append(Line(t.text)).Append('\n');
		}
		s.Append("cell: ").Append(Data.PosX).Append(',').Append(Data.PosY).Append('\n');
		if (Data.sd != null)
			s.Append($"HP: {Data.sd.hp}/{Data.sd.maxhp} MP: {Data.sd.mp}/{Data.sd.maxmp} gold: {Data.sd.gold}\n");
		GameObject face = Find("face_image"), sound = Find("Sound");
		// The invariant culture keeps the decimal point a dot; the slider prints two decimals, so
		// 0.5 shows as 0.50.
		s.Append(string.Create(CultureInfo.InvariantCulture, $"SP bar: {Find("SP_Bar").GetComponent<Slider>().value:0.00} camera: {Camera.main.transform.position}"));
		if (sound != null) s.Append(string.Create(CultureInfo.InvariantCulture, $" volume: {sound.GetComponent<AudioSource>().volume}"));
		if (face.activeInHierarchy) s.Append(" face: ").Append(face.GetComponent<Image>().sprite?.name);
		if (SocialConnector.LastText != null) s.Append("\nshared: ").Append(Line(SocialConnector.LastText));
		if (Application.LastOpenedURL != null) s.Append("\nurl: ").Append(Application.LastOpenedURL);
		return s.Append('\n').ToString();
	}

	// the window of map chips as drawn: the sprite each tile shows (worldmap_N: chip N+1, or N+1-512 when drawn dim)
	static string Map()
	{
		MapController[] tiles = Data.map.GetComponentsInChildren<MapController>();
		if (tiles.Length == 0) return "no map is shown\n";
		// Columns span the smallest to the largest tile x, so a gap in a row prints as blank
		// cells.
		int x0 = tiles.Min(m => m.x), x1 = tiles.Max(m => m.x);
		StringBuilder s = new StringBuilder($"map x {x0}..{x1}, one row per y\n");
		foreach (var row in tiles.GroupBy(m => m.y).OrderBy(r => r.Key))
		{
			s.Append($"{row.Key,3}");
			for (int x = x0; x <= x1; x++)
			{
				string t = " ", icon = "";
				// When several enabled tiles share a cell, a later one overwrites an earlier one
				// on the same layer.
				foreach (MapController m in row.Where(m => m.x == x && m.mySpriteRenderer.enabled))
				{
					string n = m.mySpriteRenderer.sprite.name;
					// A sprite not named worldmap_N gives k = -1, which shows as icon 391 on layer
					// 1 and, since -1 % 32 is -1 in C#, as . on any other layer.
					int k = n.StartsWith("worldmap_") ? int.Parse(n.Substring(9)) : -1;
					// For example, worldmap_902 on layer 1 shows 902 % 512 + 1 = 391; on another
					// layer, worldmap_530 has 530 % 32 = 18, so it is a cliff, and being 512 or
					// more it prints =.
					if (m.layer == 1) icon = k < 0 ? "391" : (k % 512 + 1).ToString();   // only chip 391 shows an effect sprite
					else t = k % 32 >= 18 ? (k < 512 ? "#" : "=") : (k < 512 ? "." : "~");
				}
				// Each cell takes six characters: a space, the terrain mark, the icon padded to
				// three, and @ on the player's cell or a space.
				s.Append(' ').Append(t).Append(icon.PadRight(3)).Append(x == Data.PosX && row.Key == Data.PosY ? '@' : ' ');
			}
			s.Append('\n');
		}
		return s.Append(". visited  ~ unvisited  # cliff near a visited cell  = cliff far  NNN icon chip drawn over  @ player\n").ToString();
	}
}
