using System.IO;
using System.IO.Compression;
using System.Text;

namespace Drameren.WindowsPlugin
{
	/// ICompression with deflate; text as UTF-8.
	public class Compression : ICompression
	{
		public byte[] Compress(string text)
		{
			return text == null ? null : Compress(Encoding.UTF8.GetBytes(text));
		}

		public byte[] Compress(byte[] bytes)
		{
			if (bytes == null)
			{
				return null;
			}
			using (var output = new MemoryStream())
			{
				using (var deflate = new DeflateStream(output, CompressionMode.Compress))
				{
					deflate.Write(bytes, 0, bytes.Length);
				}
				return output.ToArray();
			}
		}

		public string Decompress(byte[] bytes)
		{
			if (bytes == null)
			{
				return null;
			}
			using (var input = new DeflateStream(new MemoryStream(bytes), CompressionMode.Decompress))
			using (var reader = new StreamReader(input, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
