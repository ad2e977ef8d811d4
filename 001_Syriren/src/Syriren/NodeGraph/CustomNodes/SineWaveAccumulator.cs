/*
 * Provides a graph node that outputs a sine wave whose phase carries over between evaluations. The
 * phase is stored in the node context of the entity held under the "this" context, keyed by a
 * variable name unique to each node, so each entity and each node keep separate phases.
 */
using System;
using NodeGraphControl;
using NodeGraphControl.Xml;

namespace Syriren.NodeGraph.CustomNodes
{
    /// <summary>
    /// This node generates oscillating sin waves, every time it is called it will continue the oscillation using this instances variable
    /// </summary>
    class SineWaveAccumulator : ReflectedNode
    {
        private const float TwoPi = 2 * (float)Math.PI;
        private string _myvar = "";
        /// <summary>
        /// Shared counter that gives each constructed node, including ones loaded from XML, its own
        /// variable name.
        /// </summary>
        private static int _rollingcount = 0;

        private float SineWave(float period, float amplitude)
        {
            Renderer.GraphicalEntities.GraphicalEntityInstance gei = NodeFuncs.Contexts["this"];
            float localvar = gei.nodecontext.GetVar(_myvar);
            
            // Phase is counted in cycles: a period of 2 with a frame time of 0.5 adds 0.25, and
            // sin(0.25*2π) gives the full amplitude.
            localvar += NodeFuncs.FrameTime() * (1f / period);
            // A single subtraction keeps the phase within one cycle only while a frame advances it
            // by less than a full period.
            if (localvar > 1f)
            {
                localvar -= 1f;
            }

           gei.nodecontext.SetVar(_myvar, localvar);
            return (float)Math.Sin(localvar * TwoPi) * amplitude;
        }

        private void SetMyFunc()
        {
            _myvar = "SinAccVar" + (_rollingcount++);
            SetFunc(new Func<float, float, float>(this.SineWave));
        }
        
        public SineWaveAccumulator(int p_X, int p_Y, NodeGraphControl.NodeGraphContainer pContainer)
            : base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        public SineWaveAccumulator(XmlTreeNode p_TreeNode, NodeGraphControl.NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetMyFunc();
        }
    }
}
