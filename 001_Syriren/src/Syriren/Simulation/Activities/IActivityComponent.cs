/*
 * Contract for one step of an activity: Initialise and Update report Running, Finished or Abort,
 * and every lifecycle call takes a shared ComponentContext. IContentUsingComponent lets a
 * component report whether it uses a given CellContent.
 */
namespace Syriren.Simulation.Activities
{
    using System;
    using Syriren.GUI.Tutorials;
    using Syriren.Simulation.Worlds;
    using Syriren.Simulation.Tasks;

    /// <summary>
    /// Running is 0, so an unset ActivityResult reads as Running.
    /// </summary>
    public enum ActivityResult
    {
        Running = 0,
        Finished = 1,
        Abort = 2,
    }

    public interface IActivityComponent
    {
        string ComponentDescription { get; }
        TimeSpan EstimatedDuration { get; set; }
        ActivityComponentDescription Description { get; set; }
        bool IsInterruptable();

        ActivityResult Initialise(ComponentContext context);
        void Begin(ComponentContext context);

        void End(ComponentContext context);
        void Interrupt(ComponentContext context);
        void Resume(ComponentContext context);
        ActivityResult Update(ComponentContext context);
    }

    interface IContentUsingComponent
    {
        bool IsUsingContent(ComponentContext ctx, CellContent instance);
    }
}
