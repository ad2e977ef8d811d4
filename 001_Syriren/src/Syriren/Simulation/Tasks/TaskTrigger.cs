namespace Syriren.Simulation.Tasks
{
    using System;
    using System.Linq;

    /// <summary>
    /// Specifies a number of events which can happen and 'trigger' relevant tasks then when all tasks
    /// leading to the completion of a quest are met...Quest is completed. This is called an Event Response
    /// Game Design Pattern.
    /// 
    /// This is the primary structure used to move from initial states of the game through to more advanced ones
    /// so designing this properly and with care is essential for happy players.
    /// </summary>
    [Flags]
    public enum TaskTrigger
    {
        ItemInstalled = 1 << 0,
        ActivityEnded = 1 << 1,
        ItemPurchased = 1 << 2,
        RentCollected = 1 << 3,
        LevelUp = 1 << 4,
        CharClicked = 1 << 5,
        RoomPurchased = 1 << 6,
        RoomUnlocked = 1 << 7,
        ActivityStarted = 1 << 8,
    }
}
