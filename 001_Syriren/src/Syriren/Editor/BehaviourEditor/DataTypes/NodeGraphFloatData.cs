/*
 * Holds one float for the behaviour graph. It is set through the constructor, and Value reads or
 * replaces it.
 */
using System.Xml.Serialization;

using NodeGraphControl;

namespace Syriren.Editor.BehaviourEditor.DataTypes
{
    public class NodeGraphFloatData : NodeGraphData
    {
        private float m_fValue;
        public float Value
        {
            get { return m_fValue; }
            set { m_fValue = value; }
        }

        public NodeGraphFloatData(float p_Value)
        {
            m_fValue = p_Value;
        }
    }
}
