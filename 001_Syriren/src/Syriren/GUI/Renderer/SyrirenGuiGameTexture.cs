/*
 * Implements the platform texture interface with only a settable size and holds no texture data.
 */
using TalmeTia.Rendering;
using TalmeTia.Common;

namespace Syriren.GUI.Renderer
{
    public class SyrirenGuiGameTexture : IPlatformTexture
    {
        #region IPlatformTexture Members


        public Size Size
        {
            get;
            set;
        }

        #endregion

    }
}
