/*
 * The file access every loader reads through. The host installs its own Interface (e.g. the app's assets);
 * until then files are read from disk.
 */
using System;
using System.IO;

namespace TalmeTia.Loaders
{
    public static class FileSystem
    {
        public interface IInterface
        {
            Stream OpenReadStream(string filename);
            bool FileExists(string filename);
        }

        private class DiskInterface : IInterface
        {
            public Stream OpenReadStream(string filename)
            {
                return File.OpenRead(filename);
            }

            public bool FileExists(string filename)
            {
                return File.Exists(filename);
            }
        }

        public static IInterface Interface { get; set; } = new DiskInterface();

        public static Stream OpenReadStream(string filename)
        {
            return Interface.OpenReadStream(filename);
        }

        public static bool FileExists(string filename)
        {
            return Interface.FileExists(filename);
        }
    }
}
