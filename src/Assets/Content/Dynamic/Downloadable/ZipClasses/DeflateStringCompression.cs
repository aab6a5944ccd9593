/*
 * Static helpers that pass strings or bytes to the compression service in ServicesContainer and
 * return its result.
 */
using Drameren.WindowsPlugin;

public class DeflateStringCompression
{
	public static byte[] Compress(string text)
	{
		return ServicesContainer.Compression.Compress(text);
	}

	public static byte[] Compress(byte[] bytes)
	{
		return ServicesContainer.Compression.Compress(bytes);
	}

	public static string Decompress(byte[] bytes)
	{
		return ServicesContainer.Compression.Decompress(bytes);
	}
}
