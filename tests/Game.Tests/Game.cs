// One game for a test: the scene of examples/Play on its own temporary save, driven by the same commands
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
	/// <summary>
	/// Path of the save this game reads and writes: a unique temp file for a new game, the same
	/// path for a restart.
	/// </summary>
	public readonly string Prefs;
	public Session Session;

	public Game(string prefs = null)
	{
		Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N") + ".txt");
		Session = new Session(Prefs);
	}

	// 同じセーブで起動し直す
	public Game Restart()
	{
		// The new Game shares Prefs with this one, so disposing either deletes the shared save.
		return new Game(Prefs);
	}

	public string Do(params string[] commands)
	{
		// Runs each command in order, fails the test on the first reply containing "error:", and
		// returns all replies joined.
		string s = "";
		foreach (string c in commands)
		{
			string r = Session.Do(c);
			Assert.DoesNotContain("error:", r);
			s += r;
		}
		return s;
	}

	// 新しいゲームの最初のイベントを送ってフィールドに立つ
	public Game ToField()
	{
		// At most 20 taps, each followed by 1.5 s, stopping once the state is FIELD.
		for (int i = 0; i < 20 && Data.is_state != STATE.FIELD; i++) Do("tap", "wait 1.5");
		Assert.Equal(STATE.FIELD, Data.is_state);
		return this;
	}

	// フリックで歩く：各語は方向か「方向*歩数」（"down right*3"）、一歩ごとに 0.8 秒待つ
	public void Walk(params string[] route)
	{
		foreach (string s in string.Join(" ", route).Split(' ', StringSplitOptions.RemoveEmptyEntries))
		{
			string[] w = s.Split('*');
			// "right*4" splits into the direction and a count of 4; a word with no star takes one
			// step.
			for (int i = w.Length > 1 ? int.Parse(w[1]) : 1; i > 0; i--) Do("flick " + w[0], "wait 0.8");
		}
	}

	public string Text(string name)
	{
		// Only an active object with the given name and a Text component counts; the result is
		// null when none is shown.
		GameObject g = Host.SceneObjects.FirstOrDefault(o => o != null && o.name == name && o.activeInHierarchy && o.GetComponent<Text>() != null);
		return g == null ? null : g.GetComponent<Text>().text;
	}

	public string Message => Text("message");
	public string Banner => Text("banner_message");

	public void Dispose()
	{
		File.Delete(Prefs);
	}
}
