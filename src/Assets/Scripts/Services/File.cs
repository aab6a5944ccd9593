namespace Drameren.WindowsPlugin
{
	/// IFile on the local file system.
	public class File : IFile
	{
		public bool Exists(string path)
		{
			return System.IO.File.Exists(path);
		}

		public void Delete(string path)
		{
			System.IO.File.Delete(path);
		}

		public void Copy(string sourcePath, string destinationPath, bool overwrite)
		{
			System.IO.File.Copy(sourcePath, destinationPath, overwrite);
		}

		public void Move(string sourcePath, string destinationPath)
		{
			System.IO.File.Move(sourcePath, destinationPath);
		}

		public string ReadAllText(string path)
		{
			return System.IO.File.ReadAllText(path);
		}

		public void WriteAllText(string path, string text)
		{
			System.IO.File.WriteAllText(path, text);
		}

		public void WriteAllBytes(string path, byte[] bytes)
		{
			System.IO.File.WriteAllBytes(path, bytes);
		}
	}
}
