/*
 * Loads game content from asset bundles on a server, caches them through Unity's Caching and WWW,
 * and serves later loads from them with Resources as the fallback. Initialize is a coroutine that
 * runs in order: it waits for the cache, loads the root manifest to get the bundle names, and gets
 * one version per bundle. Then it downloads every bundle not yet cached, records each downloaded
 * version in PlayerPrefs, and finally reopens every bundle from cache to index the assets of
 * "ab_dynamic" bundles by short lowercase path. The Load methods look a path up in that index and
 * use Resources when it is not found. Progress and errors are reported through the base class's
 * Initializing properties.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Provider, loading content via asset bundles 
/// </summary>
public class AssetBundlesContentProvider : DynamicContentProvider
{
    /// <summary>
    /// Platform segment of every bundle URL built by GetAssetBundlePathById.
    /// </summary>
    public const string PLATFORM_SUBFOLDER = "android";

    /// <summary>
    /// First segment of every PlayerPrefs key holding a last downloaded bundle version.
    /// </summary>
    private const string m_PlayerPrefsPrefix = "ab_content_provider";
    
    /// <summary>
    /// Set by LoadRootAssetBundle from the manifest; set to null on any failure, which Initialize
    /// checks after both loading steps.
    /// </summary>
    private string[] m_AssetBundlesNames;
    /// <summary>
    /// After a successful LoadVersions it holds a version for every bundle name, which the two
    /// loops in Initialize look up by key.
    /// </summary>
    private Dictionary<string, int> m_AssetBundlesVersions;

    //path-to-asset mapping, loaded from asset bundles. Stores short paths
    //i.e. "assets/content/dynamic/downloadable/resourcesforassetbundles/icons/bauxite_1.png" -> path = "icons/bauxite_1"
    private Dictionary<string, AssetBundleAssetData> m_AssetsPathsDictionary = new Dictionary<string, AssetBundleAssetData>();

    /// <summary>
    /// Records where an indexed asset lives: the bundle that stays loaded after Initialize and the
    /// full asset name inside it.
    /// </summary>
    private class AssetBundleAssetData
    {
        public AssetBundle AssetBundle { get; set; }
        public string AssetPath { get; set; }        
    }

    /// <summary>
    /// Turns the client version into a number by keeping only its digits, e.g. "1.2.3" becomes 123;
    /// a version with no digits makes int.Parse throw.
    /// </summary>
    public static int GetVersionSubfolder()
    {
        string unityVersion = ClientBundle.GetVersion();

        //cut all non-digit chars
        int versionInt = int.Parse(new string(unityVersion.Where(char.IsDigit).ToArray()));	
		
		return versionInt;
    }
    
    public override IEnumerator Initialize()
    {
        InitializingPercentage = 0.0f;
        InitializingDescription = "preparing cache...";

        while(!Caching.ready)
        {
            //wait until cache engine is finished
            yield return null;
        }

        // The numeric version selects the server folder, the cache version of the root bundle and
        // the PlayerPrefs keys, so all three change together.
        int gameVersionAsInt = GetVersionSubfolder();

        InitializingDescription = "loading content list...";

        //call StartCoroutine to chain routines, you cannot just call them, because some routines actually are finished only after Start() in MonoBehaviour is called
        yield return StartCoroutine(LoadRootAssetBundle(gameVersionAsInt));

        // The root step reports failure by leaving the names null, or empty when the manifest
        // lists no bundles.
        if (m_AssetBundlesNames == null || m_AssetBundlesNames.Length == 0)
        {
            InitializingError = "couldn't get list of asset bundles";
            yield break;
        }

        // The versions step reports failure by setting the names to null rather than by a return
        // value.
        yield return StartCoroutine(LoadVersions(gameVersionAsInt));

        if (m_AssetBundlesNames == null)
        {
            InitializingError = "couldn't get versions of asset bundles";
            yield break;
        }
        
        // The first loop fills progress from 0 to 0.5 and the second from 0.5 to 1, e.g. with 4
        // bundles each step adds 0.125, so bundle 2 shows 0.25 and then 0.75.
        float progressPerBundle = 0.5f / m_AssetBundlesNames.Length;

        for (int i = 0; i < m_AssetBundlesNames.Length; i++)
        {
            string assetBundleName = m_AssetBundlesNames[i];
            
            string assetBundlePath = GetAssetBundlePathById(assetBundleName, gameVersionAsInt);
		
            Debug.Log("Downloading " + assetBundlePath);

            InitializingPercentage = i * progressPerBundle;
            InitializingDescription = string.Format("validating: {0}/{1}...", i + 1, m_AssetBundlesNames.Length);

            // Yields one frame so the new description is shown before the cache check.
            yield return null;
          
            int assetBundleVersion = m_AssetBundlesVersions[assetBundleName];

            // Only bundles missing from the cache at this exact version are downloaded; a new
            // server version makes the cached copy count as missing.
            if (!Caching.IsVersionCached(assetBundlePath, assetBundleVersion))
            {
                InitializingDescription = string.Format("downloading and unpacking: {0}/{1}...", i + 1, m_AssetBundlesNames.Length);

                yield return null;

                using (WWW www = WWW.LoadFromCacheOrDownload(assetBundlePath, assetBundleVersion))
                {
                    while (!www.isDone)
                    {
                        yield return null;
                    }

                    //to catch download errors loadFromCacheOrDownload may return, but where assetbundle is null
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogError("Couldn't load asset bundle at path: " + assetBundlePath + ", error: " + www.error);
                        InitializingError = www.error;
                        yield break;
                    }
					
                    // The bundle must be opened before Unload can release it; the cached download
                    // is kept for the second pass.
                    AssetBundle assetBundle = www.assetBundle;
                    
                    // Saved only after a successful download, so the offline fallback in
                    // LoadVersions can reuse versions that are known to be cached.
                    SaveLastSuccessfullyLoadedAssetBundleVersion(assetBundleName, assetBundleVersion, gameVersionAsInt);
                    
                    //unload it completely, it's only needed in cache for now
                    assetBundle.Unload(true);
                }                
            }
        }        
        
        // Written to disk once after all downloads rather than once per bundle.
        PlayerPrefs.Save();
        
        // Length of the common folder prefix that is cut from every dynamic asset name to form its
        // short path.
        int pathSubstringIndex = "assets/content/dynamic/downloadable/resourcesforassetbundles/".Length;

        for (int i = 0; i < m_AssetBundlesNames.Length; i++)
        {
            string assetBundleName = m_AssetBundlesNames[i];

            string assetBundlePath = GetAssetBundlePathById(m_AssetBundlesNames[i], gameVersionAsInt);

            Debug.Log("Caching " + assetBundlePath);

            InitializingPercentage = 0.5f + i * progressPerBundle;
            InitializingDescription = string.Format("caching: {0}/{1}...", i + 1, m_AssetBundlesNames.Length);

            int assetBundleVersion = m_AssetBundlesVersions[assetBundleName];

            // Opens each bundle from cache; bundles opened here are not unloaded, and dynamic ones
            // stay referenced by the index.
            using (var www = WWW.LoadFromCacheOrDownload(assetBundlePath, assetBundleVersion))
            {
                yield return www;

                //to catch download errors loadFromCacheOrDownload may return, but where assetbundle is null
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("Couldn't load asset bundle at path: " + assetBundlePath + ", error: " + www.error);
                    InitializingError = www.error;
                    yield break;
                }

                AssetBundle assetBundle = www.assetBundle;

                //save only dynamic files
                if (m_AssetBundlesNames[i].Contains("ab_dynamic"))
                {
                    // Full lowercase asset names inside the bundle, each expected to start with
                    // the prefix measured above.
                    string[] assets = assetBundle.GetAllAssetNames();

                    foreach (string asset in assets)
                    {
                        // An asset name shorter than the prefix makes Substring throw.
                        string shortPath = asset.Substring(pathSubstringIndex);
                        // Removes the extension and lowercases the result, so lookups in the Load
                        // methods use lowercase paths without extensions.
                        string assetPathModified = Path.Combine(Path.GetDirectoryName(shortPath), Path.GetFileNameWithoutExtension(shortPath)).ToLower();

                        // For a duplicate short path the first bundle's asset is kept and later
                        // ones are only logged.
                        if (!m_AssetsPathsDictionary.ContainsKey(assetPathModified))
                        {
                            m_AssetsPathsDictionary.Add(assetPathModified, new AssetBundleAssetData { AssetBundle = assetBundle, AssetPath = asset });
                        }
                        else
                        {
                            Debug.LogError(string.Format("Asset with path \"{0}\" was loaded from asset bundle {1}, but the same path has already been used for bundle {2}. It's probably an error", assetPathModified, assetBundleName, m_AssetsPathsDictionary[assetPathModified].AssetBundle.name));
                        }
                    }
                }
            }
        }

        InitializingPercentage = 1.0f;
        InitializingDescription = "done";
        // Set only after both loops finish; every early exit leaves it false with
        // InitializingError set.
        Initialized = true;  
    }

    private IEnumerator LoadRootAssetBundle(int gameVersion)
    {
        // The root bundle shares the folder of the other bundles and is named "AssetBundles".
        string rootAssetBundlePath = GetAssetBundlePathById("AssetBundles", gameVersion);

        // Uses the game version as the cache version, so the manifest is downloaded again only
        // when that number changes.
        using (WWW www = WWW.LoadFromCacheOrDownload(rootAssetBundlePath, gameVersion))
        {
            while (!www.isDone)
            {
                //wait until download is finished
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Couldn't load asset bundle at path: " + rootAssetBundlePath + ", error: " + www.error);
                m_AssetBundlesNames = null;
                yield break;
            }

            AssetBundle assetBundle = www.assetBundle;            
            // The manifest inside the root bundle lists every bundle name that the later steps
            // iterate over.
            AssetBundleManifest manifest = assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
            m_AssetBundlesNames = manifest.GetAllAssetBundles();

            //unpload it, for it to be able to continue downloading the rest of asset bundles
            assetBundle.Unload(true);            
        }
    }

    /// <summary>
    /// Try to load versions from server, using .timestamp files, that are generated together with asset bundles by BundleCreator
    /// If load fails for some reason (i.e. because there is no internet connection), fallback to player prefs
    /// </summary>    
    private IEnumerator LoadVersions(int gameVersion)
    {
        // Versions are all or nothing: one failed, empty or non-numeric timestamp discards every
        // version already read from the server.
        bool fallbackToAlreadyLoadedVersions = false;

        Dictionary<string, int> loadedVersionsFromServer = new Dictionary<string, int>();

        for (int i = 0; i < m_AssetBundlesNames.Length; i++)
        {
            string assetBundlePath = GetAssetBundlePathById(m_AssetBundlesNames[i], gameVersion);

            // Each bundle has a sibling ".timestamp" file whose whole text must parse as an int.
            string assetBundleTimestampPath = assetBundlePath + ".timestamp";
            using (WWW www = new WWW(assetBundleTimestampPath))
            {
                yield return www;

                if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
                {
                    fallbackToAlreadyLoadedVersions = true;
                    break;
                }

                int version;
                if (int.TryParse(www.text, out version))
                {
                    loadedVersionsFromServer.Add(m_AssetBundlesNames[i], version);
                }
                else
                {
                    fallbackToAlreadyLoadedVersions = true;
                    break;
                }
            }
        }

        // Server versions are used only if every bundle got one; otherwise every bundle needs a
        // saved version from an earlier download.
        if (!fallbackToAlreadyLoadedVersions)
        {
            //use versions from server
            m_AssetBundlesVersions = loadedVersionsFromServer;
        }
        else
        {
            //fallback
            m_AssetBundlesVersions = new Dictionary<string, int>();
            
            for (int i = 0; i < m_AssetBundlesNames.Length; i++)
            {
                string assetBundleName = m_AssetBundlesNames[i];
                int lastUsedVersion;
                if (GetLastSuccessfullyLoadedAssetBundleVersion(assetBundleName, gameVersion, out lastUsedVersion))
                {
                    m_AssetBundlesVersions.Add(assetBundleName, lastUsedVersion);
                }
                else
                {
                    //error
                    m_AssetBundlesNames = null;
                    // A bundle never downloaded for this game version cannot be used offline, so
                    // the whole version step fails.
                    yield break;
                }
            }
        }

        yield break;
    }

    private void SaveLastSuccessfullyLoadedAssetBundleVersion(string assetBundleName, int assetBundleVersion, int gameVersion)
    {
        string playerPrefsKey = GetPlayerPrefsKeyForAssetBundleVersion(assetBundleName, gameVersion);
        PlayerPrefs.SetInt(playerPrefsKey, assetBundleVersion);
    }

    private bool GetLastSuccessfullyLoadedAssetBundleVersion(string assetBundleName, int gameVersion, out int assetBundleVersion)
    {
        string playerPrefsKey = GetPlayerPrefsKeyForAssetBundleVersion(assetBundleName, gameVersion);
        // Uses -1 as the missing marker, so a stored -1 reads as not found.
        assetBundleVersion = PlayerPrefs.GetInt(playerPrefsKey, -1);
        return assetBundleVersion != -1;
    }

    /// <summary>
    /// Key format is prefix/gameVersion/bundleName, e.g. "ab_content_provider/123/ab_dynamic_icons"
    /// for version 123.
    /// </summary>
    private string GetPlayerPrefsKeyForAssetBundleVersion(string assetBundleName, int gameVersion)
    {
        return string.Format("{0}/{1}/{2}", m_PlayerPrefsPrefix, gameVersion, assetBundleName);
    }

    /// <summary>
    /// Looks up the lowercase path in the index but passes the original path to Resources when it
    /// is not found.
    /// </summary>
    protected override UnityEngine.Object LoadInternal(string path)
    {
        string pathToLower = path.ToLower();

        UnityEngine.Object result = null;

        if (m_AssetsPathsDictionary.ContainsKey(pathToLower))
        {
            AssetBundleAssetData assetData = m_AssetsPathsDictionary[pathToLower];
            result = assetData.AssetBundle.LoadAsset(assetData.AssetPath);
        }
        else
        {
            //fallback            
            result = Resources.Load(path);
        }        

        return result;
    }

    /// <summary>
    /// Same lookup as the untyped overload, passing the requested type to whichever source is used.
    /// </summary>
    protected override UnityEngine.Object LoadInternal(string path, Type type)
    {
		string pathToLower = path.ToLower();

        UnityEngine.Object result = null;

        if (m_AssetsPathsDictionary.ContainsKey(pathToLower))
        {
            AssetBundleAssetData assetData = m_AssetsPathsDictionary[pathToLower];
            result = assetData.AssetBundle.LoadAsset(assetData.AssetPath, type);
        }
        else
        {
            //fallback
            result = Resources.Load(path, type);
        }        

        return result;
    }

    /// <summary>
    /// Returns an AssetBundleRequest for indexed paths and a ResourceRequest otherwise;
    /// GetAssetFromAsyncRequest tells the two apart.
    /// </summary>
    protected override AsyncOperation LoadAsyncInternal(string path)
    {
		string pathToLower = path.ToLower();

        AsyncOperation result = null;

        if (m_AssetsPathsDictionary.ContainsKey(pathToLower))
        {
            AssetBundleAssetData assetData = m_AssetsPathsDictionary[pathToLower];
            result = assetData.AssetBundle.LoadAssetAsync(assetData.AssetPath);
        }
        else
        {
            //fallback
            result = Resources.LoadAsync(path);
        }       

        return result;
    }

    protected override UnityEngine.Object GetAssetFromAsyncRequest(AsyncOperation op)
    {
        // A missing or unfinished operation yields null rather than a partial asset.
        if (op != null && op.isDone)
        {
            if (op is AssetBundleRequest)
            {
                return (op as AssetBundleRequest).asset;
            }

            //if this line throws an error, it's probably because of adding to DynamicContentProvider.Load/LoadAsync new signatures with type argument. Please, add handling them here as well
            return (op as ResourceRequest).asset;
        }

        return null;
    }

    /// <summary>
    /// Builds ServerPath/unity/android/{gameVersion}/{fileName}, e.g. a bundle named
    /// "ab_dynamic_icons" at version 123 ends in "unity/android/123/ab_dynamic_icons".
    /// </summary>
    private static string GetAssetBundlePathById(string fileName, int gameVersion)
    {
        return string.Format("{0}/unity/{1}/{2}/{3}", GameConfig.GetActiveConfig().ServerPath, PLATFORM_SUBFOLDER, gameVersion, fileName);
    }
}
