/*
 * Stores a directory and file name given at construction, and exposes a two-argument Changed event
 * and a public EnableRaisingEvents flag.
 */
using System;

namespace Syriren.Simulation.Databases
{
    class FileSystemWatcher
    {
        public FileSystemWatcher(string directory, string filename)
        {
            this.directory = directory;
            this.filename = filename;
        }

        string directory;
        string filename;

        public event Action<object, object> Changed;

        public bool EnableRaisingEvents;
    }
}
