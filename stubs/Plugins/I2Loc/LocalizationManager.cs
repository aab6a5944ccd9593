// Stand-in for I2 Localization (I2.Loc, not rebuilt): terms per language, the term itself when it has no translation.
using System.Collections.Generic;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private static readonly Dictionary<string, Dictionary<string, string>> s_Terms = new Dictionary<string, Dictionary<string, string>>();

		public static string CurrentLanguage { get; set; } = "English";

		public static void AddTerm(string language, string term, string translation)
		{
			if (!s_Terms.TryGetValue(language, out Dictionary<string, string> terms))
			{
				s_Terms[language] = terms = new Dictionary<string, string>();
			}
			terms[term] = translation;
		}

		public static string GetTermTranslation(string term) =>
			s_Terms.TryGetValue(CurrentLanguage, out Dictionary<string, string> terms) && terms.TryGetValue(term, out string text) ? text : term;
	}
}
