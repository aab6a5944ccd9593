/*
 * Loads game content from asset bundles and serves it by resource-style path, falling back to
 * Resources for anything no bundle provides. Initialize steps an AssetBundlesLoader enumerator by
 * hand until the required bundles arrive or an error is reported. It then indexes each required
 * bundle's assets into m_AssetsPathsDictionary, one bundle per frame. The same enumerator is then
 * given to a separate coroutine so optional bundles keep loading, and their callback adds them to
 * the same dictionary later. The LoadInternal and LoadAsyncInternal overrides read that
 * dictionary, so lookups see only the bundle assets cached so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

namespace TransportEmpire.AssetBundlesContentProvider
{
	public struct CachingDynamicAssetsProgress : IProgressReport
	{
		public int CurrentBundleIndex { get; set; }
		public int TotalBundlesAmount { get; set; }
	}

	public class AssetBundlesContentProvider : DynamicContentProvider
	{
		private class AssetBundleAssetData
		{
			public AssetBundle AssetBundle { get; set; }
			public string AssetPath { get; set; }
		}

		/// <summary>
		/// Maps lowercased paths to the bundle holding the asset and the asset's full in-bundle
		/// name. Each path is relative to the bundle prefix and has no extension. Written by
		/// CacheAssetBundleResources and read by the load overrides.
		/// </summary>
		private Dictionary<string, AssetBundleAssetData> m_AssetsPathsDictionary = new Dictionary<string, AssetBundleAssetData>();

		public Action<IProgressReport> IntitializationProgressReporter { get; set; }
		public Action<IErrorReport> InitializationErrorReporter { get; set; }
		public bool DidRunDownloadingSuccessfully { get; private set; }

		public override IEnumerator Initialize()
		{
			DynamicContentProvider.Initialized = false;
			DidRunDownloadingSuccessfully = false;

			// Keeps the screen awake while bundles download; it goes back to the system setting
			// only after the required bundles are cached.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			AssetBundlesLoader loader = new AssetBundlesLoader();

			// Set by either the error callback or the required-result callback, and ends the
			// manual stepping loop below.
			bool requiredBundlesLoadingEnded = false;
			Dictionary<string, AssetBundle> assetBundles = null;
			bool atLeastOneRequiredBundleDownloaded = false;
			IEnumerator loadingAssetBundlesCoroutine = loader.LoadAllAssetBundles(
				this,
				(progress) =>
				{
					if (IntitializationProgressReporter != null)
						IntitializationProgressReporter(progress);
				},
				(error) =>
				{
					requiredBundlesLoadingEnded = true;

					if (InitializationErrorReporter != null)
						InitializationErrorReporter(error);
				},
				(requiredBundles, didDownload) =>
				{
					requiredBundlesLoadingEnded = true;

					assetBundles = requiredBundles;
					atLeastOneRequiredBundleDownloaded = didDownload;
				},
				(optionalBundles) =>
				{
					// A null dictionary means the loader stopped the optional phase, either for
					// lack of space or after a bundle failed.
					if (optionalBundles == null)
					{
						Debug.LogError("Can't cache optional bundles since error happened during loading");
						return;
					}

					for (int i = 0; i < optionalBundles.Count; ++i)
					{
						KeyValuePair<string, AssetBundle> kvp = optionalBundles.ElementAt(i);
						CacheAssetBundleResources(kvp.Key, kvp.Value);
					}
				});

			// The enumerator is stepped here instead of being started as a coroutine, so control
			// returns as soon as the required result is in while the loader still has optional
			// work left. If the enumerator ends first, the loop stops too.
			while (!requiredBundlesLoadingEnded)
			{
				if (!loadingAssetBundlesCoroutine.MoveNext())
					break;

				yield return null;
			}

			// Null after an error, or if the enumerator ended without a result; Initialized then
			// stays false.
			if (assetBundles == null)
				yield break;

			// Resumes the same enumerator from where the loop left it, so optional bundles load in
			// the background while the required ones are cached.
			StartCoroutine(ContinueLoadingOptionalAssetBundles(loadingAssetBundlesCoroutine));

			for (int i = 0; i < assetBundles.Count; ++i)
			{
				var kvp = assetBundles.ElementAt(i);

				if (IntitializationProgressReporter != null)
				{
					IntitializationProgressReporter(
						new CachingDynamicAssetsProgress() { CurrentBundleIndex = i, TotalBundlesAmount = assetBundles.Count });
				}

				// Yielding before each cache step spreads the work over frames; with 3 bundles,
				// indexes 0, 1 and 2 are reported against a total of 3, one per frame.
				yield return null;

				CacheAssetBundleResources(kvp.Key, kvp.Value);
			}

			Screen.sleepTimeout = SleepTimeout.SystemSetting;

			// True only if at least one required bundle came from remote storage during this run.
			DidRunDownloadingSuccessfully = atLeastOneRequiredBundleDownloaded;
			DynamicContentProvider.Initialized = true;
		}

		public override void Reinitialize()
		{
			base.Reinitialize();

			DidRunDownloadingSuccessfully = false;
		}

		protected override UnityEngine.Object LoadInternal(string path)
		{
			// Keys are stored lowercased, which makes lookups case-insensitive, while the
			// Resources fallback receives the path as given.
			string lowerPath = path.ToLower();

			UnityEngine.Object content = null;
			if (m_AssetsPathsDictionary.ContainsKey(lowerPath))
			{
				AssetBundleAssetData data = m_AssetsPathsDictionary[lowerPath];
				content = data.AssetBundle.LoadAsset(data.AssetPath);
			}
			else
				content = Resources.Load(path);

			return content;
		}

		protected override UnityEngine.Object LoadInternal(string path, Type type)
		{
			string lowerPath = path.ToLower();

			UnityEngine.Object content = null;
			if (m_AssetsPathsDictionary.ContainsKey(lowerPath))
			{
				AssetBundleAssetData data = m_AssetsPathsDictionary[lowerPath];
				content = data.AssetBundle.LoadAsset(data.AssetPath, type);
			}
			else
				content = Resources.Load(path, type);

			return content;
		}

		protected override UnityEngine.AsyncOperation LoadAsyncInternal(string path)
		{
			string lowerPath = path.ToLower();

			UnityEngine.AsyncOperation op = null;
			if (m_AssetsPathsDictionary.ContainsKey(lowerPath))
			{
				AssetBundleAssetData data = m_AssetsPathsDictionary[lowerPath];
				op = data.AssetBundle.LoadAssetAsync(data.AssetPath);
			}
			else
				op = Resources.LoadAsync(path);

			return op;
		}

		protected override UnityEngine.Object GetAssetFromAsyncRequest(UnityEngine.AsyncOperation op)
		{
			// Returns null until the operation finishes, so callers can poll.
			if ((op == null) || !op.isDone)
				return null;

			// LoadAsyncInternal produces only two kinds of operation: bundle requests and
			// Resources requests.
			if (op is AssetBundleRequest)
				return (op as AssetBundleRequest).asset;
			else
				return (op as ResourceRequest).asset;
		}

		private void CacheAssetBundleResources(string name, AssetBundle assetBundle)
		{
			string prefix = "assets/content/dynamic/downloadable/resourcesforassetbundles/";
			int prefixLength = prefix.Length;
			// Bundles whose name lacks ab_dynamic add nothing to the index.
			if (name.Contains("ab_dynamic"))
			{
				string[] assets = assetBundle.GetAllAssetNames();
				foreach (var path in assets)
				{
					// Each asset name is taken to start with the prefix. For example,
					// assets/content/dynamic/downloadable/resourcesforassetbundles/ui/icon.png is
					// cut to ui/icon.png and then loses its extension, giving ui/icon joined with
					// the platform's directory separator.
					string resourcesPath = path.Substring(prefixLength);
					resourcesPath = Path.Combine(Path.GetDirectoryName(resourcesPath), Path.GetFileNameWithoutExtension(resourcesPath));

					resourcesPath = resourcesPath.ToLower();

					// The first bundle to claim a path keeps it; later duplicates are logged and
					// skipped.
					if (!m_AssetsPathsDictionary.ContainsKey(resourcesPath))
					{
						m_AssetsPathsDictionary.Add(resourcesPath, new AssetBundleAssetData { AssetBundle = assetBundle, AssetPath = path });
					}
					else
					{
						NativeLogger.Log(string.Format(
							"Asset with path \"{0}\" was loaded from asset bundle {1}, but the same path has already been used for bundle {2}. It's probably an error",
							resourcesPath, name, m_AssetsPathsDictionary[resourcesPath].AssetBundle.name));

						continue;
					}
				}
			}
		}

		/// <summary>
		/// Advances the loader's remaining steps one per frame until the optional phase ends.
		/// </summary>
		private IEnumerator ContinueLoadingOptionalAssetBundles(IEnumerator coroutineEnumerator)
		{
			while (coroutineEnumerator.MoveNext())
				yield return null;
		}
	}
}
