/*
 * A graph node whose function reads a named variable from the node context of the entity
 * registered under "this" in NodeFuncs.Contexts. The name is picked from the
 * PredefinedNodeVariables list and is stored in the "Variable" XML parameter.
 */
using Syriren.FakeTypes;
using System.ComponentModel;
using System.Globalization;
using NodeGraphControl;
using NodeGraphControl.Xml;
using Syriren.Renderer.GraphicalEntities;
using Syriren.FakeAttributes;
using Syriren.NodeGraph;

namespace Syriren.NodeGraph.CustomNodes
{
    internal class GetGeneralPurposeVariableNode : ReflectedNode
    {
        [ListName("PredefinedNodeVariables")]
        [Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
        public string Variable { get; set; }

        float GetVariable()
        {
            var entity = NodeFuncs.Contexts["this"];
            // Without a "this" entity, the node yields 0.
            if (entity != null)
                return entity.nodecontext.GetVar(Variable);
            return 0;
        }

        void SetMyFunc()
        {
            Variable = "undefined";
            SetFunc(GetVariable);
        }

        public GetGeneralPurposeVariableNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        public GetGeneralPurposeVariableNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            // SetMyFunc resets Variable to "undefined", so it must run before the loaded name is
            // assigned, or the saved name would be lost.
            SetMyFunc();
            Variable = ParseXMLString(p_TreeNode, "Variable");
        }
        public override XmlTreeNode SerializeToXML(XmlTreeNode p_Parent)
        {
            XmlTreeNode result = base.SerializeToXML(p_Parent);
            result.AddParameter("Variable", Variable.ToString(CultureInfo.GetCultureInfo("en-us")));
            return result;
        }
    }
}
