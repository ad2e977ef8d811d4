/*
 * Adds a graph node that integrates a speed over frame time into a per-entity variable and wraps
 * the result into a bounded range. Each node instance keeps its value in the entity's node context
 * under its own name, so the value persists between frames and between nodes.
 */
using System;
using NodeGraphControl.Xml;
using NodeGraphControl;
using System.Reflection.Emit;
using Syriren.Renderer.GraphicalEntities;

namespace Syriren.NodeGraph.CustomNodes
{
    class AccumulatorNode : ReflectedNode
    {
        private String _myvar = "";
        private static int _rollingcount = 0;
        /// <summary>
        /// Example: bounds 0..10, reset 0, value 9 and speed times frame time 3 give 12, then 0 +
        /// (12 − 10) = 2. The loop repeats for overshoots larger than the range.
        /// </summary>
        private float Accumulate(float speed, float upperbound, float lowerbound, float resetpos)
        {
            GraphicalEntityInstance ent = NodeFuncs.Contexts["this"];
            float cur = ent.nodecontext.GetVar(_myvar);
            cur += speed * NodeFuncs.FrameTime();
            // A reset position on the bound just crossed would never bring the value back, so the
            // value wraps to the other bound instead.
            while (cur > upperbound ||cur < lowerbound)
            {
               if (cur > upperbound)
               {
                   cur = (resetpos < upperbound ? resetpos : lowerbound) + (cur - upperbound);
               }
               else if (cur < lowerbound)
               {
                  cur = (resetpos > lowerbound ? resetpos : upperbound) + (cur - lowerbound);
               }
            }
            ent.nodecontext.SetVar(_myvar, cur);
            return cur; 
        }


        private void SetMyFunc()
        {
            // A static counter shared by every accumulator gives names AccVar0, AccVar1 and so on;
            // both constructors assign a fresh one, so the name depends on creation order.
            _myvar = "AccVar"+(_rollingcount++);
            SetFunc(Accumulate);
        }

        public AccumulatorNode(int p_X, int p_Y, NodeGraphContainer pContainer) :
            base(p_X, p_Y, pContainer)
        {
            SetMyFunc();
        }

        public AccumulatorNode(XmlTreeNode p_TreeNode, NodeGraphContainer pContainer)
            : base(p_TreeNode, pContainer)
        {
            SetMyFunc();
        }

        public override XmlTreeNode SerializeToXML(XmlTreeNode p_Parent)
        {
            return base.SerializeToXML(p_Parent);
        }
    }
}
