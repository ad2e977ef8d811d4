using System;
using System.Collections.Generic;
using System.Linq;
using TalmeTia.Loaders;
using System.IO;

namespace TalmeTia.Elements
{
    /// <summary>
    /// A solution is a way within this system of containing a number of projects in
    /// view.
    /// </summary>
    [Serializable]
    public class Solution
    {
        /// <summary>
        /// Gets or sets the filename.
        /// </summary>
        /// <value>
        /// The filename of the loaded solution.
        /// </value>
        public String Filename { get; set; }

        /// <summary>
        /// Gets or sets the projects.
        /// </summary>
        /// <value>
        /// The projects are available for users to switch between. Their structure
        /// within this file is unordered.
        /// </value>
        public List<ProjectRecord> Projects { get; set; }

        public Solution()
        {
            Projects = new List<ProjectRecord>();
        }

        /// <summary>
        /// Finds the project record.
        /// </summary>
        /// <returns>
        /// The project record.
        /// </returns>
        /// <param name='name'>
        /// Name. The non-extension name of the file.
        /// </param>
        private ProjectRecord FindProjectRecord(String name)
        {
            foreach (var record in Projects)
            {
                if (record.Name == name)
                {
                    return record;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds the project to the solution.
        /// </summary>
        /// <param name="name">
        /// Name of the project.
        /// </param>
        /// <param name='filename'>
        /// Filename (relative to the solution).
        /// </param>
        public void AddProject(String name, String filename)
        {
            AddProject(name, filename, null);
        }

        /// <summary>
        /// Adds the project to the solution.
        /// </summary>
        /// <param name="name">
        /// Name of the project (non-extension).
        /// </param>
        /// <param name='filename'>
        /// Filename (relative to the solution).
        /// </param>
        /// <param name='project'>
        /// Project.
        /// </param>
        public void AddProject(String name, String filename, Project project)
        {
            var record = FindProjectRecord(name);

            if (record == null)
            {

                filename = filename.Replace('\\', Path.DirectorySeparatorChar);
                filename = filename.Replace('/', Path.DirectorySeparatorChar);


                Projects.Add(new ProjectRecord()
                {
                    Filename = filename,
                    Project = project,
                    Name = name
                });
            }
        }

        /// <summary>
        /// Gets the loaded project.
        /// </summary>
        /// <returns>
        /// The project (if loaded).
        /// </returns>
        /// <param name='name'>
        /// The non-extension name.
        /// </param>
        public Project GetProject(String name)
        {
            var record = FindProjectRecord(name);

            if (record != null)
            {
                return record.Project;
            }
            return null;
        }

        /// <summary>
        /// Loads the project from the filesystem
        /// </summary>
        /// <param name='name'>
        /// Name (non-extension).
        /// </param>
        public void LoadProject(String name)
        {
            var record = FindProjectRecord(name);
            if (record != null)
            {
                if (record.Project == null)
                {
                    record.Project = ProjectLoader.Load(this, Path.Combine(Path.GetDirectoryName(Filename), record.Filename));
                    ProjectLoader.PostLoad(this, record.Project);
                }
            }
        }

        /// <summary>
        /// Loads all projects from the filesystem in this solution.
        /// </summary>
        public void LoadAllProjects()
        {
            foreach (var record in Projects)
            {
                LoadProject(record.Name);
            }
        }
    }
}
