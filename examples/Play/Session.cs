// One game run: builds the scene and turns the commands of JOBS.md into frames, touches, keys and clicks
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Session
{
	public const float FlickPixels = 100f;   // > 40 px (battle attack) and > 10 px (field step)
	public const float After = 0.3f;         // run after a flick: PlayerController waits 0.3 s before the next attack

	public Session(string prefsPath)
	{
		PlayerPrefs.FilePath = prefsPath;
		Scene.Build();
		for (float t = 0; Data.blockLoad < Data.BLOCK_BANK && t < 20f; t += Host.FrameStep) Host.Frame();
	}

	public string Do(string line)
	{
		string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0 || w[0].StartsWith("#")) return "";
		try
		{
			switch (w[0])
			{
			case "wait": Host.Run(F(w[1])); return "";
			case "flick": return w.Length == 3 ? Flick(F(w[1]), F(w[2])) : Flick(w[1]);
			case "tap": Touch(Vector3.zero, 2, 0.1f); return "";
			case "click": return Click(w);
			case "key":
				Input.SetKey(Key(w[1]), true); Host.Frame();
				Input.SetKey(Key(w[1]), false); Host.Frame();
				return "";
			case "hold":
				Input.SetKey(Key(w[1]), true); Host.Run(F(w[2]));
				Input.SetKey(Key(w[1]), false); Host.Frame();
				return "";
			case "show": return Show();
			}
			return "error: unknown command: " + line.Trim() + "\n";
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			return "error: bad command: " + line.Trim() + "\n";
		}
	}

	static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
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
		Input.touchCount = 0;
		Host.Run(after);
	}

	string Click(string[] w)
	{
		GameObject g;
		string what = string.Join(" ", w.Skip(1));
		if (w.Length == 3 && w[1] == "item") g = Scene.Slots.ElementAtOrDefault(int.Parse(w[2]));
		else if (w.Length == 3 && w[1] == "list")
			g = Host.SceneObjects.Where(o => o != null && o.transform.parent == Scene.ListMenu.transform && o.activeInHierarchy)
				.ElementAtOrDefault(int.Parse(w[2]));
		else g = Host.SceneObjects.FirstOrDefault(o => o != null && o.name == w[1] && o.activeInHierarchy && o.GetComponent<Button>() != null);
		Button b = g != null && g.activeInHierarchy ? g.GetComponent<Button>() : null;
		if (b == null) return "error: no active button " + what + "\n";
		if (!b.interactable) return "error: " + what + " is not interactable\n";
		b.onClick.Invoke();
		Host.Frame();
		return "";
	}

	static string Show()
	{
		StringBuilder s = new StringBuilder();
		foreach (GameObject g in Host.SceneObjects)
		{
			Text t = g != null && g.activeInHierarchy ? g.GetComponent<Text>() : null;
			if (t != null && t.enabled && !string.IsNullOrEmpty(t.text))
				s.Append(g.name).Append(": ").Append(t.text.Replace("\r", "").Replace("\n", "\\n")).Append('\n');
		}
		s.Append("cell: ").Append(Data.PosX).Append(',').Append(Data.PosY).Append('\n');
		if (Data.sd != null)
			s.Append($"HP: {Data.sd.hp}/{Data.sd.maxhp} MP: {Data.sd.mp}/{Data.sd.maxmp} gold: {Data.sd.gold}\n");
		return s.ToString();
	}
}
