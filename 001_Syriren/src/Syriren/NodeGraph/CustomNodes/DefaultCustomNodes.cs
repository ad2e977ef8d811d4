/*
 * Defines node-graph nodes used to build SimulationNode data. SimulationGraphNode offers thirteen
 * float inputs, one per NodeData member from position through texture coordinates, and on Process
 * copies each float input into NodeData, or null where the input is not float data, while merging
 * any invalid inputs into the returned result. MinNode, LerpNode and DivideNode each wrap one
 * float function through ReflectedNode.SetFunc. Every node class sets itself up the same way from
 * both constructors, whether placed at a position or loaded from an XML tree node.
 */
using System;
using System.Linq;
using NodeGraphControl.Xml;
using NodeGraphControl;
using Microsoft.Xna.Framework;
using Syriren.Simulation.Behaviours;
using Syriren.Editor.BehaviourEditor.DataTypes;

namespace Syriren.NodeGraph.CustomNodes
{
    public class SimulationGraphNode : NodeGraphNode
    {
        public SimulationNode NodeData { get; private set; }

        public SimulationGraphNode(int p_X, int p_Y, NodeGraphContainer pContainer) 
        : base(p_X, p_Y, pContainer, true, false)
        {
            SetupConnectors();
        }

        /// <summary>
        /// Called from both constructors, so a node loaded from XML also gets a fresh NodeData and
        /// the full connector set.
        /// </summary>
        private void SetupConnectors()
        {
            NodeData = new SimulationNode();
            m_sName = "Output value";

            // Connector indexes 0 to 12 must match the input.Data indexes read in Process.
            AddConnector("Position X", this, ConnectorType.CONNECTOR_INPUT, 0);
            AddConnector("Position Y", this, ConnectorType.CONNECTOR_INPUT, 1);
            AddConnector("Size X", this, ConnectorType.CONNECTOR_INPUT, 2);
            AddConnector("Size Y", this, ConnectorType.CONNECTOR_INPUT, 3);
            AddConnector("Rotation", this, ConnectorType.CONNECTOR_INPUT, 4);
            AddConnector("Red", this, ConnectorType.CONNECTOR_INPUT, 5);
            AddConnector("Green", this, ConnectorType.CONNECTOR_INPUT, 6);
            AddConnector("Blue", this, ConnectorType.CONNECTOR_INPUT, 7);
            AddConnector("Alpha", this, ConnectorType.CONNECTOR_INPUT, 8);
            AddConnector("U0", this, ConnectorType.CONNECTOR_INPUT, 9);
            AddConnector("V0", this, ConnectorType.CONNECTOR_INPUT, 10);
            AddConnector("U size", this, ConnectorType.CONNECTOR_INPUT, 11);
            AddConnector("V size", this, ConnectorType.CONNECTOR_INPUT, 12);

        }

        public SimulationGraphNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer) 
        : base(p_TreeNode, pContainer)
        {
            SetupConnectors();
        }

        /// <summary>
        /// Takes a ref because the NodeData members are nullable float fields; C# does not allow a
        /// property to be passed by ref, so they must stay fields. Any input other than
        /// NodeGraphFloatData, including invalid data, sets the value to null.
        /// </summary>
        private void SetParameter(NodeGraphData data, ref float? value)
        {
            NodeGraphFloatData floatdata = data as NodeGraphFloatData;
            value = floatdata != null ? floatdata.Value : (float?)null;
        }

        public override NodeGraphData Process()
        {
            NodeGraphFloatListData listdata = new NodeGraphFloatListData();
            NodeGraphInvalidData invaliddata = new NodeGraphInvalidData();

            // Indexed by connector, so input.Data must hold at least 13 entries.
            NodeGraphListData input = GetInputData();

            SetParameter(input.Data[0], ref NodeData.PosX);
            SetParameter(input.Data[1], ref NodeData.PosY);
            SetParameter(input.Data[2], ref NodeData.SizeX);
            SetParameter(input.Data[3], ref NodeData.SizeY);
            SetParameter(input.Data[4], ref NodeData.Rotation);
            SetParameter(input.Data[5], ref NodeData.R);
            SetParameter(input.Data[6], ref NodeData.G);
            SetParameter(input.Data[7], ref NodeData.B);
            SetParameter(input.Data[8], ref NodeData.A);
            SetParameter(input.Data[9], ref NodeData.U0);
            SetParameter(input.Data[10], ref NodeData.V0);
            SetParameter(input.Data[11], ref NodeData.USize);
            SetParameter(input.Data[12], ref NodeData.VSize);

            // Invalid inputs are merged into one object so the result carries every failing input,
            // not just the first.
            foreach (NodeGraphData data in input.Data)
            {
                if (data is NodeGraphInvalidData)
                    invaliddata.Merge(data as NodeGraphInvalidData);
            }

            return new NodeGraphTestResultData(listdata, invaliddata);
        }
    }

    class MinNode : ReflectedNode
    {
        /// <summary>
        /// Both constructors call this so the function is set however the node is created.
        /// </summary>
        private void SetMyFunc()
        {
            SetFunc(new Func<float, float, float>(NodeFuncs.Min));
        }

        public MinNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        public MinNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetMyFunc();
        }
    }

    class LerpNode : ReflectedNode
    {
        /// <summary>
        /// MathHelper.Lerp returns x + (y - x) * s, e.g. x 2, y 10, s 0.25 gives 4; s is not
        /// clamped, so s 2 gives 18.
        /// </summary>
        float Lerp(float x, float y, float s)
        {
            return MathHelper.Lerp(x, y, s);
        }

        /// <summary>
        /// Both constructors call this so the three-argument function is set however the node is
        /// created.
        /// </summary>
        private void SetMyFunc()
        {
            SetFunc(new Func<float, float, float, float>(Lerp));
        }

        public LerpNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        public LerpNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetMyFunc();
        }
    }

    class DivideNode : ReflectedNode
    {
        /// <summary>
        /// Set from both constructors, like the other wrapped nodes.
        /// </summary>
        private void SetMyFunc()
        {
            SetFunc(new Func<float, float, float>(NodeFuncs.Divide));
        }

        public DivideNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        public DivideNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetMyFunc();
        }
    }
}
