/*
 * Builds fixed sets of per-build settings: the store identifier and link, the game server base
 * address, the Facebook app id and namespace, and switches for statistics and extra logging. Each
 * platform has a test, a pp and a release factory. Every call returns a new instance filled
 * through an object initializer, and code outside this class can only read the values.
 * GetActiveConfig picks the set the running game uses, so moving the game to another set means
 * changing that one return.
 */
using UnityEngine;
using Drameren.WindowsPlugin;

public class GameConfig
{

	public const int IOS_TEST_CONFIG_ID = 0;
	public const int IOS_PP_CONFIG_ID = 1;
	public const int IOS_RELEASE_CONFIG_ID = 2;

    /// <summary>
    /// Private, so instances come only from the static factories below; their object initializers
    /// can assign the private setters because they run inside this class.
    /// </summary>
    private GameConfig()
    {

    }

	/// <summary>
	/// Label of the set; the editor variant extends it, for example to
	/// "GOOGLE_TEST_CONFIG(EDITOR)".
	/// </summary>
	public string ConfigName
	{
		get;
		private set;
	}

	/// <summary>
	/// Set only by the iOS factories; the Google, Amazon and Windows sets use string.Empty.
	/// </summary>
	public string AppleAppId
	{
		get;
		private set;
	}

	public string AppStoreLink
	{
		get;
		private set;
	}

	/// <summary>
	/// Base address of the game server; the test, pp and release sets of each platform each name
	/// their own host.
	/// </summary>
	public string ServerPath
	{
		get;
		private set;
	}

	/// <summary>
	/// The iOS, Google and Amazon test sets pair a test app id with the "tempire_test" namespace;
	/// the Windows test set uses the same id and namespace as Windows pp and release.
	/// </summary>
	public string FacebookAppId
	{
		get;
		private set;
	}

	public string FacebookAppNamespace
	{
		get;
		private set;
	}

	/// <summary>
	/// True in every test set and false in every pp and release set.
	/// </summary>
	public bool StatisticsDisabled
	{
		get;
		private set;
	}

    /// <summary>
    /// True in the iOS, Google and Amazon test sets and in every pp set, false in every release
    /// set; the Windows test factory leaves it unset, so it keeps the bool default false.
    /// </summary>
    public bool LogExtraInfo
    {
        get;
        private set;
    }

	/// <summary>
	/// Returns a fresh Google release set on each call, so no two callers share one instance.
	/// </summary>
	public static GameConfig GetActiveConfig()
    {
        return GetGoogleReleaseConfig();
    }

    /// <summary>
    /// Starts from a new Google test set, so appending to ConfigName changes only this instance and
    /// gives "GOOGLE_TEST_CONFIG(EDITOR)".
    /// </summary>
    private static GameConfig GetEditorConfig()
    {
        var config = GetGoogleTestConfig();

		config.ConfigName += "(EDITOR)";

        return config;
    }

    /// <summary>
    /// The iOS sets share the app id and store link and differ in server host, Facebook settings
    /// and the two switches.
    /// </summary>
    public static GameConfig GetIosTestConfig()
    {
        return new GameConfig
        {
            ConfigName = "IOS_TEST_CONFIG",
            AppleAppId = "YOUR_APPLE_APP_ID",
            AppStoreLink = "http://itunes.apple.com/app/transport-empire/idYOUR_APPLE_APP_ID",
			ServerPath = "http://test-ipad.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_TEST_APP_ID",
            FacebookAppNamespace = "tempire_test",
            StatisticsDisabled = true,
            LogExtraInfo = true
        };
    }
    public static GameConfig GetIosPpConfig()
    {
        return new GameConfig
        {
            ConfigName = "IOS_PP_CONFIG",
            AppleAppId = "YOUR_APPLE_APP_ID",
            AppStoreLink = "http://itunes.apple.com/app/transport-empire/idYOUR_APPLE_APP_ID",
			ServerPath = "http://pp-ipad.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_APP_ID",
            FacebookAppNamespace = "transportempire",
            StatisticsDisabled = false,
            LogExtraInfo = true
        };
    }
    public static GameConfig GetIosReleaseConfig()
    {
        return new GameConfig
        {
            ConfigName = "IOS_RELEASE_CONFIG",
            AppleAppId = "YOUR_APPLE_APP_ID",
            AppStoreLink = "http://itunes.apple.com/app/transport-empire/idYOUR_APPLE_APP_ID",
			ServerPath = "https://ipad.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_APP_ID",
            FacebookAppNamespace = "transportempire",
            StatisticsDisabled = false,
            LogExtraInfo = false
        };
    }

    /// <summary>
    /// The Google sets leave AppleAppId empty and share one store link; only the server, the
    /// Facebook settings and the switches change between test, pp and release.
    /// </summary>
    public static GameConfig GetGoogleTestConfig()
    {
        return new GameConfig
        {
            ConfigName = "GOOGLE_TEST_CONFIG",
            AppleAppId = string.Empty,
			AppStoreLink = "https://play.google.com/store/apps/details?id=com.example.transportempiregp",
			ServerPath = "http://test-android.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_TEST_APP_ID",
            FacebookAppNamespace = "tempire_test",
            StatisticsDisabled = true,
            LogExtraInfo = true
        };
    }
    public static GameConfig GetGooglePpConfig()
    {
        return new GameConfig
        {
            ConfigName = "GOOGLE_PP_CONFIG",
            AppleAppId = string.Empty,
            AppStoreLink = "https://play.google.com/store/apps/details?id=com.example.transportempiregp",
			ServerPath = "http://pp-android.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_APP_ID",
            FacebookAppNamespace = "transportempire",
            StatisticsDisabled = false,
            LogExtraInfo = true
        };
    }
    public static GameConfig GetGoogleReleaseConfig()
    {
        return new GameConfig
        {
            ConfigName = "GOOGLE_RELEASE_CONFIG",
            AppleAppId = string.Empty,
            AppStoreLink = "https://play.google.com/store/apps/details?id=com.example.transportempiregp",
			ServerPath = "https://android.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_APP_ID",
            FacebookAppNamespace = "transportempire",
            StatisticsDisabled = false,
            LogExtraInfo = false
        };
    }

    /// <summary>
    /// The Amazon sets share an app-scheme store link instead of a web address.
    /// </summary>
    public static GameConfig GetAmazonTestConfig()
    {
        return new GameConfig
        {
            ConfigName = "AMAZON_TEST_CONFIG",
            AppleAppId = string.Empty,
			AppStoreLink = "amzn://apps/android?p=com.example.transportempireamazon",
			ServerPath = "http://test-amazon.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_TEST_APP_ID",
            FacebookAppNamespace = "tempire_test",
            StatisticsDisabled = true,
            LogExtraInfo = true
        };
    }
    public static GameConfig GetAmazonPpConfig()
    {
        return new GameConfig()
        {
            ConfigName = "AMAZON_PP_CONFIG",
            AppleAppId = string.Empty,
            AppStoreLink = "amzn://apps/android?p=com.example.transportempireamazon",
            ServerPath = "http://pp-amazon.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_APP_ID",
            FacebookAppNamespace = "transportempire",
            StatisticsDisabled = false,
            LogExtraInfo = true
        };
    }
    public static GameConfig GetAmazonReleaseConfig()
    {
        return new GameConfig()
        {
            ConfigName = "AMAZON_RELEASE_CONFIG",
            AppleAppId = string.Empty,
            AppStoreLink = "amzn://apps/android?p=com.example.transportempireamazon",
            ServerPath = "http://amazon.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_APP_ID",
            FacebookAppNamespace = "transportempire",
            StatisticsDisabled = false,
            LogExtraInfo = false
        };
    }

    /// <summary>
    /// The Windows sets share one store link; the test set differs from pp only in server host,
    /// StatisticsDisabled and LogExtraInfo.
    /// </summary>
    public static GameConfig GetWinTestConfig()
	{
		return new GameConfig
		{
			ConfigName = "WIN_TEST_CONFIG",
			AppleAppId = string.Empty,
            AppStoreLink = "http://apps.microsoft.com/windows/app/YOUR_WINDOWS_STORE_APP_ID",
			ServerPath = "http://test-win8store.game-server.example",
			FacebookAppId = "YOUR_FACEBOOK_APP_ID",
			FacebookAppNamespace = "transportempire",
			StatisticsDisabled = true
		};
	}
    public static GameConfig GetWinPpConfig()
    {
        return new GameConfig
        {
            ConfigName = "WIN_PP_CONFIG",
            AppleAppId = string.Empty,
            AppStoreLink = "http://apps.microsoft.com/windows/app/YOUR_WINDOWS_STORE_APP_ID",
			ServerPath = "http://pp-win8store.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_APP_ID",
            FacebookAppNamespace = "transportempire",
            StatisticsDisabled = false,
            LogExtraInfo = true
        };
    }
    public static GameConfig GetWinReleaseConfig()
    {
        return new GameConfig
        {
            ConfigName = "WIN_RELEASE_CONFIG",
            AppleAppId = string.Empty,
            AppStoreLink = "http://apps.microsoft.com/windows/app/YOUR_WINDOWS_STORE_APP_ID",
			ServerPath = "http://win8store.game-server.example",
            FacebookAppId = "YOUR_FACEBOOK_APP_ID",
            FacebookAppNamespace = "transportempire",
            StatisticsDisabled = false,
            LogExtraInfo = false
        };
    }

    /// <summary>
    /// Formats seven of the properties into one bracketed line for logs; values go in as they are,
    /// so an empty AppleAppId shows as "AppleAppId=,".
    /// </summary>
    public override string ToString()
    {
        return string.Format("[GameConfiguration: ConfigName={0}, AppleAppId={1}, AppStoreLink={2}, ServerPath={3}, FacebookAppId={4}, FacebookAppNamespace={5}, StatisticsDisabled={6}]", ConfigName, AppleAppId, AppStoreLink, ServerPath, FacebookAppId, FacebookAppNamespace, StatisticsDisabled);
    }
}
