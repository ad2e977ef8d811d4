/*
 * Runs simulation activities from a pending queue into a list of executing ones, with per-name
 * start and end times kept in a history. Each Update advances every executing activity, ends or
 * aborts it per its result, and removes the finished ones. Then, if fewer than the maximum are
 * executing, it starts one pending activity or, when the queue is empty, queues a random one.
 * Automatic activities that ended too recently are dropped instead of started. Listeners hear of
 * starts, finishes and aborts through events, and Initialise has to run before any other call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syriren.Simulation.Activities.Scheduling
{
    public class Scheduler : IScheduler
    {
        public delegate void ActivityAbortedDelegate(Activity activity, SchedulerTrigger trigger);
        public delegate void ActivityFinishedDelegate(Activity activity, SchedulerTrigger trigger);
        public delegate void ActivityStartedDelegate(Activity activity, SchedulerTrigger trigger);

        /// <summary>
        /// The trigger changes behaviour: only Automatic records are checked against
        /// MinimumInterval, and only DebugForced finishes skip recording an end time.
        /// </summary>
        public enum SchedulerTrigger
        {
            Automatic, //Triggered randomly by the simulation
            User, //Triggered by the user
            DebugForced, //Triggered by the debug system
            Internal //Started by the simulation itself (an activity restored from a save)
        }


        public event ActivityStartedDelegate ActivityStarted;
        public event ActivityFinishedDelegate ActivityFinished;
        public event ActivityAbortedDelegate ActivityAborted;


        //Activities that are currently running
        private class ActivityExecutionRecord
        {
            public Activity Activity { get; set; }
            public SchedulerTrigger Trigger { get; set; }
            public Activity.ActivityClassType ActivityLength { get; set; }
        }
        /// <summary>
        /// Kept in start order, so GetCurrentActivity returns the earliest one still executing.
        /// </summary>
        private List<ActivityExecutionRecord> ExecutingActivities { get; set; }
        private Queue<ActivityExecutionRecord> PendingActivities { get; set; }


        //Activity execution history
        private class ActivityHistoryRecord
        {
            public DateTime LastStartTime { get; set; }
            public DateTime LastEndTime { get; set; }
        }
        /// <summary>
        /// Keyed by activity name; an entry is created when a record with that name is first
        /// dequeued, and Reset keeps it.
        /// </summary>
        private Dictionary<string, ActivityHistoryRecord> ActivityHistory { get; set; }
        /// <summary>
        /// Caps how many records execute at once; activities are updated in turn on the caller's
        /// thread, so the name counts slots.
        /// </summary>
        private int MaximumConcurrentThreads { get; set; }


        //Reference to Simulator class
        private Simulator Simulator { get; set; }

        /// <summary>
        /// Creates all collections, so nothing else works before this call.
        /// </summary>
        public void Initialise(Simulator simulator, int maximumConcurrentThreads)
        {
            Simulator = simulator;

            PendingActivities = new Queue<ActivityExecutionRecord>();
            ActivityHistory = new Dictionary<string, ActivityHistoryRecord>();
            ExecutingActivities = new List<ActivityExecutionRecord>();
            MaximumConcurrentThreads = maximumConcurrentThreads;
        }


        //Create an activity instance ready for execution
        public Activity CreateActivity(Activity.ActivitySerializationParameters parameters)
        {
            Activity activity = new Activity(Simulator);
            // Null tells callers the activity refused to initialise; every creation path here has
            // to check for it.
            if (activity.Initialise(parameters) == ActivityResult.Abort)
            {
                return null;
            }
            return activity;
        }

        public Activity CreateActivity(ActivityDescription activityDescription,
                                       Activity.ActivityClassType nrg = Activity.ActivityClassType.NotApplicable,
                                       Activity parent = null)
        {
            Activity activity = (parent == null) ? new Activity(Simulator) : new Activity(Simulator, parent);
            if (activity.Initialise(activityDescription, nrg) == ActivityResult.Abort)
            {
                return null;
            }
            return activity;
        }

        private Activity CreateActivity(string activityName, Activity.ActivityClassType nrg = Activity.ActivityClassType.NotApplicable)
        {
            ActivityDescription activityDescription = Simulator.Database.GetActivityByName(activityName);
            // Returns null for an unknown name or for a description without components, and the
            // name-based ScheduleActivity then does nothing.
            if (activityDescription == null || activityDescription.ComponentDescriptions == null)
            {
                return null;
            }
            return CreateActivity(activityDescription, nrg);
        }

        private Activity CreateRandomActivity()
        {
            Activity activity = null;
            if (Simulator.SimulatorDebug.ForceActivity)
            {
                // The forced path passes the description straight through, skipping both the
                // component check and the AllowRandomTrigger filter.
                activity = CreateActivity(Simulator.Database.GetActivityByName(Simulator.SimulatorDebug.ForcedActivity));
            }
            else
            {
                activity = CreateActivity(Simulator.Database.GetRandomActivityName(Simulator.RandomNumberGenerator));
                // A pick that forbids random triggering yields null; Update simply tries a new
                // pick on a later call.
                if (activity != null && !activity.Desc.AllowRandomTrigger)
                {
                    activity = null;
                }
            }
            return activity;
        }


        //Schedule an activity to be run
        public void ScheduleActivity(string activityName,
                                     SchedulerTrigger trigger,
                                     bool abortExisting,
                                     Activity.ActivityClassType nrg)
        {
            //Create it and send it to the queue
            Activity activity = CreateActivity(activityName, nrg);
            if (activity != null)
            {
                ScheduleActivity(activity, trigger, abortExisting);
            }
        }

        public void ScheduleActivity(Activity activity,
                                     SchedulerTrigger trigger,
                                     bool abortExisting)
        {
            // The new record is queued before any abort, and it can start only in a later Update
            // once a slot is free.
            PendingActivities.Enqueue(new ActivityExecutionRecord { Activity = activity, Trigger = trigger });

            //Abort any currently running activities
            if (abortExisting)
            {
                //Let the activity know it is being aborted
                foreach (ActivityExecutionRecord activityRecord in ExecutingActivities)
                {
                    // Each executing activity is told it is aborted, then listeners are notified
                    // with the record's original trigger.
                    activityRecord.Activity.Abort();
                    if (ActivityAborted != null)
                    {
                        ActivityAborted(activityRecord.Activity, activityRecord.Trigger);
                    }
                }
            }
        }

        /// <summary>
        /// Drops pending and executing records without calling End or Abort, and keeps the history,
        /// so minimum intervals still apply afterwards.
        /// </summary>
        public void Reset()
        {
            PendingActivities.Clear();
            ExecutingActivities.Clear();
        }

        public void Update()
        {
            // Removals are collected here because a List cannot change while a foreach walks it.
            List<ActivityExecutionRecord> RecordsToRemove = new List<ActivityExecutionRecord>();

            //Update the currently executing activities
            foreach (ActivityExecutionRecord activityRecord in ExecutingActivities)
            {
                // Set before each activity updates, so code run during that update can read the
                // trigger of the activity in progress; after the loop it holds the last record's
                // trigger.
                CurrentActivityTrigger = activityRecord.Trigger;
                ActivityResult result = activityRecord.Activity.Update();
                switch (result)
                {
                    case ActivityResult.Finished:
                        activityRecord.Activity.End();
                        RecordsToRemove.Add(activityRecord);

                        ActivityHistoryRecord ahr;
                        // Debug-forced runs leave LastEndTime alone, so they do not delay
                        // automatic runs of the same activity.
                        if (activityRecord.Trigger != SchedulerTrigger.DebugForced)
                        {
                            // The entry always exists here, since it is created when the record is
                            // dequeued and before it starts.
                            ahr = ActivityHistory[activityRecord.Activity.Name];
                            ahr.LastEndTime = Simulator.SimulationTime.WorldTime;
                        }

                        if (ActivityFinished != null)
                        {
                            ActivityFinished(activityRecord.Activity, activityRecord.Trigger);
                        }
                        break;

                    case ActivityResult.Abort:
                        activityRecord.Activity.Abort();
                        if (ActivityAborted != null)
                        {
                            ActivityAborted(activityRecord.Activity, activityRecord.Trigger);
                        }
                        break;

                    case ActivityResult.Running:
                    default:
                        break;
                }
            }
            //Remove records for finished activities
            foreach (ActivityExecutionRecord record in RecordsToRemove)
            {
                ExecutingActivities.Remove(record);
            }


            //Execute more activities if there is space for more threads
            int currentRunningThreads = ExecutingActivities.Count;
            int numThreads = MaximumConcurrentThreads - currentRunningThreads;
            if (numThreads > 0)
            {
                if (PendingActivities.Count > 0)
                {
                    ActivityExecutionRecord record = PendingActivities.Dequeue();
                    ActivityHistoryRecord ahr;
                    if (!this.ActivityHistory.TryGetValue(record.Activity.Name, out ahr))
                    {
                        // A new record has a default LastEndTime, so the first automatic run
                        // always passes the interval check.
                        ahr = new Scheduler.ActivityHistoryRecord();
                        this.ActivityHistory[record.Activity.Name] = ahr;
                    }

                    bool execute = true;
                    if (record.Trigger == SchedulerTrigger.Automatic)
                    {
                        TimeSpan intervalSinceLast = Simulator.SimulationTime.WorldTime - ahr.LastEndTime;
                        // Example: an activity that ended 5 minutes of world time ago, with a
                        // minimum interval of 10 minutes, is rejected.
                        if (intervalSinceLast < record.Activity.Desc.MinimumInterval)
                        {
                            // The record is already dequeued, so a rejected activity is dropped
                            // rather than retried.
                            execute = false;
                        }
                    }

                    if (execute)
                    {
                        record.Activity.Begin(Simulator.SimulationTime);

                        //Add to the executing list
                        ExecutingActivities.Add(record);

                        ActivityHistory[record.Activity.Name].LastStartTime = Simulator.SimulationTime.WorldTime;

                        if (ActivityStarted != null)
                        {
                            ActivityStarted(record.Activity, record.Trigger);
                        }
                    }
                }
                else
                {
                    //Schedule a new random activity for later
                    Activity scheduled = CreateRandomActivity();
                    // A random activity is queued only when a slot is free and nothing is pending,
                    // so it can start no earlier than the next Update.
                    if (scheduled != null)
                    {
                        SchedulerTrigger trigger = Simulator.SimulatorDebug.ForceActivity
                                                       ? SchedulerTrigger.DebugForced
                                                       : SchedulerTrigger.Automatic;
                        ScheduleActivity(scheduled, trigger, false);
                    }
                }
            }
        }

        public Activity GetCurrentActivity()
        {
            if (ExecutingActivities.Any())
            {
                return ExecutingActivities[0].Activity;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Read by activities during their update to learn how they were started.
        /// </summary>
        public SchedulerTrigger CurrentActivityTrigger { get; private set; }
    }
}
