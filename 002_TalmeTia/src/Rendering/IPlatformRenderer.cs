/*
 * Declares the drawing work the GUI needs from each platform: fonts, textures, images, transforms
 * and scissor clipping, framed by begin and end calls for each frame and each screen.
 */
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Fonts;

namespace TalmeTia.Rendering
{
    // The renderer implementation specific to each platform.
    public interface IPlatformRenderer
    {    
        FontData GetFontData(string key);
        void SetSolution(Solution solution);
        IPlatformTexture GetTexture(string name);
        void DrawImage(string textureName, Rectangle dstRectangle, Colour colour);
        void DrawImage(IPlatformTexture texture, Rectangle dstRectangle, Colour colour);

        /// <summary>
        /// The returned object is opaque here; pass it back to DrawCachedImage to draw it.
        /// </summary>
        object CacheImage(IPlatformTexture texture, TalmeTia.Common.Rectangle dstRectangle);
        void DrawCachedImage(object cachedImage, TalmeTia.Common.Rectangle renderRectangle, TalmeTia.Common.Colour colour);

        void PushRenderTransform(CompositeTransform transform, float originX, float originY);
        void PopRenderTransform();

        void SetScissorRectangle(Rectangle? rectangle);
        /// <summary>
        /// The nullable parameter lets null be passed as the scissor rectangle.
        /// </summary>
        void PushScissorRectangle(Rectangle? rectangle);
        void PopScissorRectangle();

        void BeginFrame(GuiRendererContext context);
        void EndFrame();
        void BeginScreen(GuiRendererContext context, UIElement gameRoot, UIElement screenRoot);
        void EndScreen(GuiRendererContext context, UIElement gameRoot, UIElement screenRoot);
    }
}
