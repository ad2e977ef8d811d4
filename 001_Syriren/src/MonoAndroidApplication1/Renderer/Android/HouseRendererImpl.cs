/*
 * Serves textures and render requests for the house renderer on Android. GetTexture caches one
 * image per requested name and only records its path. GL textures are created later, when
 * LoadTextures runs. RequestRender and RefreshTextures pass through to GLSceneRenderer, so that
 * property must be set before either is called.
 */
using Syriren.Renderer;
using MonoAndroidApplication1.AndroidOS;
using Syriren.Simulation.Databases;
using System.Collections.Generic;

namespace MonoAndroidApplication1.Renderer.Android
{
    class HouseRendererImpl: IHouseRenderer
    {
        public SceneRenderGL GLSceneRenderer {private get;set;} 
        public House.HouseImpl RendererResourceAccessor { private get; set; }
        private Dictionary<string, BmpImage> TextureCache
        {
            get;
            set;
        }

        public bool RunningAsWallpaper
        {
            get;
            private set;
        }

        public HouseRendererImpl(bool runningAsWallpaper)
        {
            TextureCache = new Dictionary<string, BmpImage>();
            RunningAsWallpaper = runningAsWallpaper;
        }
        
        public void RequestRender()
        {
            GLSceneRenderer.RenderRequester.RequestRender();
        }

        /// <summary>
        /// Looks the name up exactly as given, so two spellings of the same file become two cache
        /// entries with separate textures.
        /// </summary>
        public BmpImage GetTexture(string filename)
        {
            BmpImage res = null;

            if (TextureCache.ContainsKey(filename))
            {
                res =TextureCache[filename];
            }
            else
            {
                var fn = System.IO.Path.Combine(Database.DataFilePath, filename);
                //subsitute directory seperator character
                fn = fn.Replace('\\', '/');
                string fullfn = System.IO.Path.Combine(Database.DataFilePath, fn);

                var res2 = new BmpImage();
                res2.SetImagePath(fullfn);
                // The entry is stored under the caller's name, not the combined path, so later
                // calls with the same name hit the cache.
                TextureCache[filename] = res2;
                res = res2;
            }
            return res;
        }
        

        public void RefreshTextures()
        {
            Syriren.Utils.Log("refresh textures");
            GLSceneRenderer.RefreshTextures();
        }

        /// <summary>
        /// Goes over every cached image, including ones added since the last call.
        /// </summary>
        public void LoadTextures(bool bForce)
        {
            foreach (BmpImage b in TextureCache.Values)
            {
                // Without bForce, only images whose texture id is still Notloaded get a texture.
                // With bForce, every cached image is rebuilt.
                if (b.getTextureID() == BmpImage.Notloaded || bForce)
                {
                    b.CreateGLTexture();
                }
            }
        }
    }
}
