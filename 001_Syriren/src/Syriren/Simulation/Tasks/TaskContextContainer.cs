/*
 * The saved progress of the tasks, one context per task.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syriren.Simulation.Tasks
{
    /// <summary>
    /// The progress of one task, found by its title.
    /// </summary>
    [Serializable]
    public class TaskContext
    {
        public string Title { get; set; }
        public bool Complete { get; set; }
    }

    [Serializable]
    public class TaskContextContainer
    {
        public List<TaskContext> Contexts { get; set; }

        public TaskContextContainer()
        {
            Contexts = new List<TaskContext>();
        }

        /// <summary>
        /// Creates the context when the task has none yet.
        /// </summary>
        public TaskContext GetTaskContext(string title)
        {
            TaskContext context = Contexts.Find(c => c.Title == title);
            if (context == null)
            {
                context = new TaskContext() { Title = title };
                Contexts.Add(context);
            }
            return context;
        }

        public void CreateTaskContext(string title)
        {
            GetTaskContext(title);
        }
    }

    /// <summary>
    /// Records kept in the order they were added, each with its date.
    /// </summary>
    [Serializable]
    public class DateList<T>
    {
        public List<DateRecord<T>> Records { get; set; }

        public DateList()
        {
            Records = new List<DateRecord<T>>();
        }

        public void Add(DateTime date, T record)
        {
            Records.Add(new DateRecord<T>() { Date = date, Record = record });
        }

        public T GetLastRecord()
        {
            return Records[Records.Count - 1].Record;
        }

        public IEnumerable<T> GetRecords()
        {
            return Records.Select(r => r.Record);
        }

        public void Clear()
        {
            Records.Clear();
        }
    }
}
