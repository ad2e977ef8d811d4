/*
 * Subtraction node that hands NodeFuncs.Subtract, two floats in and one float out, to its
 * reflected base class; each constructor sets it, whether the node is freshly placed or loaded
 * from XML.
 */
using System;
using NodeGraphControl;
using NodeGraphControl.Xml;

namespace Syriren.NodeGraph.CustomNodes
{
	class SubtractNode : ReflectedNode
	{
        private void SetMyFunc()
        {
            SetFunc(new Func<float, float, float>(NodeFuncs.Subtract));
        }

		public SubtractNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
		{
            SetMyFunc();
		}

        public SubtractNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetMyFunc();
        }
	}
}
