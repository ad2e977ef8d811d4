using System;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    /// <summary>
    /// Packed unsigned vector containing three 10-bit unsigned normalized values and one 2-bit unsigned normalized value, ranging from [0, 1].
    /// </summary>
    [CLSCompliant(false)]
    public struct Rgba1010102
    {
    }


    /// <summary>
    /// Packed vector type containing four 16-bit floating-point values.
    /// </summary>
    public struct HalfVector4
    {
    }
}
