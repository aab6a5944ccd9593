// Stand-in for the Unity engine (not rebuilt): AssetBundle. Unity's bundle format can't be read here, so loading
// answers as for an unreadable file (a done request with no bundle); nothing makes a bundle.
using System.IO;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		AssetBundle() { }

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			Debug.LogError(File.Exists(path) ? "The AssetBundle '" + path + "' can't be loaded because it is not a valid AssetBundle." : "Unable to open archive file: " + path);
			return new AssetBundleCreateRequest { isDone = true };
		}

		public string[] GetAllAssetNames() => new string[0];
		public Object LoadAsset(string name) => null;
		public Object LoadAsset(string name, System.Type type) => null;
		public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest { isDone = true };
		public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle => null;
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset => null;
	}
}
