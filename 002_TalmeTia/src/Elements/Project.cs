/*
 * Holds a project's list of file records. Each record carries a file's path, type, full text and,
 * once parsed, its root element. AddFile reads the file relative to the directory of
 * ProjectFilename, so ProjectFilename must be set before any file is added. FindFile looks records
 * up by bare name.
 */
using System;
using System.Collections.Generic;
using TalmeTia.Loaders;
using System.IO;

namespace TalmeTia.Elements
{
    [System.Serializable]
    public class Project
    {
        public Project()
        {
            FileRecords = new List<FileRecord>();
        }

        public string ProjectFilename { get; set; }

        [System.Serializable]
        public class FileRecord
        {
            public string Filename { get; set; }
            public string FileType { get; set; }
            public UIElement Root { get; set; }
            public string Name { get; set; }
            public string Data { get; set; }
        }

        public List<FileRecord> FileRecords { get; private set; }

        public void AddFile(string filename, UIElement root, string fileType)
        {
            // Both slash styles are rewritten to the platform separator, so "Pages\Main.xaml" and
            // "Pages/Main.xaml" are stored as the same path.
            filename = filename.Replace('\\', Path.DirectorySeparatorChar);
            filename = filename.Replace('/', Path.DirectorySeparatorChar);

            string data = null;

            using (Stream strm = FileSystem.OpenReadStream(Path.Combine(Path.GetDirectoryName(ProjectFilename), filename)))
            {
                using (StreamReader sr = new StreamReader(strm))
                {
                    data = sr.ReadToEnd();
                }
            }

            // Name is the filename without folder or extension, for example "Main" for
            // "Pages/Main.xaml". It is the key that FindFile matches.
            FileRecord record = new FileRecord()
            {
                Filename = filename,
                Root = root,
                Name = Path.GetFileNameWithoutExtension(filename),
                FileType = fileType,
                Data = data,
            };

            FileRecords.Add(record);
        }

        public FileRecord FindFile(string name)
        {
            foreach (FileRecord rec in FileRecords)
            {
                // Matches Name case-insensitively. When two records share a name, the first one
                // added wins; null means no match.
                if (String.Compare(rec.Name, name, true) == 0) { return rec; }
            }
            return null;
        }
    }
}
