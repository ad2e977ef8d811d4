/*
 * Axis-aligned float rectangle stored as an origin plus a size. It offers derived edges, point
 * containment, overlap testing and member-wise equality. Right and Bottom are computed from
 * X+Width and Y+Height on each read, so they always follow the public fields.
 */
using System;

namespace TalmeTia.Common
{
    [System.Serializable]
    public struct Rectangle
    {
        public Rectangle(float x, float y, float w, float h)
        {
            this.X = x;
            this.Y = y;
            this.Width = w;
            this.Height = h;
        }

        public float Left { get { return X; } }
        public float Right { get { return X + Width; } }
        public float Top { get { return Y; } }
        public float Bottom { get { return Y + Height; } }

        /// <summary>
        /// This is a half-open test: the left and top edges are inside and the right and bottom
        /// edges are not. For Rectangle(0,0,10,10), the point (0,0) is inside and (10,5) is not.
        /// </summary>
        public bool Contains(Vector point)
        {
            return (point.X >= this.X && point.X < this.X + Width && point.Y >= this.Y && point.Y < this.Y + Height);
        }

        /// <summary>
        /// Unlike Contains, touching edges count as overlap. (0,0,10,10) overlaps (10,0,5,5)
        /// because neither Left &gt; Right nor Right &lt; Left holds.
        /// </summary>
        public bool Overlaps(Rectangle other)
        {
            return !
                (
                (this.Left > other.Right) ||
                (this.Right < other.Left) ||
                (this.Top > other.Bottom) ||
                (this.Bottom < other.Top)
                );
        }

        public override bool Equals(object obj)
        {
            return this == (Rectangle)obj;
        }

        public static bool operator ==(Rectangle a, Rectangle b)
        {
            return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        }
        public static bool operator !=(Rectangle a, Rectangle b)
        {
            return a.X != b.X || a.Y != b.Y || a.Width != b.Width || a.Height != b.Height;
        }

        public float X;
        public float Y;
        public float Width;
        public float Height;
    }
}
