// Stand-in for the SocialConnector plug-in (the phone's share sheet): plain replacement so the game's scripts run without Unity.
// Nothing is shared; what the game gave is recorded for the player and the tests to see.
public static class SocialConnector
{
	public static string LastText { get; private set; }
	public static string LastUrl { get; private set; }
	public static string LastImage { get; private set; }

	public static void Share(string text, string url = null, string textureUrl = null)
	{
		LastText = text;
		LastUrl = url;
		LastImage = textureUrl;
	}

	internal static void Clear()
	{
		LastText = LastUrl = LastImage = null;
	}
}
