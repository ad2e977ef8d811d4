/*
 * Editor-facing pairing of a script name, picked from the PredefinedNodeContexts list, with a
 * source picked from the GraphicalEntityInstances list.
 */
using Syriren.FakeTypes;
using Syriren.FakeAttributes;

namespace Syriren.Renderer.GraphicalEntities
{
    public class BehaviourInput
    {
        [ListName("PredefinedNodeContexts")]
        [System.ComponentModel.EditorAttribute(typeof(ListTypeEditor), typeof(UITypeEditor))]
        public string ScriptName {
            get;
            set;
        }
        [System.ComponentModel.EditorAttribute(typeof(ListTypeEditor), typeof(UITypeEditor))]
        [ListName("GraphicalEntityInstances")]
        public string Source {
            get;
            set;
        }

        /// <summary>
        /// Produces text such as: Behaviour input (walk) = door.
        /// </summary>
        public override string ToString()
        {
            return "Behaviour input (" + ScriptName + ") = " + Source;
        }
    }
}
