namespace Drameren.DebugUtils
{
	/// The warning level of Log.
	public class LogLevelWarning
	{
	}
}
