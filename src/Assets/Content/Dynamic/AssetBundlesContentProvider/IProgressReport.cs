namespace TransportEmpire.AssetBundlesContentProvider
{
	/// Progress reported while loading the content (asset bundles).
	public interface IProgressReport
	{
	}
}
