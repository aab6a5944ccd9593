namespace Drameren.DebugUtils
{
	/// Debug logging of the game (the windows name it in their usings).
	public static class Log
	{
	}
}
