/*
 * The app's file access. Reads come from the app's assets through the Context, unless a private
 * file of the same name exists in the Context's files folder (the save game), which wins. Writes
 * go to that files folder. With the SD card in use, or without a Context, names are plain file
 * system paths under WorkingDirectory.
 */
using System.IO;
using Android.Content;

namespace Syriren.OSSpecific
{
    public static class FileWrapper
    {
        static bool _useSDCard;

        public static string WorkingDirectory { get; set; }

        public static Context Context { get; set; }

        public static void UseSDCard(bool use)
        {
            _useSDCard = use;
        }

        static bool UseFileSystem
        {
            get { return _useSDCard || Context == null; }
        }

        /// <summary>
        /// A name that already holds WorkingDirectory (the database combines it in) is not prefixed twice.
        /// </summary>
        static string FileSystemPath(string filename)
        {
            string dir = WorkingDirectory ?? "";
            if (dir.Length == 0 || Path.IsPathRooted(filename) || filename.StartsWith(dir))
                return filename;
            return Path.Combine(dir, filename);
        }

        static string PrivatePath(string filename)
        {
            return Path.Combine(Context.FilesDir.AbsolutePath, filename);
        }

        public static bool Exists(string filename)
        {
            if (UseFileSystem)
                return File.Exists(FileSystemPath(filename));
            if (File.Exists(PrivatePath(filename)))
                return true;
            try
            {
                using (Context.Assets.Open(filename))
                    return true;
            }
            catch (FileNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Throws FileNotFoundException when the file exists nowhere.
        /// </summary>
        public static Stream OpenReadStream(string filename)
        {
            if (UseFileSystem)
                return File.OpenRead(FileSystemPath(filename));
            if (File.Exists(PrivatePath(filename)))
                return Context.OpenFileInput(filename);
            return Context.Assets.Open(filename);
        }

        public static Stream OpenWriteStream(string filename)
        {
            if (UseFileSystem)
                return File.Create(FileSystemPath(filename));
            return Context.OpenFileOutput(filename, FileCreationMode.Private);
        }

        /// <summary>
        /// The path of relativePath beside file, e.g. an atlas's image next to the atlas.
        /// </summary>
        public static string Combine(string file, string relativePath)
        {
            return Path.Combine(Path.GetDirectoryName(file) ?? "", relativePath);
        }
    }
}
