/*
 * Places a 2D view over a world whose sizes come from WorldProperties. The viewport sets the
 * clip-to-screen matrix and, through its aspect, the virtual view size, while a view position and
 * Zoom set the world-to-clip matrix. SetOffset and SetNormalisedOffset turn a wanted view centre
 * into ViewPos and rebuild the matrices, and GetNormalisedOffset and GetDisplayBox read them back.
 * WorldDetail must be set before anything that reads the virtual size runs.
 */
using Microsoft.Xna.Framework;
using Syriren.Simulation.Databases;

namespace DigitalDudeEditor
{
    //---------------------------------------------------------------------------------  
    public class DudeCamera : BasicCamera
    {

        public Vector2 ViewPos { get; set; }
        public Vector2 BaseViewScale { get; set; }
        public float Zoom { get { return m_Zoom;} set { m_Zoom = value;} }
        public float aspect;
        public bool DoParallax { get; set; }

        private WorldProperties _worldDetail;

        // Used to select the virtual size of the camera for a given viewport aspect.
        public Vector2 VirtualOffset
        {
            get
            {
                // A viewport narrower than it is tall counts as portrait, and equal sides choose
                // landscape.
                if (mViewportBox.vSize.X < mViewportBox.vSize.Y)
                    return WorldDetail.PortraitVirtualOffset;
                else
                    return WorldDetail.LandscapeVirtualOffset;
            }
        }
        public Vector2 VirtualSize
        {
            get
            {
                // The height comes from the world properties by orientation, and the width follows
                // the viewport aspect, which is also stored in the public aspect field. Example: a
                // height of 600 on a 1200x800 viewport gives aspect 1.5 and a size of (900, 600).
                float vertRes = mViewportBox.vSize.X < mViewportBox.vSize.Y ? WorldDetail.PortraitVirtualHeight : WorldDetail.LandscapeVirtualHeight;
                // Calculate aspect
                aspect = (mViewportBox.vSize.X / mViewportBox.vSize.Y);
                float horizRes = vertRes * aspect;
                return new Vector2(horizRes, vertRes);
            }
        }

        //---------------------------------------------------------------------------------  
        private float m_Zoom = 1;

        public WorldProperties WorldDetail
        {
            get { return _worldDetail; }
            set { _worldDetail = value; }
        }

        public Vector2 WorldDimensions { get { return WorldDetail.WorldDimensions; } }

        public Vector2 WorldOffset { get { return WorldDetail.WorldOffset; } }

        //---------------------------------------------------------------------------------  
        private DudeCamera(Vector2 viewportdims, bool Ortho)
        {
            // This call reaches the override below, which also rebuilds ClipToScreen. WorldDetail
            // is still null here, so nothing in this constructor may read VirtualSize.
            SetViewport(0, 0, (int)viewportdims.X, (int)viewportdims.Y);
            DoParallax = !Ortho;
            BuildClipToScreen();
            Zoom = 1.0f;
        }
        
        //---------------------------------------------------------------------------------  
        public DudeCamera(Vector2 vDeviceResolution, WorldProperties worlddetail, bool Ortho)
            : this(vDeviceResolution, Ortho)
        {
            WorldDetail = worlddetail;
        }

        //---------------------------------------------------------------------------------  
        private void BuildClipToScreen()
        {
            // Maps clip x from -1..1 to 0..width and flips y, so clip +1 becomes screen row 0.
            // Only the viewport size is used. Example on an 800x600 viewport: clip (0,0) becomes
            // (1,1), then (0.5,0.5), then (0.5,-0.5), then (400,300).
            ClipToScreen = Matrix.CreateTranslation(1f, 1f, 0);
            ClipToScreen *= Matrix.CreateScale(0.5f, 0.5f, 1);
            ClipToScreen *= Matrix.CreateTranslation(0f, -1f, 0);
            ClipToScreen *= Matrix.CreateScale(mViewportBox.vSize.X, mViewportBox.vSize.Y * -1, 1);
        }

        //---------------------------------------------------------------------------------  
        public void BuildWorldToClip(Vector2 viewpos, Vector2 scale)
        {
            BaseViewScale = scale;
            ViewPos = viewpos;

            Matrix viewCentreMat = Matrix.CreateTranslation(viewpos.X, viewpos.Y, 0);

            WorldToCam = viewCentreMat;

            // Clip equals world times 1/(Zoom*scale), so a larger Zoom shows more of the world.
            // Zoom 2 with scale (450, 300) fits 1800x1200 world units.
            float z = 1.0f / Zoom;
            CamToClip = Matrix.CreateScale(z * (1 / scale.X), z * (1 / scale.Y), 1);
        }

        //---------------------------------------------------------------------------------  
        public void BuildCentredWorldToClip(Vector2 viewpos, Vector2 scale)
        {
            BaseViewScale = scale;
            ViewPos = viewpos;

            // After this translation, the world point ViewPos + VirtualSize/2 sits at clip (0,0).
            // With Zoom 1, ViewPos itself lands on clip (-1,-1), which is the bottom-left screen
            // corner.
            viewpos = (-viewpos) + (new Vector2(-VirtualSize.X * 0.5f, -VirtualSize.Y * 0.5f));

            Matrix viewCentreMat = Matrix.CreateTranslation(viewpos.X, viewpos.Y, 0);

            WorldToCam = viewCentreMat;

            float z = 1.0f / Zoom;
            CamToClip = Matrix.CreateScale(z * (1 / scale.X), z * (1 / scale.Y), 1);
        }

        //---------------------------------------------------------------------------------  
        public void BuildWorldToClip()
        {
            this.BuildCentredWorldToClip(ViewPos, new Vector2(VirtualSize.X * 0.5f, VirtualSize.Y * 0.5f));
        }

        //---------------------------------------------------------------------------------  
        public void SetNormalisedOffset(float normpos)
        {
            Vector2 viewOfs = VirtualSize * 0.5f;

            // Only X is interpolated, and Lerp does not clamp. Example: a view width of 900, a
            // world width of 3000 and normpos 0.5 give a centre x of lerp(450, 2550, 0.5) = 1500.
            viewOfs.X = MathHelper.Lerp(viewOfs.X, WorldDimensions.X - viewOfs.X, normpos);

            this.SetOffset(viewOfs);
        }

        //---------------------------------------------------------------------------------  
        public void SetOffset(Vector2 worldPos)
        {
            // worldPos becomes the view centre. Example: a virtual size of (900, 600) and worldPos
            // (1000, 500) give ViewPos (550, 200).
            worldPos.X -= VirtualSize.X * 0.5f;
            worldPos.Y -= VirtualSize.Y * 0.5f;

            ViewPos = worldPos;
            BuildWorldToClip();
        }

        //---------------------------------------------------------------------------------  
        public Vector2 GetNormalisedOffset()
        {
            // The clip origin is the view centre, so a centre of (450, 300) in a 3000x1000 world
            // returns (0.15, 0.3).
            Vector2 offset = Vector2.Transform(Vector2.Zero, this.ClipToWorld);
            return offset / WorldDimensions;
        }

        //---------------------------------------------------------------------------------  
        internal override void SetViewport(int x, int y, int width, int height)
        {
            base.SetViewport(x, y, width, height);
            // ClipToScreen depends on the viewport size, but WorldToClip is not rebuilt here, so a
            // new aspect takes effect only at the next BuildWorldToClip or SetOffset call.
            BuildClipToScreen();
        }

        //---------------------------------------------------------------------------------  
        internal override Box GetDisplayBox()
        {
            Box ret = new Box();
            ret.vPos = Vector2.Transform(Vector2.One * -1, ClipToWorld);
            ret.vSize = Vector2.TransformNormal(Vector2.One * 2, ClipToWorld);
            return ret;
        }

        //---------------------------------------------------------------------------------  
        internal Vector2 CurrentScale
        {
            get
            {
                return new Vector2(Zoom * BaseViewScale.X, Zoom * BaseViewScale.Y);
            }
        }
    }
}
