/*
 * Two graph nodes that each hand a function to the ReflectedNode base through SetFunc.
 * SetInstanceVariableNode looks up a graphical entity instance in NodeFuncs.Contexts by its
 * Context key. Depending on Variable, it writes the incoming float into the instance's runtime
 * position, rotation or size, or for some choices returns a value read from the instance instead,
 * and always returns a float onward. InstancePosNode returns the horizontal position of the
 * instance named by its Instance property. Both kinds of constructor call SetMyFunc first, so the
 * delegate and defaults exist before any saved settings are applied.
 */
using System.ComponentModel;
using System.Globalization;

using NodeGraphControl;
using NodeGraphControl.Xml;

using Microsoft.Xna.Framework;
using Syriren;
using Syriren.FakeTypes;
using Syriren.FakeAttributes;
using Syriren.Renderer.GraphicalEntities;
using Microsoft.Xna.Framework.Graphics;

using Syriren.NodeGraph;

namespace Syriren.NodeGraph.CustomNodes
{
    #region SetInstanceVariable

    // Node that sets instance variable
    class SetInstanceVariableNode : ReflectedNode
    {
        /// <summary>
        /// Context is the key used to index NodeFuncs.Contexts in both SetInstanceVariable and
        /// GetInstanceVariable; the attributes attach ListTypeEditor as its editor.
        /// </summary>
        [ListName("PredefinedNodeContexts")]
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        public string Context { get; set; }
        /// <summary>
        /// Chooses the switch branch in both SetInstanceVariable and GetInstanceVariable; SetMyFunc
        /// sets it to PosX.
        /// </summary>
        public InstanceVariables Variable { get; set; }

        // Normal constructor
        public SetInstanceVariableNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        // XML constructor
        public SetInstanceVariableNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            // SetMyFunc must run before the two reads below, otherwise its defaults ("input1",
            // PosX) would overwrite the saved values.
            SetMyFunc();
            Context = ParseXMLString(p_TreeNode, "Context");
            Variable = ParseXMLEnum<InstanceVariables>(p_TreeNode, "Variable");
        }

        public override NodeGraphControl.Xml.XmlTreeNode SerializeToXML(NodeGraphControl.Xml.XmlTreeNode p_Parent)
        {
            var xmlNode = base.SerializeToXML(p_Parent);
            // The parameter names here must match the ones the XML constructor reads back.
            xmlNode.AddParameter("Variable", Variable.ToString(CultureInfo.GetCultureInfo("en-us")));
            xmlNode.AddParameter("Context", Context.ToString(CultureInfo.GetCultureInfo("en-us")));
            return xmlNode;
        }

        // What to do when we run the node
        private float SetInstanceVariable(float value)
        {
            GraphicalEntityInstance instance = NodeFuncs.Contexts[Context];
            // When the entry is null, nothing is written and the input value is returned
            // unchanged.
            if (instance != null)
            {
                switch (Variable)
                {
                    case InstanceVariables.PosX:
                        instance.RuntimeLocation.X = value;
                        break;
                    case InstanceVariables.PosY:
                        instance.RuntimeLocation.Y = value;
                        break;
                    // These cases write nothing; the returned value is replaced with one read from
                    // the instance, so the input is dropped.
                    case InstanceVariables.EditorPosX:
                        value = instance.Location.X;
                        break;   
                    case InstanceVariables.EditorPosY:
                        value = instance.Location.Y;
                        break;
                    case InstanceVariables.Rotation:
                        instance.RuntimeRotation = value;
                        break;
                    case InstanceVariables.EditorRotation:
                        value = instance.Rotation;
                        break;
                    case InstanceVariables.SizeX:
                        // Size is rebuilt as a new Vector2 that keeps the other component, e.g.
                        // Size (4,6) with value 10 becomes (10,6).
                        instance.Size = new Vector2(value, instance.Size.Y);
                        break;
                    case InstanceVariables.SizeY:
                        instance.Size = new Vector2(instance.Size.X, value);
                        break;
                }
            }
            // Returning the value lets the node pass it on down the graph.
            return value;
        }

        // Should return the correct instance variable
        protected float GetInstanceVariable()
        {
            // Same lookup as SetInstanceVariable, but here every case reads and nothing is
            // written.
            GraphicalEntityInstance instance = NodeFuncs.Contexts[Context];
            if (instance != null)
            {
                switch (Variable)
                {
                    case InstanceVariables.PosX:
                        return instance.RuntimeLocation.X;
                    case InstanceVariables.PosY:
                        return instance.RuntimeLocation.Y;
                    case InstanceVariables.EditorPosX:
                        return instance.Location.X;
                    case InstanceVariables.EditorPosY:
                        return instance.Location.Y;
                    case InstanceVariables.Rotation:
                        return instance.RuntimeRotation;
                    case InstanceVariables.EditorRotation:
                        return instance.Rotation;
                    case InstanceVariables.SizeX:
                        return instance.Size.X;
                    case InstanceVariables.SizeY:
                        return instance.Size.Y;
                }
            }
            // Reached when the instance is null or Variable matches no case.
            return 0.0f;
        }

        // Helper function - to share between normal and XML-based constructor
        protected virtual void SetMyFunc()
        {
            Context = "input1";
            Variable = InstanceVariables.PosX;
            // Registers SetInstanceVariable as the function the base node runs, so each run is a
            // write, not a read.
            SetFunc(SetInstanceVariable);
        }

        // Instance variables the node can work on
        public enum InstanceVariables
        {
            PosX, PosY, EditorPosX, EditorPosY, Rotation, EditorRotation, SizeX, SizeY
        }
    }

    #endregion
    #region InstancePos
    // Node that returns x position of an instance
    class InstancePosNode : ReflectedNode
    {
        
        [ListName("GraphicalEntityInstances")]
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        public string Instance { get; set; }
        // what to do when run

        private float InstanceXPos()
        {
            // Only the X component of the position is returned.
            return NodeFuncs.GetPosition(Instance).X;
        }
        // Helper function - to share between normal and XML-based constructor
        private void SetMyFunc()
        {
            SetFunc(InstanceXPos);
        }

        // Normal constructor
        public InstancePosNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            // Without this call no function would be registered for the node to run.
            SetMyFunc();
        }

        // XML constructor
        public InstancePosNode (XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetMyFunc();
            Instance = ParseXMLString(p_TreeNode, "Instance");
        }

        public override XmlTreeNode SerializeToXML(XmlTreeNode p_Parent)
        {
            var xmlNode = base.SerializeToXML(p_Parent);
            // A node whose instance is not chosen yet saves none and reloads with none.
            if (Instance != null)
                xmlNode.AddParameter("Instance", Instance);
            return xmlNode;
        }
    }
    #endregion
}
