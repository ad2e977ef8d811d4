/*
 * Node graph data that carries a list of floats.
 */
using System.Collections.Generic;
using Syriren.Renderer;
using Syriren;


namespace Syriren.Editor.BehaviourEditor.DataTypes
{
    public class NodeGraphFloatListData : NodeGraphControl.NodeGraphData
    {
        private List<float> m_fValues;
        public List<float> Values
        {
            get
            {
                return m_fValues;
            }
            set
            {
                m_fValues = value;
            }
        }

        /// <summary>
        /// Starts with an empty list; the setter can replace it with another list, including null.
        /// </summary>
        public NodeGraphFloatListData()
        {
            m_fValues = new List<float>();
        }
    }

}
