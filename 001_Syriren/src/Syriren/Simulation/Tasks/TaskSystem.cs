/*
 * Awards one-time rewards when game events meet task conditions. Each On handler first records its
 * event in SystemContext, then calls DoTasks with the matching trigger. DoTasks checks every
 * definition whose Trigger shares a bit with that trigger and is not yet complete. OnTaskCompleted
 * marks the task complete, credits coins or dollars to the simulator's finance data, and raises
 * TaskCompleted. SetContextData must run before Init and before any handler, because all of them
 * dereference SystemContext. Init then creates one task context per definition title, and titles
 * serve as the keys everywhere.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syriren.Simulation.Tasks
{
    /// <summary>
    /// The TaskSystem deals with the attainment of conditions that give XP and Money level incentives. 'Tasks'
    /// are defined in the 'TaskDefinitions' table and are evaluated when certain events are triggered (as 
    /// defined in the table). The results of the tasks are held in the task system context.
    /// </summary>
    public class TaskSystem
    {
        /// <summary>
        /// This is the simulator object that the task is operating in
        /// </summary>
        private Simulator mSim;
        /// <summary>
        /// This holds per-task completion flags and the last recorded events. It stays unset until
        /// SetContextData is called.
        /// </summary>
        public TaskSystemContext SystemContext { get; set; }
        public TaskDefinitions TaskDefinitions { get; set; }

        /// <summary>
        /// Raised once for each task that completes, after its reward has been credited.
        /// </summary>
        public event System.EventHandler<TaskCompleteArgs> TaskCompleted;
        //********************************************************
        public class TaskCompleteArgs : EventArgs
        {
            public TaskDefinition CompletedTaskDefinition { get; set; }
        }

        //*******************************
        public TaskSystem(Simulator sim)
        {
            this.mSim=sim;
            // Definitions are built here in a fixed order, and DoTasks evaluates them in that
            // order.
            TaskDefinitions=new TaskDefinitions(sim);
        }
        /// <summary>
        /// Set/update context data
        /// </summary>
        /// <param name="systemctx"></param>
        public void SetContextData(TaskSystemContext systemctx)
        {
            // Replaces the whole context, so the completion flags and event records come from the
            // new object from now on.
            this.SystemContext = systemctx;
        }
        /// <summary>
        /// Checks for completion of name specific task
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsTaskComplete(string id)
        {
            // The id is a task title, because Init creates task contexts keyed by
            // TaskDefinition.Title.
            TaskContext tctx=SystemContext.TaskContexts.GetTaskContext(id);
            return tctx.Complete;
        }
        /// <summary>
        /// Evaluates data e.g during daily update
        /// </summary>
        /// <param name="elapsedTime"></param>
        public void Work(float elapsedTime)
        {
            this.UpdateContext(elapsedTime);
            foreach(TaskDefinition td in this.TaskDefinitions.Tasks)
            {
            }
            
        }
        private void UpdateContext(float elapsedTime)
        { 
            
        }

        /// <summary>
        /// Records the activity as ended at the given time, then checks the ActivityEnded tasks
        /// such as "Skip", "Use the bog" and "2nd class".
        /// </summary>
        public void OnUseItem(Activities.Activity activity, DateTime time)
        {
            SystemContext.OnActivityEnd(activity, time);
            DoTasks(TaskTrigger.ActivityEnded);
        }

        public void OnCollectRent(int amount, DateTime time)
        {
            // The rent is recorded first so that GetLastRent in the conditions sees it. For
            // example, 120 meets "Rent collector #1" (at least 100) but not #2 (at least 500).
            SystemContext.OnCollectRent(amount, time);
            DoTasks(TaskTrigger.RentCollected);
        }

        public void OnItemDelivered(Worlds.Room room, Databases.RoomTemplate.ContentSlot slot)
        {
            // The slot, target room and target item are updated before the tasks run, so
            // room-based conditions such as "Red room" see the new item.
            SystemContext.UpdateSlot(room, slot);
            SystemContext.SetTargetRoom(room);
            SystemContext.SetTargetItem(room, slot);
            DoTasks(TaskTrigger.ItemInstalled);
        }
        /// <summary>
        /// A definition matches when its Trigger flags share any bit with the given trigger, so one
        /// definition can react to several events.
        /// </summary>
        private void DoTasks(TaskTrigger trigger)
        {
            foreach (TaskDefinition td in TaskDefinitions.Tasks)
            {
                if ((td.Trigger & trigger) != 0)
                {
                    TaskContext taskctx = SystemContext.TaskContexts.GetTaskContext(td.Title);
                    // A completed task is skipped and its condition is not evaluated again, so
                    // each reward is paid at most once per context. DependantTask is not checked
                    // here; only IsVisible reads it.
                    if (!taskctx.Complete)
                    {
                        if (td.Condition(this.SystemContext))
                        {
                            OnTaskCompleted(td, taskctx);
                        }
                    }
                }
            }
        }

        private void OnTaskCompleted(TaskDefinition taskDefinition, TaskContext taskctx)
        {
            // Complete is set before paying out and before raising the event, so handlers already
            // see the task as complete.
            taskctx.Complete = true;
            var finance = mSim.CurrentGameData.FinanceData;
            // Tokens credit NumCoins. Any other currency credits NumDollars.
            if (taskDefinition.RewardCurrency == Worlds.WorldContentDescription.TypeOfCurrency.Tokens)
                finance.NumCoins += taskDefinition.RewardQuantity;
            else
                finance.NumDollars += taskDefinition.RewardQuantity;
            // The event is raised only when it has subscribers.
            if (TaskCompleted != null)
                TaskCompleted(this, new TaskCompleteArgs() { CompletedTaskDefinition = taskDefinition });
        }

        public void OnLevelUp(CharacterProperties.LevelType levelType, int newvalue, DateTime time)
        {
            // The level-up is recorded first so that GetLastLevelUp in the conditions returns this
            // one.
            SystemContext.OnLevelUp(levelType, newvalue, time);
            DoTasks(TaskTrigger.LevelUp);
        }

        public void OnRoomPurchase(Worlds.Room room, int amount)
        {
            SystemContext.SetTargetRoom(room);
            // A room purchase is always recorded as Cash at the simulator's current world time,
            // after the target room is set.
            SystemContext.OnPurchase(amount, Worlds.WorldContentDescription.TypeOfCurrency.Cash, mSim.SimulationTime.WorldTime);
            DoTasks(TaskTrigger.RoomPurchased);
        }

        public void OnItemPurchased(Worlds.Room room, Databases.RoomTemplate.ContentSlot slot, Worlds.WorldContentDescription.TypeOfCurrency currency, int amount)
        {
            // The purchase is recorded with its currency so that "Insert coin" can check whether
            // Tokens were used.
            SystemContext.OnPurchase(amount, currency, mSim.SimulationTime.WorldTime);
            DoTasks(TaskTrigger.ItemPurchased);
        }

        public void OnRoomUnlocked(Worlds.Room room)
        {
            SystemContext.OnRoomUnlocked(room, mSim.SimulationTime.WorldTime);
            DoTasks(TaskTrigger.RoomUnlocked);
        }

        /// <summary>
        /// SystemContext.Init runs first, then one task context is created for each definition
        /// title so that later GetTaskContext lookups by title find an entry.
        /// </summary>
        public void Init()
        {
            SystemContext.Init(mSim);
            foreach (TaskDefinition td in TaskDefinitions.Tasks)
            {
                SystemContext.TaskContexts.CreateTaskContext(td.Title);
            }
        }

        public void OnAcceptActivity(Activities.Activity activity, DateTime time)
        {
            SystemContext.OnActivityStart(activity, time);
            DoTasks(TaskTrigger.ActivityStarted);
        }


        /// <summary>
        /// A task is visible when it has no dependency or when the task it depends on is complete.
        /// For example, "Reach level 4 experience" stays hidden until "Reach level 2 experience"
        /// completes.
        /// </summary>
        public bool IsVisible(string title)
        {
            TaskDefinition td = this.TaskDefinitions.GetTaskDefinition(title);
            string depTask = td.DependantTask;
            
            if (string.IsNullOrEmpty(depTask))
            {
                return true;
            }
            TaskContext task = SystemContext.TaskContexts.GetTaskContext(depTask);
            return task.Complete;
        }
    }
    /// <summary>
    /// Defines all tasks
    /// </summary>
    public class TaskDefinitions
    {
        /// <summary>
        /// This is the simulator object that the task is operating in
        /// </summary>
        private Simulator mSim;
        /// <summary>
        /// The readonly keyword fixes only the list reference; the list contents can still change.
        /// The order of entries is the order in which DoTasks evaluates the tasks and pays their
        /// rewards.
        /// </summary>
        public readonly List<TaskDefinition> Tasks = new List<TaskDefinition>();
        /// <summary>
        /// Creates default details
        /// </summary>
        /// <param name="sim"></param>
        public TaskDefinitions(Simulator sim)
        {
            // The conditions built in Init read mSim when they are evaluated, not when they are
            // built.
            this.mSim = sim;
            Init();
        }
        /// <summary>
        /// All the task definitions are entered 
        /// </summary>
        private void Init()
        {
            TaskDefinition[] task = new TaskDefinition[]
            {
                new TaskDefinition()
                {
                    Title = "Red room",
                    Trigger = TaskTrigger.ItemInstalled,
                    Description = "Put 3 red things in a single room",
                    RewardQuantity = 1000,
                    RewardCurrency = Syriren.Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Cash,
                    Condition =(TaskSystemContext x)=>
                    {
                        // TargetRoom is the room last set through SetTargetRoom, which
                        // OnItemDelivered does before raising ItemInstalled.
                        RoomProperties rp=x.TargetRoom;
                        List<SlotProperties> slots = rp.GetSlots();
                        // Counts the slots in the room whose content keywords contain "red". Three
                        // or more such items complete the task.
                        int n = slots.Count(item => item.GetContentDetail(mSim).Keywords.Contains("red") );
                        return (n >=3);
                    }
                },
 
                new TaskDefinition()
                {
                    Title = "Reach level 2 experience",
                    Trigger = TaskTrigger.LevelUp,
                    RewardQuantity = 1,
                    RewardCurrency = Syriren.Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Tokens,
                    Condition = (TaskSystemContext x) =>
                    {
                        // Level stays 0 unless the last level-up was for experience. For example,
                        // a last level-up of intelligence to 5 leaves level at 0, so the test
                        // fails.
                        int level = 0;
                        CharacterProperties.LevelRecord lr = x.CharacterProperties.GetLastLevelUp();
                        if (lr.type == CharacterProperties.LevelType.eXperience)
                        {
                            level = lr.level;
                        }
                        // Level above 1 means the character reached level 2 or higher.
                        return (level > 1);
                    }
                },
                new TaskDefinition()
                {
                    Title = "Reach level 4 experience",
                    Trigger = TaskTrigger.LevelUp,
                    RewardQuantity = 1,
                    RewardCurrency = Syriren.Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Tokens,
                    DependantTask="Reach level 2 experience",
                    Condition = (TaskSystemContext x) =>
                    {
                        int level = 0;
                        CharacterProperties.LevelRecord lr = x.CharacterProperties.GetLastLevelUp();
                        if (lr.type == CharacterProperties.LevelType.eXperience)
                        {
                            level = lr.level;
                        }
                        // Level above 3 means level 4 or higher, and only for experience
                        // level-ups.
                        return (level > 3);
                    }
                },
                new TaskDefinition()
                { 
                    Title="Reach level 3 intelligence",
                    Trigger = TaskTrigger.LevelUp,
                    RewardQuantity=500,
                    RewardCurrency=Syriren.Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Cash,
                    Condition=(TaskSystemContext x)=>
                        {
                        int level = 0;
                        CharacterProperties.LevelRecord lr = x.CharacterProperties.GetLastLevelUp();
                        if (lr.type == CharacterProperties.LevelType.Intelligence)
                        {
                            level = lr.level;
                        }
                        // Level above 2 means intelligence level 3 or higher. Experience level-ups
                        // leave level at 0.
                        return (level > 2);
                        }
                },
                new TaskDefinition()
                { 
                    Title="Rent collector #1",
                    Trigger=TaskTrigger.RentCollected,
                    Description="Collect $100 or more in a single rent.",
                    RewardQuantity=50,
                    RewardCurrency=Syriren.Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Cash,
                    Condition=(x)=>
                        {
                            TaskSystemContext.TransactionRecord tr=x.GetLastRent();
                         // Only the single most recent rent is tested, not a running total.
                         return (tr.Amount >=100);
                        }
                },
                new TaskDefinition()
                { 
                    Title="Rent collector #2",
                    Trigger=TaskTrigger.RentCollected,
                    Description="Collect $500 or more in a single rent.",
                    DependantTask="Rent collector #1",
                    RewardQuantity=250,
                    RewardCurrency=Syriren.Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Cash,
                    Condition=(x)=>
                        {
                            TaskSystemContext.TransactionRecord tr=x.GetLastRent();
                         // The most recent rent must be at least 500. For example, 499 fails and
                         // 500 passes.
                         return (tr.Amount >=500);
                        }
                },
                new TaskDefinition()
                { 
                    Title="Insert coin",
                    Trigger=TaskTrigger.ItemPurchased,
                    Description="Purchase an item with coins.",
                    Condition=(x)=>
                        {
                            TaskSystemContext.TransactionRecord tr=x.GetLastPurchase();
                            // Completes on any purchase paid in Tokens, whatever the amount.
                            return (tr.CurrencyType==Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Tokens);
                        }
                },
                new TaskDefinition()
                { 
                    Title="Skip",
                    Trigger=TaskTrigger.ActivityEnded,
                    Description="Skip a lengthy activity.",
                    RewardQuantity=1,
                    RewardCurrency=Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Tokens,
                    Condition=(x)=>
                        {
                            TaskSystemContext.ActivityRecord ar=x.GetLastActivity();
                            // Both parts must hold: the activity was of the Long class and it was
                            // skipped.
                            return (ar.ActivityClassType==Simulation.Activities.Activity.ActivityClassType.Long && ar.WasSkipped);
                        }
                },
                new TaskDefinition()
                { 
                    Title="Use the bog",
                    Trigger=TaskTrigger.ActivityEnded,
                    Description="hot hot hot hot hot hot hot hot hot hot hot hot hot hot hot hot hot hot",
                    RewardQuantity=1,
                    RewardCurrency=Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Tokens,
                    Condition=(x)=>
                        {
                            TaskSystemContext.ActivityRecord ar=x.GetLastActivity();
                            // Passes when any keyword of the activity's content equals "toilet"
                            // exactly.
                            return (ar.GetContentDescription(mSim).Keywords.Exists(str=>str=="toilet"));
                        }
                },
                new TaskDefinition()
                { 
                    Title="Luxury convienience",
                    Trigger=TaskTrigger.ItemInstalled,
                    Description="Build the finest bathroom imaginable!\n(Build a 3 star wallpaper, bath, sink and toilet in the same room)",
                    RewardQuantity=2000,
                    RewardCurrency=Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Cash,
                    Condition=(x)=>
                        {
                            RoomProperties rp=x.TargetRoom;
                            
                            List<SlotProperties> slots=rp.GetSlots();
                            // Each test passes when at least one slot has a 3-star item with that
                            // keyword. Because the tests are independent, one item with both
                            // "sink" and "bath" keywords satisfies both.
                            bool sink=slots.Count( item=>(item.GetContentDetail(mSim).Keywords.Contains("sink") && (item.GetContentDetail(mSim).StarRating==3))) >0;
                            bool bath=slots.Count( item=>(item.GetContentDetail(mSim).Keywords.Contains("bath") && (item.GetContentDetail(mSim).StarRating==3))) >0;
                            bool toilet=slots.Count( item=>(item.GetContentDetail(mSim).Keywords.Contains("toilet") && (item.GetContentDetail(mSim).StarRating==3))) >0;
                            // The wallpaper is found by its Wallpaper slot rather than by keyword.
                            bool wallpaper=slots.Count( item=>(item.Slot==Databases.RoomTemplate.ContentSlot.Wallpaper && (item.GetContentDetail(mSim).StarRating==3) ) )>0;
                            // All four 3-star parts must be in the same target room.
                            return ((wallpaper && sink) && (bath && toilet));                         
                        }
                        
                },
                 new TaskDefinition()
                { 
                    Title="2nd class",
                    Description="Use a 2 star item for a medium length of time.",
                    Trigger=TaskTrigger.ActivityEnded,
                    RewardQuantity=1,
                    RewardCurrency=Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Tokens,
                    Condition=(x)=>
                        {
                            TaskSystemContext.ActivityRecord ar=x.GetLastActivity();
                            // The activity must be of the Medium class and its content must be
                            // rated exactly 2 stars.
                            bool med=ar.ActivityClassType==Simulation.Activities.Activity.ActivityClassType.Medium;
                            bool star=(ar.GetContentDescription(mSim).StarRating==2);
                            return (star && med);
                        }

                },
                
               

           


                };
            Tasks.AddRange(task);
        }
        public TaskDefinition GetTaskDefinition( string title)
        {
            // Returns the first definition with this exact title, or null when none matches.
            return this.Tasks.Find(x => x.Title == title);
        }


    } 
}
