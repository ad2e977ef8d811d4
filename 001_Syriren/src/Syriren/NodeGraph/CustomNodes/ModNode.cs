/*
 * Defines two editor graph nodes, each wrapping a two-input float function from NodeFuncs, Mod and
 * Max. Both constructors bind that function, one for a node placed at a position and one for a
 * node loaded from an XML tree node, so either path gives a working node.
 */
using System;
using System.Linq;
using NodeGraphControl;
using NodeGraphControl.Xml;
using System.Xml.Serialization;

namespace Syriren.NodeGraph.CustomNodes
{
	class ModNode : ReflectedNode
	{
		void SetMyFunc()
		{
			SetFunc((Func<float, float, float>)NodeFuncs.Mod);
		}

		public ModNode(int p_X, int p_Y, NodeGraphContainer pContainer)
			: base(p_X, p_Y, pContainer)
		{
			SetMyFunc();
		}

		public ModNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
			: base(p_TreeNode, pContainer)
		{
			SetMyFunc();
		}
	}

	class MaxNode : ReflectedNode
	{
		void SetMyFunc()
		{
			SetFunc((Func<float, float, float>)NodeFuncs.Max);
		}

		public MaxNode(int p_X, int p_Y, NodeGraphContainer pContainer)
			: base(p_X, p_Y, pContainer)
		{
			SetMyFunc();
		}

		public MaxNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
			: base(p_TreeNode, pContainer)
		{
			SetMyFunc();
		}
	}
}
