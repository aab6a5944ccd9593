using System;

/// The version of the client build (the game assembly's version).
public static class ClientBundle
{
    private static Version BuildVersion
    {
        get { return typeof(ClientBundle).Assembly.GetName().Version; }
    }

    /// "major.minor.build", comparable with System.Version.
    public static string GetVersion()
    {
        Version v = BuildVersion;
        return string.Format("{0}.{1}.{2}", v.Major, v.Minor, Math.Max(0, v.Build));
    }

    public static int GetVersionCode()
    {
        Version v = BuildVersion;
        return v.Major * 10000 + v.Minor * 100 + Math.Max(0, v.Build);
    }
}
