namespace TransportEmpire.AssetBundlesContentProvider
{
	/// An error reported while loading the content (asset bundles).
	public interface IErrorReport
	{
	}
}
