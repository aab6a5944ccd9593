namespace Drameren.Utils
{
	/// Logging of the game (the windows name it in their usings).
	public static class Logger
	{
	}
}
