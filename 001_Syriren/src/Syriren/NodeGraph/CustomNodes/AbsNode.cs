/*
 * Defines a graph node that computes NodeFuncs.Abs on one float. Both constructors attach that
 * function through SetFunc, whether the node is placed at a position or rebuilt from an XML tree
 * node.
 */
using System;
using NodeGraphControl;

namespace Syriren.NodeGraph.CustomNodes
{
    #region Op

    class AbsNode : ReflectedNode
    {
        private void SetMyFunc()
        {
            SetFunc(new Func<float, float>(NodeFuncs.Abs));
        }

		public AbsNode(int p_X, int p_Y, NodeGraphContainer pContainer)
			: base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        public AbsNode(NodeGraphControl.Xml.XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetMyFunc();
        }
    }

    #endregion
}
