// Stand-in for Java.IO: File (a path) and Writer (a character sink).
namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }
		public string AbsolutePath { get { return System.IO.Path.GetFullPath(Path); } }

		public override string ToString()
		{
			return Path;
		}
	}

	public abstract class Writer : Java.Lang.Object
	{
		public abstract void Close();
		public abstract void Flush();
		public abstract void Write(char[] buf, int offset, int count);
	}
}
