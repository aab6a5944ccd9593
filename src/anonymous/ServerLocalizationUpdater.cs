using System.Collections;
using System.IO;
using UnityEngine;

/// Downloads newer localization texts from the game's server into the files LocMan reads at the next start
/// (persistentDataPath: localization_<lang>.json and version.timestamp).
public class ServerLocalizationUpdater : MonoBehaviour
{
	private const string LOCALIZATION_PATH = "/partner/localization/";
	private const string TIMESTAMP_FILE_NAME = "version.timestamp";

	private IEnumerator Start()
	{
		string url = GameConfig.GetActiveConfig().ServerPath + LOCALIZATION_PATH;
		var versionRequest = new WWW(url + TIMESTAMP_FILE_NAME);
		yield return versionRequest;

		long serverTimestamp;
		if (!string.IsNullOrEmpty(versionRequest.error) || !long.TryParse(versionRequest.text.Trim(), out serverTimestamp))
			yield break;

		string timestampPath = Path.Combine(Application.persistentDataPath, TIMESTAMP_FILE_NAME);
		long knownTimestamp;
		if (File.Exists(timestampPath) && long.TryParse(File.ReadAllText(timestampPath).Trim(), out knownTimestamp) && knownTimestamp >= serverTimestamp)
			yield break;

		foreach (var language in new[] { SystemLanguage.English, LocMan.GetCurrentLanguage() })
		{
			string fileName = "localization_" + LocMan.GetLanguageSuffix(language) + ".json";
			var request = new WWW(url + fileName);
			yield return request;
			if (!string.IsNullOrEmpty(request.error) || MiniJSON.Json.Deserialize(request.text) == null)
				yield break;
			File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), request.text);
		}
		File.WriteAllText(timestampPath, serverTimestamp.ToString());
	}
}
