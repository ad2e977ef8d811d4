/*
 * A node that reuses the set-variable node's context and variable fields but binds its function to
 * GetInstanceVariable. Its defaults are the context "input1" and the PosX variable.
 */
using NodeGraphControl;
using NodeGraphControl.Xml;

namespace Syriren.NodeGraph.CustomNodes
{
    class GetInstanceVariableNode : SetInstanceVariableNode
    {
        protected override void SetMyFunc()
        {
            Context = "input1";
            Variable = InstanceVariables.PosX;
            SetFunc(GetInstanceVariable);
        }

        public GetInstanceVariableNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            // Runs after the base constructor, so the getter replaces whatever function the base
            // bound.
            SetFunc(GetInstanceVariable);
        }

        public GetInstanceVariableNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetFunc(GetInstanceVariable);
        }
    }
}
