/*
 * Defines a node-graph node that passes its float input through unchanged while storing it in a
 * named variable of the node context registered under "this". Both constructors bind SetVariable
 * as the node's function and default the variable name; the XML constructor then reads the saved
 * name, which SerializeToXML writes back under the same "Variable" key.
 */
using System.ComponentModel;
using System.Globalization;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Worlds;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;
using NodeGraphControl;


namespace Syriren.NodeGraph.CustomNodes
{
    class SetGeneralPurposeVariableNode : ReflectedNode
    {
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        [ListName("PredefinedNodeVariables")]
        public string Variable { get; set; }

        /// <summary>
        /// When the "this" entry is null nothing is stored, but the value is still returned so the
        /// graph keeps evaluating.
        /// </summary>
        private float SetVariable(float value)
        {
            var callingGei = NodeFuncs.Contexts["this"];
            if (callingGei != null)
                callingGei.nodecontext.SetVar(Variable,value);
            return value;
        }

        private void SetMyFunc()
        {
            Variable = "undefined";
            SetFunc(SetVariable);
        }

        #region xml serialisation

        public SetGeneralPurposeVariableNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        public SetGeneralPurposeVariableNode(NodeGraphControl.Xml.XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            // SetMyFunc resets Variable to "undefined", so it has to run before the saved name is
            // parsed, or that name would be overwritten.
            SetMyFunc();
            Variable = ParseXMLString(p_TreeNode, "Variable");
        }

        public override NodeGraphControl.Xml.XmlTreeNode SerializeToXML(NodeGraphControl.Xml.XmlTreeNode p_Parent)
        {
            var nodeTreeNode = base.SerializeToXML(p_Parent);
            nodeTreeNode.AddParameter("Variable", Variable.ToString(CultureInfo.GetCultureInfo("en-us")));
            return nodeTreeNode;
        }

        #endregion xml serialisation
    }
}
