/*
 * The host program's part for the tests: a renderer on which every texture is 64x64, fonts are read
 * from Data/Screens/Data; it keeps the names of the images drawn.
 */
using System.Collections.Generic;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Fonts;
using TalmeTia.Rendering;

namespace TalmeTia.Tests
{
	class TestRenderer : IPlatformRenderer
	{
		class Texture : IPlatformTexture
		{
			public string Name;
			public Size Size { get { return new Size { Width = 64, Height = 64 }; } }
		}

		public List<string> Drawn = new List<string>();

		public FontData GetFontData(string key)
		{
			// The key names the font file without its extension, read from the Screens project's
			// Data folder.
			return FontData.Load(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Data", "Screens", "Data", key + ".fnt"));
		}
		public void SetSolution(Solution solution) { }
		public IPlatformTexture GetTexture(string name) { return new Texture { Name = name }; }
		public void DrawImage(string textureName, Rectangle dstRectangle, Colour colour) { }
		public void DrawImage(IPlatformTexture texture, Rectangle dstRectangle, Colour colour) { }
		/// <summary>
		/// The cache object is just the texture's name, so DrawCachedImage can cast it back to a
		/// string.
		/// </summary>
		public object CacheImage(IPlatformTexture texture, Rectangle dstRectangle) { return ((Texture)texture).Name; }
		public void DrawCachedImage(object cachedImage, Rectangle renderRectangle, Colour colour) { Drawn.Add((string)cachedImage); }
		public void PushRenderTransform(CompositeTransform transform, float originX, float originY) { }
		public void PopRenderTransform() { }
		public void SetScissorRectangle(Rectangle? rectangle) { }
		public void PushScissorRectangle(Rectangle? rectangle) { }
		public void PopScissorRectangle() { }
		public void BeginFrame(GuiRendererContext context) { }
		public void EndFrame() { }
		public void BeginScreen(GuiRendererContext context, UIElement gameRoot, UIElement screenRoot)
		{
			// Clips the screen to the game root's rectangle; EndScreen pops it, so the two calls
			// must come in pairs.
			context.ScissorStack.Push(gameRoot.LayoutRectangle);
		}
		public void EndScreen(GuiRendererContext context, UIElement gameRoot, UIElement screenRoot)
		{
			context.ScissorStack.Pop();
		}
	}
}
