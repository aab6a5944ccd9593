namespace TransportEmpire.AssetBundlesContentProvider
{
	/// Neither the local nor the remote asset bundles meta file could be read.
	public struct NotEnoughMetaInformation : IErrorReport
	{
		public override string ToString()
		{
			return "[NotEnoughMetaInformation]";
		}
	}
}
