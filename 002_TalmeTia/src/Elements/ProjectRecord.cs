using System;


namespace TalmeTia.Elements
{
    /// <summary>
    /// A project record is an element within a solution, referencing a project that
    /// is then to be found in the filesystem.
    /// </summary>
    [Serializable]
    public class ProjectRecord
    {
        /// <summary>
        /// Gets or sets the name of this project as it is to be referred to by other 
        /// elements (non-extension).
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public String Name { get; set; }

        /// <summary>
        /// Gets or sets the filename.
        /// </summary>
        /// <value>
        /// The filename (relative to the solution) of the project this element is
        /// pointing at.
        /// </value>
        public String Filename { get; set; }

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>
        /// The loaded project. This may be null until explicitly loaded by the user.
        /// </value>
        public Project Project { get; set; }
    }
}
