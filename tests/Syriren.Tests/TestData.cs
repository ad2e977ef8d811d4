/*
 * Shared test helpers: the repository's folders and a phone set up on the shipped assets with a
 * fresh private files folder. The code keeps static state, so tests run one at a time.
 */
using System;
using System.IO;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Syriren.Tests
{
	public static class TestData
	{
		public static string RepoRoot
		{
			get
			{
				// From this source file: the build output may lie outside the repository.
				var dir = new DirectoryInfo(SourceDir());
				while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Syriren.sln")))
					dir = dir.Parent;
				if (dir == null)
					throw new DirectoryNotFoundException("Syriren.sln not found above " + SourceDir());
				return dir.FullName;
			}
		}

		static string SourceDir([System.Runtime.CompilerServices.CallerFilePath] string file = "")
		{
			return Path.GetDirectoryName(file);
		}

		public static string AssetsDir { get { return Path.Combine(RepoRoot, "001_Syriren", "Assets"); } }

		public static string ResourcesDir { get { return Path.Combine(RepoRoot, "001_Syriren", "Resources"); } }

		public static string NewTempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "syriren-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>
		/// Points the phone stand-in at the shipped assets and resources and a fresh, empty files
		/// folder (or the one given, to start again on the same saved files); returns the files folder.
		/// </summary>
		public static string UseShippedAssets(string filesDir = null)
		{
			Android.HostEnvironment.AssetsDir = AssetsDir;
			Android.HostEnvironment.ResourcesDir = ResourcesDir;
			Android.HostEnvironment.ResourceClass = typeof(MonoAndroidApplication1.Resource);
			Android.HostEnvironment.LastKnownLocation = null;
			Android.HostEnvironment.FilesDir = filesDir ?? NewTempDir();
			return Android.HostEnvironment.FilesDir;
		}
	}
}
