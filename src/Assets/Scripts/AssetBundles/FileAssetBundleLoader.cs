/*
 * Wraps Unity's asynchronous load of an asset bundle from a local path behind the loader
 * interface. If starting the load throws, the message is kept as Error; the other properties read
 * straight from the request.
 */
using System;
using UnityEngine;

namespace TransportEmpire.AssetBundlesContentProvider
{
	public class FileAssetBundleLoader : IDisposable, IAsyncAssetBundleLoader
	{
		private AssetBundleCreateRequest m_Request;
		private string m_Error;

		public FileAssetBundleLoader(string path)
		{
			try {
				Path = path;
				m_Request = AssetBundle.LoadFromFileAsync(Path);
			} catch (Exception e) {
				m_Error = e.Message;
			}
		}

		public string Path {
			get;
			private set;
		}

		public bool IsDone {
			get {
				return m_Request.isDone;
			}
		}

		public float Progress {
			get {
				return m_Request.progress;
			}
		}

		public string Error {
			get {
				return m_Error;
			}
		}

		public AssetBundle AssetBundle {
			get {
				return m_Request.assetBundle;
			}
		}

		public void Dispose()
		{
		}
	}
}
