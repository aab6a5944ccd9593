/*
 * Combines the local storage and the remote storage into one. Initialize runs local setup, then
 * remote setup, then a meta merge, giving each its own third of the progress range and stopping at
 * the first stage that reports an error. For each bundle name the merge keeps whichever meta has
 * the higher version, preferring local on ties. Routing then compares versions against the local
 * metas to pick which storage serves a bundle. Initialize must complete before IsBundleRemote,
 * GetAssetBundleLoader or GetAssetBundlesMetas are used, since they read the maps it fills.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TransportEmpire.AssetBundlesContentProvider
{
	public class MergedAssetBundlesStorage : AssetBundlesStorageBase
	{
		LocalAssetBundlesStorage m_LocalStorage = new LocalAssetBundlesStorage();
		RemoteAssetBundlesStorage m_RemoteStorage = new RemoteAssetBundlesStorage();

		/// <summary>
		/// Local metas as loaded, kept so routing can tell whether the packaged copy matches the
		/// wanted version.
		/// </summary>
		Dictionary<string, AssetBundleMeta> m_LocalAssetBundlesMetas;
		/// <summary>
		/// Result of the merge; null until LoadAndMergeMetas finishes.
		/// </summary>
		Dictionary<string, AssetBundleMeta> m_MergedAssetBundlesMetas;

		public override IEnumerator Initialize(System.Action<PercentageProgress> progressSetter, System.Action<IErrorReport> errorSetter)
		{
			bool succeeded = true;

			IEnumerator localStorageInitializationCoroutine = m_LocalStorage.Initialize(
				(PercentageProgress progress) => {
					progressSetter(new PercentageProgress() {
						Progress = Drameren.Tools.MapFloatToIntervalLinear(progress.Progress, 0f, 0.33f)
					});
				},
				(IErrorReport error) => {
					succeeded = false;
					errorSetter(error);
				}
			);
			while (localStorageInitializationCoroutine.MoveNext()) {
				yield return null;
			}
			if (!succeeded) yield break;

			IEnumerator remoteStorageInitializationCoroutine = m_RemoteStorage.Initialize(
				(PercentageProgress progress) => {
					progressSetter(new PercentageProgress() {
						Progress = Drameren.Tools.MapFloatToIntervalLinear(progress.Progress, 0.33f, 0.66f)
					});
				},
				(IErrorReport error) => {
					succeeded = false;
					errorSetter(error);
				}
			);
			while (remoteStorageInitializationCoroutine.MoveNext()) {
				yield return null;
			}
			if (!succeeded) yield break;

			IEnumerator loadAndMergeMetasCoroutine = LoadAndMergeMetas(
				(PercentageProgress progress) => {
					progressSetter(new PercentageProgress() {
						Progress = Drameren.Tools.MapFloatToIntervalLinear(progress.Progress, 0.66f, 1f)
					});
				},
				(IErrorReport error) => {
					succeeded = false;
					errorSetter(error);
				}
			);
			while (loadAndMergeMetasCoroutine.MoveNext()) {
				yield return null;
			}
		}

		public override bool IsBundleRemote(string fileName, int version)
		{
			// The root bundle name always counts as local.
			if (fileName == ROOT_ASSET_BUNDLE_NAME) return false;

			// A bundle is remote only when there is no usable local meta or the local version
			// differs from the merged one, and even then only if the remote storage reports that
			// version isn't cached. For example, with local 3 and merged 5, the cache is asked
			// about the given version.
			if (!m_LocalAssetBundlesMetas.ContainsKey(fileName) || m_LocalAssetBundlesMetas[fileName] == null || m_LocalAssetBundlesMetas[fileName].Version != m_MergedAssetBundlesMetas[fileName].Version) {
				return m_RemoteStorage.IsBundleRemote(fileName, version);
			} else {
				return false;
			}
		}

		public override IAsyncAssetBundleLoader GetAssetBundleLoader(string fileName, int version)
		{
			// Unlike IsBundleRemote, this compares against the requested version, not the merged
			// one: a local meta with version 3 serves a request for 3, while a request for 5 goes
			// to the remote loader.
			if (m_LocalAssetBundlesMetas.ContainsKey(fileName) && m_LocalAssetBundlesMetas[fileName] != null && m_LocalAssetBundlesMetas[fileName].Version == version) {
				return m_LocalStorage.GetAssetBundleLoader(fileName, version);
			} else {
				return m_RemoteStorage.GetAssetBundleLoader(fileName, version);
			}
		}

		public override IEnumerator GetAssetBundlesMetas(System.Action<PercentageProgress> progressSetter, System.Action<IErrorReport> errorSetter, System.Action<Dictionary<string, AssetBundleMeta>> resultSetter)
		{
			resultSetter(m_MergedAssetBundlesMetas);
			yield break;
		}

		public override void OnRequiredBundlesLoaded(Dictionary<string, AssetBundleMeta> allBundlesMeta)
		{
			m_LocalStorage.OnRequiredBundlesLoaded(allBundlesMeta);
			m_RemoteStorage.OnRequiredBundlesLoaded(allBundlesMeta);
		}

		IEnumerator LoadAndMergeMetas(System.Action<PercentageProgress> progressReporter, System.Action<IErrorReport> errorReporter)
		{
			bool succeeded = true;

			Dictionary<string, AssetBundleMeta> localAssetBundlesMetas = null;
			// Local loading fills 0.25–0.5 of this stage's progress and remote loading fills
			// 0.5–0.75; the stage jumps to 1 once the merge is done.
			var localStorageInitialization = m_LocalStorage.GetAssetBundlesMetas(
				(PercentageProgress progress) => {
					progressReporter(new PercentageProgress() {
						Progress = Drameren.Tools.MapFloatToIntervalLinear(progress.Progress, 0.25f, 0.5f)
					});
				},
				(IErrorReport error) => {
					succeeded = false;
					errorReporter(error);
				},
				(Dictionary<string, AssetBundleMeta> result) => {
					localAssetBundlesMetas = result;
				}
			);
			while (localStorageInitialization.MoveNext()) {
				yield return null;
			}
			if (!succeeded) yield break;

			Dictionary<string, AssetBundleMeta> remoteAssetBundlesMetas = null;
			var remoteStorageInitialization = m_RemoteStorage.GetAssetBundlesMetas(
				(PercentageProgress progress) => {
					progressReporter(new PercentageProgress() {
						Progress = Drameren.Tools.MapFloatToIntervalLinear(progress.Progress, 0.5f, 0.75f)
					});
				},
				(IErrorReport error) => {
					succeeded = false;
					errorReporter(error);
				},
				(Dictionary<string, AssetBundleMeta> result) => {
					remoteAssetBundlesMetas = result;
				}
			);
			while (remoteStorageInitialization.MoveNext()) {
				yield return null;
			}
			if (!succeeded) yield break;

			// The union yields each name from either map exactly once, so every bundle is decided
			// once and Add never meets a duplicate.
			string[] assetBundlesNames = localAssetBundlesMetas.Select((kvp) => kvp.Key).Union(remoteAssetBundlesMetas.Select((kvp) => kvp.Key)).ToArray();

			Dictionary<string, AssetBundleMeta> mergedAssetBundlesMetas = new Dictionary<string, AssetBundleMeta>();

			foreach (var assetBundleName in assetBundlesNames) {

				AssetBundleMeta localMeta = localAssetBundlesMetas.ContainsKey(assetBundleName) ? localAssetBundlesMetas[assetBundleName] : null;
				AssetBundleMeta remoteMeta = remoteAssetBundlesMetas.ContainsKey(assetBundleName) ? remoteAssetBundlesMetas[assetBundleName] : null;

				// A null meta counts as absent. A name that is null or missing on both sides can't
				// be resolved, so the merge stops without storing anything.
				if (localMeta == null && remoteMeta == null) {
					errorReporter(new NotEnoughMetaInformation());
					yield break;
				}

				if (localMeta == null && remoteMeta != null) {
					NativeLogger.LogFormat("Merging metas: using remote version for bundle {0} since local one doesn't exist", assetBundleName);
					mergedAssetBundlesMetas.Add(assetBundleName, remoteMeta);
					continue;
				}

				if (localMeta != null && remoteMeta == null) {
					NativeLogger.LogFormat("Merging metas: using local version for bundle {0} since remote one doesn't exist", assetBundleName);
					mergedAssetBundlesMetas.Add(assetBundleName, localMeta);
					continue;
				}

				// When both sides are present the higher version wins and ties keep local; remote
				// 4 beats local 3, while 3 against 3 keeps local.
				if (remoteMeta.Version > localMeta.Version) {
					NativeLogger.LogFormat("Merging metas: using remote version for bundle {0} (remote version {1} > local version {2})", assetBundleName, remoteMeta.Version, localMeta.Version);
					mergedAssetBundlesMetas.Add(assetBundleName, remoteMeta);
				} else {
					NativeLogger.LogFormat("Merging metas: using local version for bundle {0} (remote version {1} <= local version {2})", assetBundleName, remoteMeta.Version, localMeta.Version);
					mergedAssetBundlesMetas.Add(assetBundleName, localMeta);
				}
			}

			// The fields are set only after a fully successful merge, so a failed run leaves their
			// earlier values untouched.
			m_MergedAssetBundlesMetas = mergedAssetBundlesMetas;
			m_LocalAssetBundlesMetas = localAssetBundlesMetas;

			progressReporter(new PercentageProgress() {
				Progress = 1f
			});
		}
	}
}
