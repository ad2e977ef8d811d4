using System;
using System.Threading;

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

        public event Action<object, object> Changed
        {
            add
            {
                Action<object, object> current2;
                Action<object, object> start = dm;
                do
                {
                    current2 = start;
                    Action<object, object> correctResult = (Action<object, object>)System.Delegate.Combine(current2, value);
                    start = Interlocked.CompareExchange(ref dm, correctResult, current2);
                } while ((object)start != (object)current2);
            }
            remove
            {
                Action<object, object> dmDash;
                Action<object, object> start = dm;
                do
                {
                    dmDash = start;
                    Action<object, object> newDm = (Action<object, object>)Delegate.Remove(dmDash, value);
                    start = Interlocked.CompareExchange(ref dm, newDm, dmDash);
                }
                while ((object)start != (object)dmDash);
            }
        }
        private Action<object, object> dm;

        public bool EnableRaisingEvents;
    }
}
