namespace Drameren.WindowsPlugin
{
	/// File access of the platform.
	public interface IFile
	{
		bool Exists(string path);
		void Delete(string path);
		void Copy(string sourcePath, string destinationPath, bool overwrite);
		void Move(string sourcePath, string destinationPath);
		string ReadAllText(string path);
		void WriteAllText(string path, string text);
		void WriteAllBytes(string path, byte[] bytes);
	}
}
