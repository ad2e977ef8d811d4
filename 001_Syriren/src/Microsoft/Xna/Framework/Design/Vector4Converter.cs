#region Using Statements
using System;
using System.Linq;
#endregion

namespace Microsoft.Xna.Framework.Design
{
    /// <summary>
    /// Converter class that allows conversion from a Vector4 to/from many other type representations.
    /// </summary>
    public class Vector4Converter : MathTypeConverter
    {
    }
}
