using UnityEngine;

/// Logging of the content loading that also shows in release builds (the device log).
public static class NativeLogger
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogFormat(string format, params object[] args)
	{
		Debug.Log(string.Format(format, args));
	}
}
