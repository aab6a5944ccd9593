using System.Collections;
using System.Collections.Generic;
using System.IO;
using MiniJSON;
using UnityEngine;

namespace TransportEmpire.AssetBundlesContentProvider
{
	public class RemoteAssetBundlesStorage : AssetBundlesStorageBase
	{
		private string m_CdnUrl;
		readonly string m_MetaFileCachePath = Path.Combine(Application.persistentDataPath, "Cached_AssetBundlesMeta.abmeta");
		private long m_CdnCacheVersion = long.MinValue;

		private static bool s_DidCleanCache = false;

		public override IEnumerator Initialize(System.Action<PercentageProgress> progressSetter, System.Action<IErrorReport> errorSetter)
		{
			string cdnUrl = null;
			long cdnCacheVersion = long.MinValue;

			using (WWW www = new WWW($"{GameConfig.GetActiveConfig().ServerPath}/partner/cdn/index.php")) {
				NativeLogger.Log("Requesting CDN params from game server");
				Timeout timeout = Timeout.GetDefaultNetworkTimeout();
				while (!www.isDone) {
					progressSetter(new PercentageProgress() {
						Progress = Drameren.Tools.MapFloatToIntervalLinear(www.progress, 0f, 0.75f)
					});
					yield return null;
					timeout.Tick(Time.deltaTime);
					if (timeout.TimedOut) {
						break;
					}
				}

				if (timeout.TimedOut) {
					NativeLogger.Log("CDN params request timed out");
				}else if (!string.IsNullOrEmpty(www.error)) {
					NativeLogger.LogFormat("CDN params request failed, error: {0}", www.error);
				} else {
					try {
						Dictionary<string, object> data = (Dictionary<string, object>)Json.Deserialize(www.text);
						string url = (string)data["url"];
						long version = long.Parse(data["version"].ToString());

						cdnUrl = url;
						cdnCacheVersion = version;
					} catch (System.Exception e) {
						NativeLogger.LogFormat("CDN params answer parsing failed, answer: {0}, error: {1}", www.text, e.Message);
					}
				}
			}

			if (cdnUrl == null || cdnCacheVersion == long.MinValue) {
				string fallbackCdnUrl = GameConfig.GetActiveConfig().ServerPath;
				long fallbackCdnCacheVersion = Drameren.Tools.DateTimeToUnixTimeStamp(System.DateTime.UtcNow);

				this.m_CdnUrl = fallbackCdnUrl;
				this.m_CdnCacheVersion = fallbackCdnCacheVersion;

				NativeLogger.LogFormat("Falling back to local CDN params: {0}?{1}", this.m_CdnUrl, this.m_CdnCacheVersion);
			} else {
				this.m_CdnUrl = cdnUrl;
				this.m_CdnCacheVersion = cdnCacheVersion;

				NativeLogger.LogFormat("Using remote CDN params: {0}?{1}", this.m_CdnUrl, this.m_CdnCacheVersion);
			}

			progressSetter(new PercentageProgress() {
				Progress = 0.9f
			});

			while (!Caching.ready) {
				yield return null;
			}

			if (GameUpdateGuard.Instance != null) {

				if (GameUpdateGuard.Instance.FirstRunAfterUpdateOrInstall && !s_DidCleanCache) {
					NativeLogger.Log("Cleaning cache, since it's a first run for this version");
					Caching.CleanCache();

					if (Drameren.WindowsPlugin.ServicesContainer.File.Exists(m_MetaFileCachePath)) {
						Drameren.WindowsPlugin.ServicesContainer.File.Delete(m_MetaFileCachePath);
					}

					s_DidCleanCache = true;
				}
			} else {
				Debug.LogError("GameUpdateChecker instance is null");
			}

			progressSetter(new PercentageProgress() {
				Progress = 1f
			});
		}

		public override bool IsBundleRemote(string fileName, int version)
		{
			return !Caching.IsVersionCached(fileName, version);
		}

		public override IAsyncAssetBundleLoader GetAssetBundleLoader(string fileName, int version)
		{
			return new WWWAssetBundleLoader(GetRemoteFilePath(fileName), version);
		}

		public override IEnumerator GetAssetBundlesMetas(System.Action<PercentageProgress> progressSetter, System.Action<IErrorReport> errorSetter, System.Action<Dictionary<string, AssetBundleMeta>> resultSetter)
		{
			Dictionary<string, AssetBundleMeta> assetBundlesMetas = null;
			IErrorReport loadingError = null;

			IEnumerator metaLoadingCoroutine = LoadMetaFile(
				GetRemoteFilePath(META_FILE_NAME),
				(PercentageProgress progress) => {
					progressSetter(new PercentageProgress() {
						Progress = Drameren.Tools.MapFloatToIntervalLinear(progress.Progress, 0f, 0.75f)
					});
				},
				delegate (IErrorReport error) {
					loadingError = error;
				},
				delegate (Dictionary<string, AssetBundleMeta> result) {
					assetBundlesMetas = result;
				}
			);
			while (metaLoadingCoroutine.MoveNext()) {
				yield return null;
			}

			if (assetBundlesMetas == null) {
				string cachedFilePathForWWW = "file://" + m_MetaFileCachePath;

				metaLoadingCoroutine = LoadMetaFile(
					cachedFilePathForWWW,
					(PercentageProgress progress) => {
						progressSetter(new PercentageProgress() {
							Progress = Drameren.Tools.MapFloatToIntervalLinear(progress.Progress, 0.75f, 0.95f)
						});
					},
					delegate (IErrorReport error) {
						loadingError = error;
					},
					delegate (Dictionary<string, AssetBundleMeta> result) {
						assetBundlesMetas = result;
					}
				);
				while (metaLoadingCoroutine.MoveNext()) {
					yield return null;
				}
			}

			if (assetBundlesMetas == null && loadingError != null) {
				errorSetter(loadingError);
			} else {
				progressSetter(new PercentageProgress() {
					Progress = 1f
				});
			}
			resultSetter(assetBundlesMetas);
		}

		public override void OnRequiredBundlesLoaded(Dictionary<string, AssetBundleMeta> allBundlesMeta)
		{
			SaveMetaFile(m_MetaFileCachePath, allBundlesMeta);
		}

		string GetRemoteFilePath(string fileName)
		{
			return $"{m_CdnUrl}/unity/{GetPlatformSubfolder()}/{ClientBundle.GetVersionCode().ToString()}/{fileName}?{m_CdnCacheVersion}";
		}

		static string GetPlatformSubfolder()
		{
			string result = null;
			#if UNITY_IOS
			result = "ios";
			#elif UNITY_ANDROID
			result = "android";
			#endif
			return result;
		}

		private class WWWAssetBundleLoader : System.IDisposable, IAsyncAssetBundleLoader
		{
			WWW m_WWW;
			bool m_RequestsToServerFinished;
			public WWWAssetBundleLoader(string path, int version)
			{
				m_WWW = WWW.LoadFromCacheOrDownload(path, version);
			}

			public string Path {
				get {
					return m_WWW.url;
				}
			}

			public bool IsDone {
				get {
					return m_WWW.isDone;
				}
			}

			public float Progress {
				get {
					var progress = m_WWW.progress;
					if (!m_RequestsToServerFinished && progress > 0f && Mathf.Abs(progress - 0.5f) > 0.001f) {
						m_RequestsToServerFinished = true;
					}

					if (!m_RequestsToServerFinished) {
						return 0f;
					}

					return progress;
				}
			}

			public string Error {
				get {
					return m_WWW.error;
				}
			}

			public AssetBundle AssetBundle {
				get {
					var result = m_WWW.assetBundle;
					return result;
				}
			}

			public void Dispose()
			{
				m_WWW.Dispose();
			}
		}
	}
}
