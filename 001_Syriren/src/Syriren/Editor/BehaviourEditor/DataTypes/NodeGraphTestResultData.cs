/*
 * What the behaviour graph's output node returns: the values it gathered and the errors of its
 * inputs.
 */
namespace Syriren.Editor.BehaviourEditor.DataTypes
{
    public class NodeGraphTestResultData : NodeGraphControl.NodeGraphData
    {
        public NodeGraphFloatListData m_Data;
        public NodeGraphControl.NodeGraphInvalidData m_Errors;

        public NodeGraphTestResultData(NodeGraphFloatListData data, NodeGraphControl.NodeGraphInvalidData errors)
        {
            m_Data = data;
            m_Errors = errors;
        }
    }
}
