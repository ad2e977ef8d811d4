// Stand-in for Android.Content.Res (AssetManager over the app's assets folder; Resources, which
// finds a resource file by its id's name in the app's Resource class) and Android.Content.PM.ConfigChanges.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.Content.Res
{
	public class AssetManager : Java.Lang.Object
	{
		readonly string mRoot;

		public AssetManager(string root)
		{
			mRoot = root;
		}

		public Stream Open(string fileName)
		{
			string path = Path.Combine(mRoot, fileName);
			if (!File.Exists(path))
				throw new FileNotFoundException("asset not found: " + fileName, fileName);
			return File.OpenRead(path);
		}
	}

	public class Resources : Java.Lang.Object
	{
		// Stand-in only: the file of a resource id, found by the id's name (Resource.Drawable.Icon ->
		// Resources/drawable/Icon.png, names compared without case).
		public string GetResourceFile(int id)
		{
			foreach (var kind in HostEnvironment.ResourceClass.GetNestedTypes())
			{
				foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
				{
					if (field.FieldType != typeof(int) || (int)field.GetValue(null) != id)
						continue;
					string dir = Path.Combine(HostEnvironment.ResourcesDir, kind.Name.ToLowerInvariant());
					string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f =>
						string.Equals(Path.GetFileNameWithoutExtension(f), field.Name, StringComparison.OrdinalIgnoreCase)) : null;
					if (file != null)
						return file;
				}
			}
			throw new FileNotFoundException("Resource ID #0x" + id.ToString("x") + " not found");
		}
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80
	}
}
