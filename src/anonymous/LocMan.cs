/*
 * Provides localized strings by key through a lazily created singleton. On first use it loads up
 * to four JSON dictionaries: the bundled client file and the downloaded server file, each for
 * English and for the system language. It merges them into one key-to-string table in which later
 * sources override earlier ones. A separate hard-coded table serves a few constant strings such as
 * download and loading messages without any of these files. A missing key yields the key wrapped
 * in ampersands rather than null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using Drameren.WindowsPlugin;
using UnityEngine;


public class LocMan
{
	const SystemLanguage DEFAULT_LANGUAGE = SystemLanguage.English;

	/// <summary>
	/// Maps each supported language to the suffix used in localization file names;
	/// GetLanguageSuffix falls back to the English entry for any language not listed.
	/// </summary>
	public static Dictionary<SystemLanguage, string> LANGUAGES = new Dictionary<SystemLanguage, string>()
	{
		{ SystemLanguage.English, "en" },
		{ SystemLanguage.Russian, "ru" },
		{ SystemLanguage.German,  "de" },
		{ SystemLanguage.French,  "fr" },
		{ SystemLanguage.Spanish, "es" },
		{ SystemLanguage.Italian, "it" },
		{ SystemLanguage.Japanese,"jp" },
	};

	class ConstantLocalization
	{
		public string m_LocKey;
		public Dictionary<SystemLanguage, string> m_Localizations;

		/// <summary>
		/// Looks up Application.systemLanguage directly rather than the manager's current language,
		/// falls back to English, and returns "&amp;key&amp;" when neither is present. For example,
		/// PREPARING has no Russian entry, so a Russian system gets the English text.
		/// </summary>
		public string GetStr()
		{
			SystemLanguage lang = DEFAULT_LANGUAGE;
			lang = Application.systemLanguage;

			if ( m_Localizations.ContainsKey(lang) ) 
			{
				return m_Localizations[lang];
			}
			else if ( m_Localizations.ContainsKey(DEFAULT_LANGUAGE) ) 
			{
				return m_Localizations[DEFAULT_LANGUAGE];
			}
			else
			{
				return "&" + m_LocKey + "&";
			}
		}
	};

	/// <summary>
	/// Served only through GetConstantStr and GetConstantStrFormat, which never touch the loaded
	/// JSON, so these strings are available before any localization file is read. The DOWNLOADING
	/// patterns expect four arguments; {2:0.00} prints a number to two decimals, e.g. 3.456 as
	/// "3.46".
	/// </summary>
	static List<ConstantLocalization> CONSTANT_LOCALIZATIONS = new List<ConstantLocalization>()
	{
        new ConstantLocalization() {
            m_LocKey = "NO_ENOUGH_SPACE_ERROR",
            m_Localizations = new Dictionary<SystemLanguage,string>()
				{
					{ SystemLanguage.English, "there is no enough space on your device to download additional files" },
					{ SystemLanguage.Japanese, "エラーが発生しました：足りない物記憶" },
                    { SystemLanguage.Russian, "на устройстве недостаточно места для загрузки дополнительных файлов" },
				}
        },
        new ConstantLocalization() {
            m_LocKey = "DOWNLOAD_ERROR",
            m_Localizations = new Dictionary<SystemLanguage, string>()
				{
					{ SystemLanguage.English, "download error\ncheck your internet connection and tap to retry" },
					{ SystemLanguage.Japanese, "インターネット接続を確認してください。ネットワーク・アクセスを認識できていない場合があります" },
					{ SystemLanguage.Russian, "ошибка скачивания\nпроверьте соединение с интернетом и нажмите на экран, чтобы попробовать снова" },
				}
        },
        new ConstantLocalization() {
            m_LocKey = "PREPARING",
            m_Localizations = new Dictionary<SystemLanguage, string>() 
                {
                    {SystemLanguage.English, "preparing cache"},
					{SystemLanguage.Japanese, "ロード中です"},
                }
        },
        new ConstantLocalization() {
            m_LocKey = "LOADING_LIST",
            m_Localizations = new Dictionary<SystemLanguage, string>()
				{
					{ SystemLanguage.English, "loading content list" },
					{ SystemLanguage.Japanese, "ロード中です" },
					{ SystemLanguage.Russian, "загрузка списка архивов" },
				}
        },
        new ConstantLocalization() {
            m_LocKey = "DOWNLOADING",
            m_Localizations = new Dictionary<SystemLanguage, string>() 
                {
                    {SystemLanguage.English, "downloading and unpacking, bundle {0} out of {1}\nprogress: {2:0.00} / {3:0.00} MB"},
					{SystemLanguage.Japanese, "ロード中です{0}/{1}。\n進行状況 {2:0.00} / {3:0.00} MB"},
					{SystemLanguage.Russian, "скачивание и распаковка, {0}-й архив из {1}\n{2:0.00} / {3:0.00} МБ" },
                }
        },
        new ConstantLocalization() {
            m_LocKey = "CACHING",
            m_Localizations = new Dictionary<SystemLanguage, string>() 
                {
                    {SystemLanguage.English, "caching resources: {0}/{1}…"},
					{SystemLanguage.Japanese, "ロード中です{0}/{1}…"},
					{SystemLanguage.Russian, "кэширование ресурсов: {0}/{1}..."},
                }
        },
        new ConstantLocalization() {
            m_LocKey = "LOADING_FROM_CACHE",
            m_Localizations = new Dictionary<SystemLanguage, string>() 
                {
                    {SystemLanguage.English, "loading bundles from cache: {0}/{1}…"},
					{SystemLanguage.Japanese, "ロード中です {0}/{1}…"},
					{SystemLanguage.Russian, "загрузка архивов из кэша: {0}/{1}..."},
                }
        },
        new ConstantLocalization() {
            m_LocKey = "LOADING",
            m_Localizations = new Dictionary<SystemLanguage, string>() 
                {
                    {SystemLanguage.English, "loading"},
					{SystemLanguage.Japanese, "ロード中です…"},
					{SystemLanguage.Russian, "загрузка" },
                }
        },
        new ConstantLocalization() {
            m_LocKey = "DONE",
            m_Localizations = new Dictionary<SystemLanguage, string>() 
                {
                    {SystemLanguage.English, "done"},
                    {SystemLanguage.Japanese, "完了"}
                }
        },
	};

	/// <summary>
	/// The defaults apply until Initialize replaces them with the time_day, time_hour, time_minute
	/// and time_second strings. If one of those keys is missing, its field becomes the key wrapped
	/// in ampersands, such as "&amp;time_day&amp;".
	/// </summary>
	public class TimeConst
	{
		public string m_Day = "d";
		public string m_Hour = "h";
		public string m_Minute = "m";
		public string m_Second = "s";
	}

	SystemLanguage  m_CurrentLanguage = DEFAULT_LANGUAGE;
	Dictionary<string, string> m_LocalizationDictionary = new Dictionary<string, string>();

	static LocMan m_Instance = null;
	/// <summary>
	/// Public static, so it can be read before GetInstance is first called; Initialize replaces the
	/// object.
	/// </summary>
	public static TimeConst m_Time = new TimeConst();

	public LocMan()
	{
	}

	public static LocMan GetInstance()
	{
		if ( m_Instance == null ) 
		{
			// m_Instance is assigned before Initialize runs because Initialize calls GetStr, which
			// goes through GetInstance; assigning afterwards would create and initialize new
			// instances recursively.
			m_Instance = new LocMan();
			m_Instance.Initialize();
		}

		return m_Instance;
	}

	public static SystemLanguage GetCurrentLanguage()
	{
		return GetInstance().m_CurrentLanguage;
	}

	public static bool IsDefined( string key )
	{
		return GetInstance().IsKeyExists(key);
	}

	public static string GetStr(string key )
	{
		return GetInstance().GetString(key);
	}

	public static string GetStrFormat( string key, params object[] args )
	{
		return GetInstance().GetStringFormat( key, args );
	}

	public static string GetConstantStr( string key )
	{
		// An empty or null key yields "&&", and an unknown key yields the key between ampersands.
		if ( string.IsNullOrEmpty(key) ) return "&&";

		var cloc = CONSTANT_LOCALIZATIONS.FirstOrDefault(x => x.m_LocKey == key);

		if (cloc != null)
		{
			return cloc.GetStr();
		}

		return "&" + key + "&";
	}

	public static string GetConstantStrFormat( string key, params object[] args )
	{
		string result;
		string pattern = GetConstantStr(key);

		try
		{
			// If the pattern and the arguments do not match, the exception is logged and the
			// unformatted pattern is returned instead.
			result = string.Format(pattern, args);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			result = pattern;
		}

		return result;
	}

	void Initialize()
	{
		m_CurrentLanguage = Application.systemLanguage;
		long clientTimestamp = LoadClientTimestamp();
		long serverTimestamp = LoadServerTimestamp();
		// When the system language is English, the current-language slots below stay null and only
		// the two default sources are merged.
		var defaultClientJson = LoadClientJsonObject(DEFAULT_LANGUAGE);
		var defaultServerJson = LoadServerJsonObject(DEFAULT_LANGUAGE);
        Dictionary<string, object> currentClientJson;
        Dictionary<string, object> currentServerJson;

        if (m_CurrentLanguage != DEFAULT_LANGUAGE)
        {
            currentClientJson = LoadClientJsonObject(m_CurrentLanguage);
            currentServerJson = LoadServerJsonObject(m_CurrentLanguage);
        }
        else
        {
            currentClientJson = null;
            currentServerJson = null;
        }
		Dictionary<string, object>[] jsonObjects;

		// Whichever of client and server is newer is placed later, so it overrides the other
		// within each language, and current-language sources always come after the default ones.
		// Example: client 5 and server 3 gives default server, default client, current server,
		// current client. Equal timestamps, including both 0 when the files are absent or
		// unreadable, put the server files later.
		if (clientTimestamp > serverTimestamp)
		{
			jsonObjects = new Dictionary<string, object>[] { defaultServerJson, defaultClientJson, currentServerJson, currentClientJson };
		}
		else
		{
			jsonObjects = new Dictionary<string, object>[] { defaultClientJson, defaultServerJson, currentClientJson, currentServerJson };
		}

		m_LocalizationDictionary = MergeLocalizations(jsonObjects);

        m_Time = new TimeConst();
        m_Time.m_Day = GetStr("time_day");
        m_Time.m_Hour = GetStr("time_hour");
        m_Time.m_Minute = GetStr("time_minute");
        m_Time.m_Second = GetStr("time_second");
        // Copies the string stored under "__wm" into Android shared preferences under the same
        // key; when the key is missing, the ampersand-wrapped key is written.
        AndroidHelper.SetSharedPrefs("__wm", GetStr("__wm"));
    }

	long LoadClientTimestamp()
	{
		try
		{
			string filename = "GameData/Localization/version.timestamp";
			var textAsset = DynamicContentProvider.Load(filename) as TextAsset;

			if ( textAsset != null )
			{
				// A missing asset or text that does not parse as a long both give 0; parse errors
				// are also logged.
				return long.Parse(textAsset.text);
			}
			else
			{
				return 0;
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return 0;
		}
	}

	long LoadServerTimestamp()
	{
		try
		{
			// Read from the persistent data path, next to the downloaded
			// localization_<suffix>.json files.
			string dstPath = System.IO.Path.Combine(Application.persistentDataPath, "version.timestamp");

			if (ServicesContainer.File.Exists(dstPath))
			{
				var text = ServicesContainer.File.ReadAllText(dstPath);
				return long.Parse(text);
			}
			else
			{
				return 0;
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return 0;
		}
	}

	Dictionary<string, object> LoadClientJsonObject( SystemLanguage language )
	{
		try
		{
			string langSuffix = GetLanguageSuffix(language);
			string filename = string.Format("GameData/Localization/localization_{0}", langSuffix);
			var textAsset = DynamicContentProvider.Load(filename) as TextAsset;

			if ( textAsset != null )
			{
				// Returns null when the text is not a JSON object, so Initialize treats a
				// malformed file the same as a missing one.
				return Json.Deserialize(textAsset.text) as Dictionary<string,object>;
			}
			else
			{
				return null;
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return null;
		}
	}

	Dictionary<string, object> LoadServerJsonObject( SystemLanguage language )
	{
		try
		{
			string langSuffix = GetLanguageSuffix(language);
			string filename = "localization_" + langSuffix + ".json";
			string dstPath = System.IO.Path.Combine(Application.persistentDataPath, filename);

			if (ServicesContainer.File.Exists(dstPath))
			{
				var text = ServicesContainer.File.ReadAllText( dstPath );
				// Same rules as the client loader: null for a missing file, a failed read, or JSON
				// that is not an object.
				return Json.Deserialize(text) as Dictionary<string, object>;
			}
			else
			{
				return null;
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			return null;
		}
	}

	Dictionary<string, string> MergeLocalizations(Dictionary<string, object>[] orderedLocalizationJsonObjects)
	{
		int size = 0;

		for (int i = 0; i < orderedLocalizationJsonObjects.Length; i++)
		{
			if (orderedLocalizationJsonObjects[i] != null)
			{
				// Capacity is the largest source's count plus 64, e.g. sources of 1000 and 1200
				// keys give 1264, which avoids regrowth when the sources mostly share keys.
				size = Mathf.Max(size, orderedLocalizationJsonObjects[i].Count);
			}
		}

		size += 64;

		var merged = new Dictionary<string, string>(size);

		for (int i = 0; i < orderedLocalizationJsonObjects.Length; i++)
		{
			if (orderedLocalizationJsonObjects[i] != null)
			{
				foreach (var pair in orderedLocalizationJsonObjects[i])
				{
					// Null keys, null values and values that are empty as text are skipped, so a
					// blank entry in a later source never erases a value from an earlier one.
					// Non-string JSON values are stored through ToString.
					if (pair.Key != null && pair.Value != null)
					{
						var value = pair.Value.ToString();

						if (string.IsNullOrEmpty(value) == false)
						{
							merged[pair.Key] = value;
						}
					}
				}
			}
		}

		return merged;
	}

	public bool IsKeyExists( string key )
	{
		if ( string.IsNullOrEmpty(key) ) return false;

		return m_LocalizationDictionary.ContainsKey( key );
	}

	public string GetString( string key )
	{
		// An empty or null key yields "&&"; a missing or empty value yields "&key&", e.g. "&foo&"
		// for "foo".
		if ( string.IsNullOrEmpty(key) ) return "&&";

		string result;

		if ( m_LocalizationDictionary.TryGetValue( key, out result ) && !string.IsNullOrEmpty(result))
		{
			return result;
		}

		return "&" + key + "&";
	}

	public string GetStringFormat( string key, params object[] args )
	{
		string result;
		// When the key is missing, the pattern is "&key&", which formats unchanged unless the key
		// itself contains braces.
		string pattern = GetStr(key);

		try
		{
			result = string.Format(pattern, args);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			result = pattern;
		}

		return result;
	}

	public static string GetLanguageSuffix(SystemLanguage lang)
	{
		if (LANGUAGES.ContainsKey(lang))
		{
			return LANGUAGES[lang];
		}

		// Unsupported languages use the English suffix, so they load the English files twice as
		// both default and current sources.
		return LANGUAGES[DEFAULT_LANGUAGE];
	}
}
