/*
 * Carries what UpdateLayout needs: a stack whose top is the available rectangle, plus the platform
 * renderer used for texture lookups.
 */
using System.Collections.Generic;
using TalmeTia.Common;
using TalmeTia.Rendering;

namespace TalmeTia.Utilities
{
    public class GuiLayoutContext
    {


        public Stack<Rectangle> RectangleStack
        { get; set; }

        public IPlatformRenderer PlatformRenderer
        { get; set; }
    }
}
