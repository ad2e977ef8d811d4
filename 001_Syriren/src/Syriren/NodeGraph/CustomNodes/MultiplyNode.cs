/*
 * Reflected graph node bound to NodeFuncs.Multiply over two floats; both constructors, whether
 * placing it at a position or loading it from XML, bind that function after the base constructor
 * has run.
 */
namespace Syriren.NodeGraph.CustomNodes
{
	internal class MultiplyNode : ReflectedNode
	{
		#region Constructors and Destructors

		public MultiplyNode(int p_X, int p_Y, NodeGraphControl.NodeGraphContainer pContainer)
			: base(p_X, p_Y, pContainer)
		{
			this.SetMyFunc();
		}

		public MultiplyNode(
			NodeGraphControl.Xml.XmlTreeNode p_TreeNode, 
			NodeGraphControl.NodeGraphContainer pContainer)
			: base(p_TreeNode, pContainer)
		{
			this.SetMyFunc();
		}
		#endregion

		#region Methods

		private void SetMyFunc()
		{
			this.SetFunc(new System.Func<float, float, float>(NodeFuncs.Multiply));
		}
		#endregion
	}
}
