/*
 * Stores named float variables for one graph context, used by nodes to keep state across frames;
 * unknown names read as zero.
 */
using System;
using System.Collections.Generic;

namespace Syriren.NodeGraph
{
    public class NodeGraphContext
    {
        private Dictionary<String, float> _vars;

        /// <summary>
        /// The copy gets its own dictionary, so later changes to either context do not affect the
        /// other.
        /// </summary>
        public NodeGraphContext(NodeGraphContext src)
        {
            _vars = new Dictionary<string, float>();
            foreach (KeyValuePair<String, float> kvp in src._vars)
                _vars.Add(String.Copy(kvp.Key), Utils.Clone(kvp.Value));
        }

        public NodeGraphContext()
        {
            _vars = new Dictionary<string, float>();
        }

        public float GetVar(String name)
        {
            float value = 0;
            // TryGetValue leaves value at 0 on a miss, so both branches return 0 for an unknown
            // name.
            if (_vars.TryGetValue(name, out value))
                return value;
            else
                return value;
        }
        public void SetVar(String name, float value)
        {

            if (_vars.ContainsKey(name))
                _vars[name] = value;
            else
                _vars.Add(name, value);
        }

        public void Reset()
        {
            _vars.Clear();
        }

    }
}
