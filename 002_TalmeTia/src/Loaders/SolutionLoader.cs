/*
 * Builds a Solution from the text of a solution file by finding each "Project(" entry. It takes
 * the second comma-separated field of the entry as the project's relative path and registers the
 * project under its bare file name. The path and stream overloads only open the file and hand a
 * reader to the text overload, which does all the parsing. LoadBinary returns null.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;

using TalmeTia.Elements;
namespace TalmeTia.Loaders
{
    // Reads a solution file and registers the projects it lists.
    public static class SolutionLoader
    {
        public static TalmeTia.Elements.Solution Load(StreamReader reader, string filename)
        {
            TalmeTia.Elements.Solution solution = new Solution();

            solution.Filename = filename;

            string slnContent = reader.ReadToEnd();

            int projectPos = slnContent.IndexOf("Project(");

            while (projectPos != -1) {
                // Skip the 8 characters of "Project(" so the next search starts past this entry's
                // own marker.
                slnContent = slnContent.Substring(projectPos + 8);
                // The entry runs up to the next "EndProject"; if none follows, IndexOf gives -1
                // and Substring throws ArgumentOutOfRangeException.
                string project = slnContent.Substring(0, slnContent.IndexOf("EndProject"));

                projectPos = slnContent.IndexOf("Project(");

                string[] projTokens = project.Split(',');

                // Field 0 holds the type GUID and the name, so field 1 is the quoted path, e.g. `
                // "src\App.csproj"` becomes src\App.csproj.
                string relativeProjPath = projTokens[1].Trim().Trim('"');
                string projectName = Path.GetFileNameWithoutExtension(relativeProjPath);
                // Remove folder names
                if (projectName.Contains('\\')) {
                    // GetFileNameWithoutExtension strips only the current platform's separators,
                    // so "src\App" left on Unix becomes "App" here.
                    projectName = projectName.Substring(projectName.LastIndexOf('\\') + 1);
                }
                // Remove folder names
                if (projectName.Contains('/')) {
                    projectName = projectName.Substring(projectName.LastIndexOf('/') + 1);
                }

                solution.AddProject(projectName, relativeProjPath);
            }

            return solution;
        }

        public static TalmeTia.Elements.Solution Load(Stream stream, string filename) {
            // Disposing the reader also closes the stream passed in.
            using (StreamReader reader = new StreamReader(stream)) {
                return Load(reader, filename);
            }
        }

        public static TalmeTia.Elements.Solution LoadBinary(string filename)
        {
            return null;
        }

        public static Solution Load(string filename)
        {
            using (Stream stream = FileSystem.Interface.OpenReadStream(filename)) {
                return Load(stream, filename);
            }
        }
    }
}
