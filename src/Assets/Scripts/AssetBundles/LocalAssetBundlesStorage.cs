/*
 * Serves the asset bundles packed with the application. No bundle is ever remote, loaders read
 * from the app's data path, and the meta map comes from the meta file under streaming assets. The
 * map is loaded once and kept in a field, so later requests reuse it; a failed load stores null,
 * and the next request tries again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

namespace TransportEmpire.AssetBundlesContentProvider
{
	public class LocalAssetBundlesStorage : AssetBundlesStorageBase
	{
		private Dictionary<string, AssetBundleMeta> m_MetasCache;

		public override IEnumerator Initialize(Action<PercentageProgress> progressSetter, Action<IErrorReport> errorSetter)
		{
			progressSetter(new PercentageProgress() {
				Progress = 1f
			});
			yield break;
		}

		public override bool IsBundleRemote(string fileName, int version)
		{
			return false;
		}

		public override IAsyncAssetBundleLoader GetAssetBundleLoader(string fileName, int version)
		{
			string path = Application.dataPath + "!assets/" + ROOT_ASSET_BUNDLE_NAME + "/" + fileName;
			return new FileAssetBundleLoader(path);
		}

		public override IEnumerator GetAssetBundlesMetas(Action<PercentageProgress> progressSetter, Action<IErrorReport> errorSetter, Action<Dictionary<string, AssetBundleMeta>> resultSetter)
		{
			if (m_MetasCache == null) {
				IEnumerator coroutine = LoadAndCacheMetas(
					progressSetter,
					delegate (IErrorReport e) {
						errorSetter(e);
					}
				);
				// Runs the loader inline, yielding once per step, so the cache is filled before
				// the result is delivered.
				while (coroutine.MoveNext()) {
					yield return null;
				}
			}
			resultSetter(m_MetasCache);
		}

		IEnumerator LoadAndCacheMetas(Action<PercentageProgress> progressSetter, Action<IErrorReport> errorSetter)
		{
			string path = Path.Combine(Path.Combine(Application.streamingAssetsPath, ROOT_ASSET_BUNDLE_NAME), META_FILE_NAME);
			return LoadMetaFile(path, progressSetter, delegate (IErrorReport error) {
				errorSetter(error);
			}, delegate (Dictionary<string, AssetBundleMeta> result) {
				m_MetasCache = result;
			});
		}
	}
}
