// Stand-in for the Unity engine (not rebuilt): Debug, writing each message to the console (stderr) with its level.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild => false;

		static void Write(string level, object message) => Console.Error.WriteLine("[" + level + "] " + (message ?? "Null"));

		public static void Log(object message) => Write("Log", message);
		public static void Log(object message, Object context) => Write("Log", message);
		public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
		public static void LogWarning(object message) => Write("Warning", message);
		public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
		public static void LogError(object message) => Write("Error", message);
		public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
		public static void LogException(Exception exception) => Write("Exception", exception);
	}
}
