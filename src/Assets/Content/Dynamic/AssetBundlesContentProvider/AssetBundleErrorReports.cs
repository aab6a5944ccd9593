/*
 * Error report that carries the byte counts compared when required downloads would not fit into
 * free storage, and formats them in ToString.
 */
namespace TransportEmpire.AssetBundlesContentProvider
{
	public struct NotEnoughSpaceError : IErrorReport
	{
		public long StorageSpaceRequired { get; set; }
		public long StorageSpaceAvailable { get; set; }

		public override string ToString()
		{
			return string.Format("[NotEnoughSpaceError: StorageSpaceRequired={0}, StorageSpaceAvailable={1}]", StorageSpaceRequired, StorageSpaceAvailable);
		}
	}
}
