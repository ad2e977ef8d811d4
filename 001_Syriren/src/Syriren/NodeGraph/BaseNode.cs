/*
 * A node of a sub-scene tree (subscenes.xml): its children are entity instances, behaviours and
 * nested sub-scenes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Syriren.Simulation.Databases;

namespace Syriren.NodeGraph
{
    public class BaseNode
    {
        public string Name { get; set; }

        [XmlArrayItem("Entity", typeof(EntityNode)), XmlArrayItem("Behaviour", typeof(BehaviourNode)), XmlArrayItem("SubScene", typeof(SubSceneNode))]
        public List<BaseNode> ChildNodes { get; set; }

        public BaseNode()
        {
            ChildNodes = new List<BaseNode>();
        }
    }
}
