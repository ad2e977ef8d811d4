/*
 * Base of the behaviour graph nodes that wrap a float function: SetFunc gives the node one input
 * connector per parameter of the function, named after it, and one output after them; Process
 * evaluates the linked inputs and calls the function with them.
 */
using System;
using System.Globalization;
using System.Reflection;
using NodeGraphControl;
using NodeGraphControl.Xml;
using Syriren.Editor.BehaviourEditor.DataTypes;

namespace Syriren.NodeGraph
{
    public class ReflectedNode : NodeGraphNode
    {
        private Delegate m_Func;

        public ReflectedNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer, true, true)
        {
        }

        public ReflectedNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
        }

        /// <summary>
        /// Replaces the function and the connectors of an earlier call.
        /// </summary>
        protected void SetFunc(Delegate func)
        {
            m_Func = func;
            Connectors.Clear();
            ParameterInfo[] parameters = func.Method.GetParameters();
            for (int i = 0; i < parameters.Length; i++)
            {
                AddConnector(parameters[i].Name, this, ConnectorType.CONNECTOR_INPUT, i);
            }
            AddConnector("Result", this, ConnectorType.CONNECTOR_OUTPUT, parameters.Length);
        }

        public override NodeGraphData Process()
        {
            NodeGraphListData inputs = GetInputData();
            var invalid = new NodeGraphInvalidData();
            var args = new object[inputs.Data.Count];
            bool valid = true;
            for (int i = 0; i < args.Length; i++)
            {
                var value = inputs.Data[i] as NodeGraphFloatData;
                if (value != null)
                {
                    args[i] = value.Value;
                    continue;
                }
                valid = false;
                var error = inputs.Data[i] as NodeGraphInvalidData;
                invalid.Merge(error ?? new NodeGraphInvalidData(this, "Input " + i + " is not a float"));
            }
            if (!valid)
            {
                return invalid;
            }
            return new NodeGraphFloatData((float)m_Func.DynamicInvoke(args));
        }

        protected float ParseXMLfloat(XmlTreeNode p_TreeNode, string p_Name)
        {
            return float.Parse(p_TreeNode.GetParameter(p_Name), CultureInfo.InvariantCulture);
        }

        protected string ParseXMLString(XmlTreeNode p_TreeNode, string p_Name)
        {
            return p_TreeNode.GetParameter(p_Name);
        }

        protected T ParseXMLEnum<T>(XmlTreeNode p_TreeNode, string p_Name)
        {
            return (T)Enum.Parse(typeof(T), p_TreeNode.GetParameter(p_Name));
        }
    }
}
