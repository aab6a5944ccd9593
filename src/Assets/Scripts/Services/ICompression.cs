namespace Drameren.WindowsPlugin
{
	/// Compression of data sent to the server.
	public interface ICompression
	{
		byte[] Compress(string text);
		byte[] Compress(byte[] bytes);
		string Decompress(byte[] bytes);
	}
}
