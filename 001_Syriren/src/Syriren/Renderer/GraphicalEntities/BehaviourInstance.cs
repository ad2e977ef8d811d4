/*
 * Names a behaviour picked in the editor from the Behaviours list and carries its list of inputs;
 * its text form is the behaviour name.
 */
using System.Collections.Generic;
using Syriren.FakeTypes;
using Syriren.FakeAttributes;
using System.ComponentModel;

namespace Syriren.Renderer.GraphicalEntities
{
    [TypeConverter(typeof(BehaviourInstanceTypeConverter))]
    public class BehaviourInstance
    {
        /// <summary>
        /// Starts with an empty input list, so callers can add to it without a null check.
        /// </summary>
        public BehaviourInstance()
        {
            inputs = new List<BehaviourInput>();
        }

        private string _behaviour;

        [ListName("Behaviours")]
        [System.ComponentModel.EditorAttribute(typeof(ListTypeEditor), typeof(UITypeEditor))]
        public string Behaviour {
            get {
                return _behaviour;
            }
            set {
                _behaviour = value;
            }
        }

        public override string ToString()
        {
            return this.Behaviour;
        }
        public List<BehaviourInput> inputs {
            get;
            set;
        }
    }
}
