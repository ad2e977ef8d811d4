/*
 * Node-graph node that computes NodeFuncs.Add on two floats. Both the position constructor and the
 * XML constructor install that function.
 */
using System;
using NodeGraphControl;

namespace Syriren.NodeGraph.CustomNodes
{
    class AddNode: ReflectedNode
    {
        void SetMyFunc() { SetFunc(new Func<float, float, float>(NodeFuncs.Add)); }
        public AddNode(int p_X, int p_Y, NodeGraphContainer pContainer) : base(p_X, p_Y, pContainer) { SetMyFunc(); }
        public AddNode(NodeGraphControl.Xml.XmlTreeNode p_TreeNode, NodeGraphControl.NodeGraphContainer pContainer) : base(p_TreeNode, pContainer) { SetMyFunc(); }
    }
}
