// Plays the game from typed commands (see README): `Play [--prefs PATH] [FILE]`, commands from FILE or standard input
using System;
using System.IO;
using System.Text;

public static class Program
{
	public static void Main(string[] args)
	{
		Console.OutputEncoding = Encoding.UTF8;
		string prefs = Environment.GetEnvironmentVariable("PLAY_PREFS") ?? "playerprefs.txt", file = null;
		for (int i = 0; i < args.Length; i++)
		{
			// A --prefs given last, with no path after it, is taken as the command file name.
			if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
			else file = args[i];
		}
		Session s = new Session(Path.GetFullPath(prefs));
		TextReader input = file != null ? File.OpenText(file) : Console.In;
		for (string line; (line = input.ReadLine()) != null;)
		{
			// Echoes each command that is not blank or a comment, so every result follows the line
			// that caused it.
			if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#")) Console.WriteLine("> " + line.Trim());
			Console.Write(s.Do(line));
		}
	}
}
