using UnityEngine;

// The game's Android tools (Java side: com.talritec.drameren.tools.Tools).
public static class AndroidHelper
{
    public static void SetSharedPrefs(string key, string value)
    {
        using (var tools = new AndroidJavaClass("com.talritec.drameren.tools.Tools"))
            tools.CallStatic("setSharedPrefs", key, value);
    }
}
