// The clipboard that the settings window copies the player's id to; here it is the process's own.
public static class ClipboardUtility
{
	public static bool ClipboardAvailable { get { return true; } }

	public static string ClipboardText { get; private set; }

	public static void SetClipboardText(string text)
	{
		ClipboardText = text;
	}
}
