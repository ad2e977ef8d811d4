using System;

namespace Syriren.Simulation.Activities.Components
{
    /// <summary>
    /// Base of every component description that an ActivityComponentDescription holds.
    /// </summary>
    [Serializable]
    public abstract class ComponentDescriptionBase
    {
    }
}
