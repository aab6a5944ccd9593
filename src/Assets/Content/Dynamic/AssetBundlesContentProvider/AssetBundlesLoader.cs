/*
 * Loads every asset bundle listed in the storage's meta information, in two phases whose results
 * are reported through callbacks. LoadAllAssetBundles initializes MergedAssetBundlesStorage and
 * fetches the metas. It keeps the bundles that match the device quality and splits them into
 * required and optional, and into local and remote by the storage's IsBundleRemote. Required
 * bundles load first, local before remote, after a free-space check. The required-result callback
 * fires before the optional phase starts, so a caller can stop stepping after it and resume later.
 * An error while loading a bundle unloads that phase's bundles loaded so far and gives a null
 * result for the phase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using MiniJSON;

namespace TransportEmpire.AssetBundlesContentProvider
{
	/// <summary>
	/// Progress of storage setup and meta fetching, placed on a single 0 to 1 scale shared by both
	/// steps.
	/// </summary>
	public struct ContentListAndMetaLoadingProgress : IProgressReport
	{
		public float Progress { get; set; }
	}

	public struct LocalAssetBundleLoadingProgress : IProgressReport
	{
		public int BundleIndex { get; set; }
		public int TotalBundlesNumber { get; set; }
	}

	/// <summary>
	/// CurrentProgressInMbs and TotalMbsToDownload describe the bundle in flight;
	/// OverallRemoteBundlesProgress is the fraction of all required remote megabytes done so far.
	/// </summary>
	public struct RemoteAssetBundleLoadingProgress : IProgressReport
	{
		public int BundleIndex { get; set; }
		public int TotalBundlesNumber { get; set; }
		public float CurrentProgressInMbs { get; set; }
		public float TotalMbsToDownload { get; set; }
		public float OverallRemoteBundlesProgress { get; set; }
	}

	public class AssetBundlesLoader
	{
		private AssetBundlesStorageBase m_Storage;

		public AssetBundlesLoader()
		{
			m_Storage = new MergedAssetBundlesStorage();
		}

		/// <summary>
		/// The required-result callback gets exactly one call on every path. The optional callback
		/// gets one only if the required phase succeeded. Failures in the required phase reach
		/// errorSetter before the null result is sent.
		/// </summary>
		public IEnumerator LoadAllAssetBundles(
			MonoBehaviour coroutineHost,
			Action<IProgressReport> progressSetter,
			Action<IErrorReport> errorSetter,
			Action<Dictionary<string, AssetBundle>, bool> requiredBundlesResultSetter,
			Action<Dictionary<string, AssetBundle>> optionalBundlesResultSetter)
		{
			NativeLogger.Log("Starting loading asset bundles");

			// Cleared by any error callback. It is set back to true before each bundle, so a
			// single failure stops its phase.
			bool noErrors = true;

			// Makes sure a per-install id exists for the download-time reports.
			GenerateUserSpecificIdIfRequired();

			NativeLogger.Log("Initializing asset bundles storage");
			IEnumerator initializingCoroutine = m_Storage.Initialize(
				(progress) =>
				{
					// Storage setup progress is mapped onto 0 to 0.33, and meta loading below onto
					// 0.66 to 1.
					progressSetter(new ContentListAndMetaLoadingProgress() { Progress = Drameren.Tools.MapFloatToIntervalLinear(progress.Progress, 0.0f, 0.33f) });
				},
				(error) =>
				{
					noErrors = false;

					errorSetter(error);
				});
			while (initializingCoroutine.MoveNext()) yield return null;

			if (!noErrors)
			{
				requiredBundlesResultSetter(null, false);
				yield break;
			}

			NativeLogger.Log("Loading asset bundles meta");
			Dictionary<string, AssetBundleMeta> metas = null;
			IEnumerator loadingMetaCoroutine = m_Storage.GetAssetBundlesMetas(
				(progress) =>
				{
					progressSetter(new ContentListAndMetaLoadingProgress() { Progress = Drameren.Tools.MapFloatToIntervalLinear(progress.Progress, 0.66f, 1.0f) });
				},
				(error) =>
				{
					noErrors = false;

					errorSetter(error);
				},
				(result) =>
				{
					metas = result;
				});
			while (loadingMetaCoroutine.MoveNext()) yield return null;

			if (!noErrors)
			{
				requiredBundlesResultSetter(null, false);
				yield break;
			}

			// A fetch that reported no error but produced no metas still counts as a failure.
			if (metas == null)
			{
				errorSetter(new NotEnoughMetaInformation());

				requiredBundlesResultSetter(null, false);
				yield break;
			}

			string[] allBundlesNames = metas
										.Select(kvp => kvp.Key)
										.ToArray();

			Func<string, bool> bundleQualityFilter = (name) =>
			{
				AssetBundleMeta meta = metas[name];

				AssetBundleMeta.QualityType bundleQuality = meta.Quality;
				Quality.QualityType currentQuality = Quality.Current;

				// A bundle tagged All loads on any device. SD and HD bundles load only when
				// Quality.Current is the same tier, so with Current set to SD an HD bundle is
				// dropped.
				bool bundleMatchesDeviceQuality = 
					(bundleQuality == AssetBundleMeta.QualityType.All) ||
					((currentQuality == Quality.QualityType.SD) && (bundleQuality == AssetBundleMeta.QualityType.SD)) ||
					((currentQuality == Quality.QualityType.HD) && (bundleQuality == AssetBundleMeta.QualityType.HD));

				if (!bundleMatchesDeviceQuality)
					NativeLogger.Log(string.Format("Dropping bundle {0} as it's quality doesn't match this device", name));

				return bundleMatchesDeviceQuality;
			};

			string[] allBundlesOfThisQuality = allBundlesNames.Where(bundleQualityFilter).ToArray();

			string[] requiredLocalBundles = allBundlesOfThisQuality.Where(
				(name) =>
				{
					// Whether a bundle is remote depends on the version in its meta, so the
					// storage decides this per name and version.
					return !metas[name].Optional && !m_Storage.IsBundleRemote(name, metas[name].Version);
				})
				.ToArray();

			string[] requiredRemoteBundles = allBundlesOfThisQuality.Where(
				(name) =>
				{
					return !metas[name].Optional && m_Storage.IsBundleRemote(name, metas[name].Version);
				})
				.ToArray();

			NativeLogger.LogFormat("{0} bundles are required local, {1} are required remote", requiredLocalBundles.Length, requiredRemoteBundles.Length);

			long totalRemoteBundlesDownloadSize = GetDownloadSize(requiredRemoteBundles, metas);

			// Converts bytes to megabytes; for example, 52428800 bytes gives 50.
			float totalMbsToDownload = totalRemoteBundlesDownloadSize / 1024.0f / 1024.0f;

			NativeLogger.LogFormat("{0} mbs of required bundles to download", totalMbsToDownload);

			long spaceRequired;
			long spaceAvailable;
			// Checked before any bundle loads, so a shortage fails the required phase without
			// downloading anything.
			if (!RemoteBundlesWillFitIntoStorage(totalRemoteBundlesDownloadSize, out spaceRequired, out spaceAvailable))
			{
				errorSetter(
					new NotEnoughSpaceError()
					{
						StorageSpaceRequired = spaceRequired,
						StorageSpaceAvailable = spaceAvailable
					});

				requiredBundlesResultSetter(null, false);
				yield break;
			}

			Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

			NativeLogger.Log("Loading required local bundles");

			for (int i = 0; i < requiredLocalBundles.Length; ++i)
			{
				string bundleName = requiredLocalBundles[i];

				AssetBundleMeta bundleMeta = metas[bundleName];
				noErrors = true;

				IEnumerator loadingBundleCoroutine = LoadAssetBundle(bundleName, bundleMeta.Version, loadedBundles, (error) =>
				{
					errorSetter(error);
					noErrors = false;
				},
				(progress) =>
				{
					LocalAssetBundleLoadingProgress localProgress = new LocalAssetBundleLoadingProgress();

					// Reported one-based, so the first bundle shows as 1 of N.
					localProgress.BundleIndex = i + 1;
					localProgress.TotalBundlesNumber = requiredLocalBundles.Length;

					progressSetter(localProgress);
				});

				while (loadingBundleCoroutine.MoveNext()) yield return null;

				if (!noErrors)
				{
					requiredBundlesResultSetter(null, false);
					yield break;
				}
			}

			bool atLeastOneRemoteBundleLoaded = false;

			NativeLogger.Log("Loading remote bundles");

			float progressInMbs = 0;
			for (int i = 0; i < requiredRemoteBundles.Length; ++i)
			{
				string bundleName = requiredRemoteBundles[i];

				AssetBundleMeta bundleMeta = metas[bundleName];
				long bundleSize = metas[bundleName].Size;

				float currentBundleSizeInMbs = bundleSize / 1024.0f / 1024.0f;
				noErrors = true;
				// Remote loads also report how long they took, through a coroutine on
				// coroutineHost. Each report is tagged with the bundle's position among all meta
				// names.
				IEnumerator loadingBundleCoroutine = LoadAssetBundle(bundleName, bundleMeta.Version, loadedBundles, (error) =>
				{
					errorSetter(error);
					noErrors = false;
				},
				(progress) =>
				{
					RemoteAssetBundleLoadingProgress remoteProgress = new RemoteAssetBundleLoadingProgress();

					remoteProgress.BundleIndex = i + 1;
					remoteProgress.TotalBundlesNumber = requiredRemoteBundles.Length;
					remoteProgress.CurrentProgressInMbs = progress * currentBundleSizeInMbs;
					remoteProgress.TotalMbsToDownload = currentBundleSizeInMbs;
					// With remote bundles of 10 and 30 MB, being halfway through the second gives
					// (10 + 15) / 40 = 0.625.
					remoteProgress.OverallRemoteBundlesProgress = (progressInMbs + remoteProgress.CurrentProgressInMbs) / totalMbsToDownload;

					progressSetter(remoteProgress);
				}, 
				true, Array.IndexOf(allBundlesNames, bundleName), coroutineHost);

				while (loadingBundleCoroutine.MoveNext()) yield return null;

				if (!noErrors)
				{
					// Tells the caller whether any remote bundle finished before the failure, even
					// though the result itself is null.
					requiredBundlesResultSetter(null, atLeastOneRemoteBundleLoaded);
					yield break;
				}

				// Advanced only after a bundle succeeds, so finished bundles count in full toward
				// the overall fraction.
				atLeastOneRemoteBundleLoaded = true;
				progressInMbs += currentBundleSizeInMbs;
			}

			// The storage is given the full meta set once every required bundle is in.
			m_Storage.OnRequiredBundlesLoaded(metas);
			// The caller may stop stepping the enumerator here; everything after this point is the
			// optional phase.
			requiredBundlesResultSetter(loadedBundles, atLeastOneRemoteBundleLoaded);

			NativeLogger.Log("Finished loading required asset bundles");

			// Optional bundles are split the same way and loaded local first, then remote.
			string[] requiredOptionalLocalBundles = allBundlesOfThisQuality.Where(
				(name) =>
				{
					return metas[name].Optional && !m_Storage.IsBundleRemote(name, metas[name].Version);
				})
				.ToArray();

			string[] requiredOptionalRemoteBundles = allBundlesOfThisQuality.Where(
				(name) =>
				{
					return metas[name].Optional && m_Storage.IsBundleRemote(name, metas[name].Version);
				})
				.ToArray();

			Dictionary<string, AssetBundle> optionalLoadedBundles = new Dictionary<string, AssetBundle>();

			NativeLogger.Log("Starting loading optional asset bundles");

			totalRemoteBundlesDownloadSize = GetDownloadSize(requiredOptionalRemoteBundles, metas);

			// A shortage here only logs and skips the optional phase; no error report is sent.
			if (!RemoteBundlesWillFitIntoStorage(totalRemoteBundlesDownloadSize, out spaceRequired, out spaceAvailable))
			{
				NativeLogger.Log(string.Format("There is not enough space to download optional bundles. Required: {0}, available: {1}", spaceRequired, spaceAvailable));

				optionalBundlesResultSetter(null);
				yield break;
			}

			for (int i = 0; i < requiredOptionalLocalBundles.Length; ++i)
			{
				string bundleName = requiredOptionalLocalBundles[i];

				AssetBundleMeta bundleMeta = metas[bundleName];
				noErrors = true;
				IEnumerator loadingBundleCoroutine = LoadAssetBundle(bundleName, bundleMeta.Version, optionalLoadedBundles, (error) =>
				{
					errorSetter(error);
					noErrors = false;
				},
				(progress) =>
				{

				});

				while (loadingBundleCoroutine.MoveNext()) yield return null;

				if (!noErrors)
				{
					optionalBundlesResultSetter(null);
					yield break;
				}
			}

			for (int i = 0; i < requiredOptionalRemoteBundles.Length; ++i)
			{
				string bundleName = requiredOptionalRemoteBundles[i];

				AssetBundleMeta bundleMeta = metas[bundleName];
				noErrors = true;
				IEnumerator loadingBundleCoroutine = LoadAssetBundle(bundleName, bundleMeta.Version, optionalLoadedBundles, (error) =>
				{
					noErrors = false;
				},
				(progress) =>
				{

				});

				while (loadingBundleCoroutine.MoveNext()) yield return null;

				if (!noErrors)
				{
					optionalBundlesResultSetter(null);
					yield break;
				}
			}

			optionalBundlesResultSetter(optionalLoadedBundles);
		}

		/// <summary>
		/// Sums the meta sizes in bytes; an empty list gives 0.
		/// </summary>
		private long GetDownloadSize(string[] assetBundlesNames, Dictionary<string, AssetBundleMeta> metas)
		{
			long totalDownloadSize = 0;

			for (int i = 0; i < assetBundlesNames.Length; ++i)
			{
				string name = assetBundlesNames[i];
				AssetBundleMeta meta = metas[name];

				totalDownloadSize += meta.Size;
			}

			return totalDownloadSize;
		}

		private bool RemoteBundlesWillFitIntoStorage(long totalDownloadSizeInBytes, out long spaceRequired, out long spaceAvailable)
		{
			// With caching compression enabled, twice the download size is required: 100 MB to
			// download needs more than 200 MB free. A zero-byte download always passes.
			spaceRequired = Caching.compressionEnabled ? totalDownloadSizeInBytes * 2 : totalDownloadSizeInBytes;
			spaceAvailable = IOUtils.GetFreeDiskSpace();

			return (totalDownloadSizeInBytes > 0) ? (spaceAvailable > spaceRequired) : true;
		}

		/// <summary>
		/// Unload(true) also destroys objects already loaded from these bundles; it drops a phase's
		/// partial results after a failure.
		/// </summary>
		private void UnloadAllBundles(Dictionary<string, AssetBundle> bundles)
		{
			foreach (var bundle in bundles.Values)
			{
				bundle.Unload(true);
			}
		}

		/// <summary>
		/// Creates a GUID once per install and stores it in PlayerPrefs, so later runs keep the
		/// same value.
		/// </summary>
		private void GenerateUserSpecificIdIfRequired()
		{
			string prefKey = "ab_content_provider/id";
			if (PlayerPrefs.GetString(prefKey, string.Empty) == string.Empty)
			{
				string id = System.Guid.NewGuid().ToString();
				NativeLogger.Log("AssetBundlesLoader user specific id: " + id);

				PlayerPrefs.SetString(prefKey, id);
				PlayerPrefs.Save();
			}
		}

		private string GetUserId()
		{
			string prefKey = "ab_content_provider/id";
			return PlayerPrefs.GetString(prefKey, string.Empty);
		}

		/// <summary>
		/// Sends a JSON POST with the app version, bundle index, elapsed milliseconds and the
		/// stored id; the outcome is only logged.
		/// </summary>
		private IEnumerator ReportDownloadTimeForBundle(string bundleName, int bundleIndex, int ms)
		{
			string url = string.Format("{0}/partner/metric/bundle.php", GameConfig.GetActiveConfig().ServerPath);

			Dictionary<string, object> postDataDict = new Dictionary<string, object>();

			postDataDict.Add("app_version", ClientBundle.GetVersion());
			postDataDict.Add("bundle_id", bundleIndex);
			postDataDict.Add("ms", ms);
			postDataDict.Add("hash", GetUserId());

			string postDataJson = Json.Serialize(postDataDict);
			byte[] postData = System.Text.Encoding.UTF8.GetBytes(postDataJson);

			NativeLogger.Log(string.Format("Reporting download time for bundle {0} (index = {1}): took {2} ms", bundleName, bundleIndex, ms));
			using (var www = new WWW(url, postData))
			{
				Timeout timeout = Timeout.GetDefaultNetworkTimeout();
				// The timeout advances by frame time and is checked after each frame, so it counts
				// only time while the game is running.
				while (!www.isDone)
				{
					yield return null;

					timeout.Tick(Time.deltaTime);
					if (timeout.TimedOut)
						break;
				}

				if (timeout.TimedOut)
					NativeLogger.Log("Error during reporting bundle download time: request timed out");
				else
				{
					if (!string.IsNullOrEmpty(www.error))
						NativeLogger.LogFormat("Error during reporting bundle download time: {0}", www.error);
				}
			}
		}

		/// <summary>
		/// Loads one bundle through the storage's loader and adds it under its name to
		/// loadedBundlesAccumulator on success. On failure it reports a FileLoadingError and
		/// unloads everything already in the accumulator.
		/// </summary>
		private IEnumerator LoadAssetBundle(
			string name, 
			int version, 
			Dictionary<string, AssetBundle> loadedBundlesAccumulator, 
			Action<IErrorReport> errorSetter, 
			Action<float> progressSetter, 
			bool reportDownloadTime = false,
			int reportIndex = -1,
			MonoBehaviour coroutineHostForTimeReporting = null)
		{
			NativeLogger.LogFormat("Loading bundle {0}, version is {1}", name, version);

			DateTime startTs = DateTime.UtcNow;
			// The loader is disposed when this block exits, including the early exits by yield
			// break.
			using (IAsyncAssetBundleLoader asyncLoader = m_Storage.GetAssetBundleLoader(name, version))
			{
				while (!asyncLoader.IsDone)
				{
					yield return null;

					// Progress is sent once per frame while loading; a loader that is already done
					// sends none.
					progressSetter(asyncLoader.Progress);
				}

				if (!string.IsNullOrEmpty(asyncLoader.Error))
				{
					errorSetter(new FileLoadingError()
						{
							Description = string.Format("Error during loading asset bundle at path {0}: {1}", asyncLoader.Path, asyncLoader.Error)
						});

					UnloadAllBundles(loadedBundlesAccumulator);

					yield break;
				}

				AssetBundle assetBundle = asyncLoader.AssetBundle;
				// A loader can finish with no error and still no bundle, and that also counts as a
				// failure.
				if (assetBundle != null)
				{
					loadedBundlesAccumulator.Add(name, assetBundle);

					if (reportDownloadTime)
					{
						// Measured from before the loader was requested, so the time covers the
						// whole load.
						DateTime endTs = DateTime.UtcNow;
						TimeSpan diffTs = endTs - startTs;

						coroutineHostForTimeReporting.StartCoroutine(ReportDownloadTimeForBundle(name, reportIndex, (int)diffTs.TotalMilliseconds));
					}
				}
				else
				{
					errorSetter(new FileLoadingError()
						{
							Description = string.Format("Error during loading asset bundle at path {0}, couldn't retrieve AssetBundle object - probably file is corrupted", asyncLoader.Path)
						});

					UnloadAllBundles(loadedBundlesAccumulator);

					yield break;
				}
			}
		}
	}
}
