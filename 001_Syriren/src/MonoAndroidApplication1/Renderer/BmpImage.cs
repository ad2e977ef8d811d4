/*
 * Loads a bitmap, either from an Android resource or from a file path, and turns it into an OpenGL
 * ES texture. Decoding records the width and height in mImageSize, which outlives the bitmap.
 * CreateGLTexture decodes from TexturePath when no live bitmap is held. InitTexture then uploads
 * it, and the bitmap is recycled. Wrap modes given to SetAddressing are stored, and applied at
 * once if a texture exists or later during InitTexture.
 */
using Syriren.Renderer;
using Syriren.OSSpecific;
using Android.Graphics;
using Android.Content;
using System.IO;
using OpenTK.Graphics.ES11;

namespace MonoAndroidApplication1.Renderer
{
    public class BmpImage
    {

        /// <summary>
        /// Value of TextureId while no GL texture has been generated; SetAddressing and InitTexture
        /// test against it.
        /// </summary>
        public const int Notloaded = -1;

        private Bitmap mBmp;

        private string TexturePath{set; get;}

        public int Width {
            get { return (int)mImageSize[0]; }
        }

        public int Height {
            get { return (int)mImageSize[1]; }
        }

        /// <summary>
        /// Width then height, kept after the bitmap is recycled so Width, Height and GetSize still
        /// answer.
        /// </summary>
        private float[] mImageSize;

        private TextureAddressing mUAddress;
        private TextureAddressing mVAddress;
        private int TextureId{set;get;}

        /// <summary>
        /// Decode options shared by all instances and built on the first construction; InScaled
        /// false keeps the decoded size equal to the source pixels rather than scaling by screen
        /// density.
        /// </summary>
        private static BitmapFactory.Options _opts;

        public BmpImage()
        {
            if (_opts==null)
            {
                _opts = new  BitmapFactory.Options();
                _opts.InScaled = false;
                _opts.InPreferredConfig = Bitmap.Config.Argb8888;
            }

            TextureId  = Notloaded;
        }

        public void SetAddressing(TextureAddressing u, TextureAddressing v)
        {
            mUAddress = u;
            mVAddress = v;

            // With no texture yet, the modes are only stored for InitTexture to apply.
            if (TextureId == Notloaded)
                return;

            GL.BindTexture(All.Texture2D,TextureId);
            GL.TexParameter(All.Texture2D,All.TextureWrapS,ToGlAddressMode(mUAddress));
            GL.TexParameter(All.Texture2D,All.TextureWrapT,ToGlAddressMode(mVAddress));
        }

        public void SetImagePath(string path)
        {
            TexturePath  = path;
        }

        public bool LoadImage(int iResID, Context ctx)
        {
            mBmp = BitmapFactory.DecodeResource(ctx.Resources,iResID,_opts);
            float[] size = GetSizeFromImage();
            mImageSize = new float[]{size[0],size[1]};

            return true;
        }



        private bool LoadImage()
        {

            if (!FileWrapper.Exists(TexturePath))
            {
                Syriren.Utils.Log("Failed to find "+ TexturePath);
                return false;
            }


            using (Stream s = FileWrapper.OpenReadStream(TexturePath))
            {
                Syriren.Utils.Log("Loading.."+TexturePath+"\n");
                mBmp = BitmapFactory.DecodeStream(s,null,_opts);
                float[] size = GetSizeFromImage();
                mImageSize = new float[]{size[0],size[1]};
              
                return true;
            }
            
        }

        private float[] GetSizeFromImage()
        {
            return new float[] {GetImage().Width,GetImage().Height};
        }

        public float[] GetSize()
        {
            return mImageSize;
        }

        public Bitmap GetImage()
	    {
		    return mBmp;
	    }

        public int GetTextureID()
        {
            return TextureId;
        }


        private void RecycleImage()
	    {
		    if (mBmp!=null)
            {
			    mBmp.Recycle();
                mBmp = null;
            }
    		
	    }

        public void CreateGLTexture()
        {

            bool loadedImage = true;

            // A bitmap recycled by an earlier call is decoded again from TexturePath, so each call
            // rebuilds the texture.
            if (mBmp==null||mBmp.IsRecycled)
            {
                loadedImage = LoadImage();
            }

            
            if (loadedImage)
            {
                InitTexture();
                // The pixels now live in GL memory, so the bitmap is freed while the size stays in
                // mImageSize.
                RecycleImage();
            }

        }

       
        public int getTextureID()
        {
            return TextureId;
        }

        private static int ToGlAddressMode(TextureAddressing addr)
        {
            // Clamp maps to ClampToEdge; every other mode becomes Repeat.
            if (addr == TextureAddressing.Clamp)
                return (int)All.ClampToEdge;

            return (int)All.Repeat;
        }

        private void InitTexture()
        {

            Bitmap image = mBmp;

            int[] texNames = new int[1];


            // An existing texture name is deleted before a new one is generated, so recreating
            // does not keep the old texture.
            if (TextureId != Notloaded)
            {
                texNames[0] = TextureId;
                GL.DeleteTextures(1, texNames);
            }


            GL.GenTextures(1, texNames);


            TextureId = texNames[0];

           Syriren.Utils.Log("Texture ID " + TextureId + "\n");

            // Use the name in a glBindTexture call.
            GL.BindTexture(All.Texture2D, TextureId);

            GL.TexParameter(All.Texture2D, All.TextureMinFilter, (int)All.Linear);
            GL.TexParameter(All.Texture2D, All.TextureMagFilter, (int)All.Linear);


            // Runs after the new texture is bound, so the stored wrap modes apply to it.
            SetAddressing(mUAddress, mVAddress);
            GL.TexEnv(All.TextureEnv, All.TextureEnvMode, (int)All.Modulate);


            // Uploads the bitmap as mip level 0 of the bound texture.
            global::Android.Opengl.GLUtils.TexImage2D((int)All.Texture2D, 0, image, 0);
        }
    }
}
