/*
 * Detects the first launch and the first completed game initialization after an install or version
 * change. It compares the bundle version with versions saved in PlayerPrefs. The opened version is
 * saved at once, but the initialization version is saved only after GameManager reports that it is
 * initialized.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections;

public class GameUpdateGuard : MonoBehaviour
{
    public static GameUpdateGuard Instance { get; private set; }

    public bool FirstRunAfterUpdateOrInstall { get; private set; }

    public bool FirstInitializationAfterUpdateOrInstall { get; private set; }

    public string PreviousKnownVersion { get; private set; }

    const string PlayerPrefsLastOpenedVersionKey = "guc_LastOpenedVersion";
    const string PlayerPrefsLastGameStartVersionKey = "guc_LastGameInitializationVersion";
    const string PlayerPrefsPreviousVersionKey = "guc_PreviousVersion";

    void Awake()
    {
        // A second instance removes only this component and leaves the first one as the single
        // guard.
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);

        var actualVersion = ClientBundle.GetVersion();
        var lastOpenedVersion = PlayerPrefs.GetString(PlayerPrefsLastOpenedVersionKey, string.Empty);
        PlayerPrefs.SetString(PlayerPrefsLastOpenedVersionKey, actualVersion);

        var lastStartVersion = PlayerPrefs.GetString(PlayerPrefsLastGameStartVersionKey, string.Empty);

        // True after an install, when nothing is saved, or when the saved version differs from the
        // current one.
        FirstRunAfterUpdateOrInstall = lastOpenedVersion == string.Empty || lastOpenedVersion != actualVersion;
        FirstInitializationAfterUpdateOrInstall = lastStartVersion == string.Empty || lastStartVersion != actualVersion;

        if (FirstRunAfterUpdateOrInstall)
        {
            // Saved so that later launches of the same version still report the version before it.
            // After a fresh install it is empty.
            PreviousKnownVersion = lastOpenedVersion;
            PlayerPrefs.SetString(PlayerPrefsPreviousVersionKey, lastOpenedVersion);
        }
        else
        {
            PreviousKnownVersion = PlayerPrefs.GetString(PlayerPrefsPreviousVersionKey, string.Empty);
        }

        PlayerPrefs.Save();

        StartCoroutine(UpdateLastInitializationVersion(actualVersion));
    }

    IEnumerator UpdateLastInitializationVersion(string version)
    {
        // If the app closes before initialization finishes, this version is not saved, so the next
        // launch again reports a first initialization.
        while(GameManager.Instance == null || !GameManager.Instance.IsInitialized)
        {
            yield return new WaitForEndOfFrame();
        }

        PlayerPrefs.SetString(PlayerPrefsLastGameStartVersionKey, version);
        PlayerPrefs.Save();
    }
}
