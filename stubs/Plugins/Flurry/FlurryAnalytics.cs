// Stand-in for the Flurry analytics SDK (not rebuilt): events are written to the log.
using System.Collections.Generic;
using System.Linq;

namespace Flurry
{
	public static class FlurryAnalytics
	{
		public static void LogEvent(string eventName, Dictionary<string, string> parameters = null)
		{
			string args = parameters == null ? "" : " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
			UnityEngine.Debug.Log("Flurry event: " + eventName + args);
		}
	}
}
