/*
 * Defines the contract every bundle storage fulfils, plus shared helpers for the meta file.
 * Storages work as coroutines and report through callbacks instead of returning values: a progress
 * setter, an error setter and, for meta loading, a result setter. LoadMetaFile fetches a JSON meta
 * file by URL under a timeout and decodes it into a map from bundle name to AssetBundleMeta.
 * SaveMetaFile writes such a map back out as JSON. FileLoadingError and PercentageProgress are the
 * values those callbacks carry.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Drameren.WindowsPlugin;

using MiniJSON;

namespace TransportEmpire.AssetBundlesContentProvider
{
	public struct FileLoadingError : IErrorReport
	{
		public string Description {
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("[FileLoadingError: Description={0}]", this.Description);
		}
	}

	public struct PercentageProgress : IProgressReport
	{
		public float Progress {
			get;
			set;
		}
	}

	public abstract class AssetBundlesStorageBase
	{
		public const string ROOT_ASSET_BUNDLE_NAME = "AssetBundles";
		public const string META_FILE_NAME = "AssetBundlesMeta.abmeta";

		public abstract bool IsBundleRemote(string fileName, int version);

		public abstract IAsyncAssetBundleLoader GetAssetBundleLoader(string fileName, int version);

		/// <summary>
		/// By default there is nothing to set up, so this finishes on its first step without
		/// reporting any progress.
		/// </summary>
		public virtual IEnumerator Initialize(System.Action<PercentageProgress> progressSetter, System.Action<IErrorReport> errorSetter)
		{
			yield break;
		}

		public abstract IEnumerator GetAssetBundlesMetas(System.Action<PercentageProgress> progressSetter, System.Action<IErrorReport> errorSetter, System.Action<Dictionary<string, AssetBundleMeta>> resultSetter);

		/// <summary>
		/// Hook for derived storages; the base ignores the map.
		/// </summary>
		public virtual void OnRequiredBundlesLoaded(Dictionary<string, AssetBundleMeta> allBundlesMeta)
		{
			
		}

		/// <summary>
		/// Loads meta file at path, deserializes results, decodes into map asset bundle name => meta
		/// </summary>
		/// <param name="path">Absolute path with file schema (e.g. file://...)</param>
		/// <param name="progressSetter">Progress setter.</param>
		/// <param name="errorSetter">Error setter.</param>
		/// <param name="resultSetter">Result setter.</param>
		protected IEnumerator LoadMetaFile(string path, System.Action<PercentageProgress> progressSetter, System.Action<IErrorReport> errorSetter, System.Action<Dictionary<string, AssetBundleMeta>> resultSetter)
		{
			NativeLogger.LogFormat("Loading meta file at path {0}", path);
			using (WWW www = new WWW(path)) {
				Timeout timeout = Timeout.GetDefaultNetworkTimeout();
				// Polls once per frame, mapping download progress into 0–0.75 and spending frame
				// deltas against the default timeout. A timed-out request leaves the loop while it
				// is still not done.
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

				// Both failure paths report the error and then deliver null, so callers can tell a
				// failure apart from an empty map.
				if (timeout.TimedOut) {
					errorSetter(new FileLoadingError() {
						Description = $"Couldn't load meta file at path {path}, request timed out"
					});
					resultSetter(null);
					yield break;
				}

				if (!string.IsNullOrEmpty(www.error)) {
					errorSetter(new FileLoadingError() {
						Description = $"Couldn't load meta file at path {path}, error: {www.error}"
					});
					resultSetter(null);
					yield break;
				}

				Dictionary<string, AssetBundleMeta> result = new Dictionary<string, AssetBundleMeta>();
				// The text must parse to a JSON object whose values are objects or null, one per
				// bundle. A JSON null keeps the bundle's name but gives it a null meta.
				Dictionary<string, object> metaDictionary = (Dictionary<string, object>)Json.Deserialize(www.text);
				foreach (KeyValuePair<string, object> kvp in metaDictionary) {
					Dictionary<string, object> serializedMeta = (Dictionary<string, object>)kvp.Value;
					string assetBundleName = kvp.Key;
					if (serializedMeta != null) {
						result.Add(assetBundleName, AssetBundleMeta.Deserialize(serializedMeta));
					} else {
						result.Add(assetBundleName, null);
					}
				}

				progressSetter(new PercentageProgress() {
					Progress = 1f
				});
				resultSetter(result);
			}
		}

		/// <summary>
		/// Converts meta dictionary into string, saves it to specified path
		/// Used to save remote meta file on CDN in local folder for next game launches
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="metas">Metas.</param>
		protected void SaveMetaFile(string path, Dictionary<string, AssetBundleMeta> metas)
		{
			NativeLogger.Log($"Saving file at path {path} with {metas.Count} entries");
			Dictionary<string, object> metaDictionary = new Dictionary<string, object>();
			foreach (var bundleName in metas.Keys) {
				// Every entry's meta must be non-null here, since Serialize is called on it.
				metaDictionary.Add(bundleName, metas[bundleName].Serialize());
			}

			string data = Json.Serialize(metaDictionary);
			ServicesContainer.File.WriteAllText(path, data);
		}
	}
}
