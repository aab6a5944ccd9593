// Stand-in for Smart Localization (not rebuilt): the loaded language's keys and texts, the key itself when it has no text.
using System.Collections.Generic;

namespace SmartLocalization
{
	public class LanguageManager
	{
		private static LanguageManager s_Instance;
		private readonly Dictionary<string, Dictionary<string, string>> m_Texts = new Dictionary<string, Dictionary<string, string>>();

		public static LanguageManager Instance => s_Instance ?? (s_Instance = new LanguageManager());

		public string LoadedLanguage { get; private set; } = "en";

		public void ChangeLanguage(string languageCode) => LoadedLanguage = languageCode;

		public void SetText(string languageCode, string key, string text)
		{
			if (!m_Texts.TryGetValue(languageCode, out Dictionary<string, string> texts))
			{
				m_Texts[languageCode] = texts = new Dictionary<string, string>();
			}
			texts[key] = text;
		}

		public string GetTextValue(string key) =>
			m_Texts.TryGetValue(LoadedLanguage, out Dictionary<string, string> texts) && texts.TryGetValue(key, out string text) ? text : key;
	}
}
