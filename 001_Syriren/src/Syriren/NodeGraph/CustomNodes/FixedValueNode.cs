/*
 * A graph node whose function always returns its stored Value. Both constructors register
 * ConstantValue through SetFunc, and the XML constructor then reads Value from the "Value"
 * parameter that SerializeToXML writes.
 */
using NodeGraphControl;
using NodeGraphControl.Xml;
using System.Globalization;

namespace Syriren.NodeGraph.CustomNodes
{
    internal class FixedValueNode : ReflectedNode
    {
        public float Value { get; set; }

        float ConstantValue()
        {
            return Value;
        }

        void SetMyFunc()
        {
            SetFunc(ConstantValue);
        }

        public FixedValueNode(int p_X, int p_Y, NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        public FixedValueNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetMyFunc();
            Value = ParseXMLfloat(p_TreeNode, "Value");
        }
        public override XmlTreeNode SerializeToXML(XmlTreeNode p_Parent)
        {
            XmlTreeNode result = base.SerializeToXML(p_Parent);
            // en-US formatting makes the saved text independent of the machine's culture.
            result.AddParameter("Value", Value.ToString(CultureInfo.GetCultureInfo("en-us")));
            return result;
        }
    }
}
