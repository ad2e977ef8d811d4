/*
 * Builds a Project from an XML project file in two stages. Load collects every Page and
 * ApplicationDefinition element that has an Include attribute and reads each included file's text
 * into a record. PostLoad then orders the records and parses each unparsed one with XamlLoader.
 * The ordering ensures the application definition is parsed before the pages it is passed to.
 */
using System;
using TalmeTia.Elements;
using System.Xml;
using System.IO;

namespace TalmeTia.Loaders
{
    public static class ProjectLoader
    {
        public static void PostLoad(Solution solution, Project project)
        {
            // Sort the records
            project.FileRecords.Sort(delegate(Project.FileRecord a, Project.FileRecord b)
            {
                // Only the exact, case-sensitive type "ApplicationDefinition" is moved to the
                // front. All other pairs, including two application definitions, are ordered by
                // Filename.
                bool aAppDef = (string.Compare(a.FileType, "ApplicationDefinition") == 0);
                bool bAppDef = (string.Compare(b.FileType, "ApplicationDefinition") == 0);
                if (aAppDef && !bAppDef) { return -1; }
                else if (bAppDef && !aAppDef) { return 1; }
                return string.Compare(a.Filename, b.Filename);
            });

            Application appDef = null;
            foreach (Project.FileRecord rec in project.FileRecords)
            {
                // Deserialise XAML
                if (rec.Root == null)
                {
                    rec.Root = XamlLoader.Load(solution, project, XmlReader.Create(new StringReader(rec.Data)), appDef);
                    // Once an Application has been parsed, it is passed to every later
                    // XamlLoader.Load call. Records parsed before it receive null.
                    if (rec.Root != null && rec.Root is Application) { appDef = rec.Root as Application; }
                }
            }
        }
        public static Project Load(Solution solution, XmlReader reader, string filename)
        {
            Project project = new Project();
            // This is set before the scan because AddFile resolves each Include path against this
            // file's directory.
            project.ProjectFilename = filename;

            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    if (
                        String.Compare(reader.Name, "Page", true) == 0 ||
                        String.Compare(reader.Name, "ApplicationDefinition", true) == 0
                        )
                    {
                        // Element names match case-insensitively at any depth in the document.
                        // Elements without Include are skipped, and reader.Name is stored as the
                        // file type exactly as written.
                        string includeFilename = reader.GetAttribute("Include");
                        if (includeFilename != null)
                        {
                            project.AddFile(includeFilename, null, reader.Name);
                        }
                    }
                }
            }

            return project;
        }

        public static Project Load(Solution solution, Stream stream, string filename)
        {
            using (XmlReader reader = XmlReader.Create(stream))
            {
                return Load(solution, reader, filename);
            }
        }

        public static Project Load(Solution solution, string filename)
        {
            using (Stream stream = FileSystem.OpenReadStream(filename))
            {
                return Load(solution, stream, filename);
            }
        }
    }
}
