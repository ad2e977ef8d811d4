/*
 * Packed-vector struct with no fields; both of its explicitly implemented IPackedVector methods
 * throw an exception whenever they are called.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    public struct Alpha8 : IPackedVector
    {
        void IPackedVector.PackFromVector4(Vector4 vector)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        Vector4 IPackedVector.ToVector4()
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
