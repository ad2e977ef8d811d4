/*
 * Base of every component description that an ActivityComponentDescription holds.
 */
using System;

namespace Syriren.Simulation.Activities.Components
{
    [Serializable]
    public abstract class ComponentDescriptionBase
    {
    }
}
