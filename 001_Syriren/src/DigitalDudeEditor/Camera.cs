/*
 * Holds the chain of matrices that maps world positions to clip space and then to screen pixels,
 * plus the viewport and scissor boxes. XNA matrices multiply row vectors, so in a product the left
 * matrix applies first. WorldToClip is WorldToCam then CamToClip, and screen-to-world inverts that
 * chain in reverse order. The derived matrices are recomputed and inverted on every read, so the
 * three stored matrices must be set before any conversion.
 */
using Microsoft.Xna.Framework;

namespace DigitalDudeEditor
{
    //---------------------------------------------------------------------------------
    /// <summary>This is a bounding box, specified in terms of x, y, width and height.
    /// </summary>
    public class Box
    {
        public Box(int X, int Y, int W, int H)
        {
            vPos = new Vector2(X, Y);
            vSize = new Vector2(W, H);
        }
        public Box() 
        {
            vPos = Vector2.Zero;
            vSize = Vector2.Zero;
        }
        public Vector2 vPos { get; set; }
        public Vector2 vSize { get; set; }
    };

    //---------------------------------------------------------------------------------  
    public class BasicCamera
    {
        //---------------------------------------------------------------------------------  
        public Matrix WorldToCam { get; set; }
        public Matrix CamToClip { get; set; }
        public Matrix ClipToScreen { get; set; }
        public Matrix WorldToScreen { get { return WorldToClip * ClipToScreen; } }
        public Matrix WorldToClip { get { return WorldToCam * CamToClip; } }
        public Matrix ClipToWorld { get { return Matrix.Invert(WorldToClip); } }
        public Matrix ScreenToWorld { get { return Matrix.Invert(ClipToScreen) * Matrix.Invert(WorldToClip); } }

        protected Box mViewportBox;
        protected Box mScissorBox;

        //---------------------------------------------------------------------------------  
        /// <summary>Transform a position from screen space to world space.
        /// </summary>
        /// <param name="vScreenPos">Screen space position.</param>
        /// <returns>Position in world space</returns>
        public Vector2 TransformScreenToWorld(Vector2 vScreenPos)
        {
            // Goes from screen to clip first, then from clip to world, which gives the same result
            // as transforming by ScreenToWorld.
            Vector2 vWorldPos = Vector2.Transform(vScreenPos, Matrix.Invert(ClipToScreen));
            vWorldPos = Vector2.Transform(vWorldPos, Matrix.Invert(WorldToClip));
            return vWorldPos;
        }
        virtual internal Box GetDisplayBox() 
        {
            Box ret = new Box();
            // Gives the world rectangle covered by the whole clip square. vPos is where clip
            // corner (-1,-1) lands, and TransformNormal drops the translation, so the clip width
            // of 2 on each axis becomes the world extent.
            ret.vPos = Vector2.Transform(Vector2.One * -1, ClipToWorld);
            ret.vSize = Vector2.TransformNormal(Vector2.One * 2, ClipToWorld);
            return ret;
        }
        //---------------------------------------------------------------------------------  
        virtual internal void SetViewport(int x, int y, int width, int height)
        {
            mViewportBox = new Box(x, y, width, height);
            // The scissor shares the viewport's Box instance until SetScissor replaces it, so
            // changing vPos or vSize through one of them changes the other.
            mScissorBox = mViewportBox;
        }

        public void SetScissor(int x, int y, int width, int height)
        {
            mScissorBox = new Box(x, y, width, height);
        }
        internal Box GetViewportBox()
        {
            return mViewportBox;
        }
        internal Box GetScissorBox()
        {
            return mScissorBox;
        }
    }
}
