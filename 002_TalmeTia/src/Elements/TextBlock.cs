/*
 * Draws its Text with a bitmap font, wrapped and aligned inside its layout rectangle.
 */
using System;
using TalmeTia.Common;
using TalmeTia.Fonts;
using TalmeTia.Loaders;
using TalmeTia.Rendering;

namespace TalmeTia.Elements
{
	[Serializable]
	public class TextBlock : UIElement, IDrawCacher
	{
		/// <summary>
		/// Text is a dependency property, so a binding string handed to SetTextFromString can drive
		/// it; the font settings below are plain fields.
		/// </summary>
		public static readonly DependencyProperty TextProperty
			= DependencyProperty.Register("Text", typeof(String), typeof(TextBlock));

		public String Text
		{
			get { return (String)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public String FontFamily;
		public float FontSize;
		public FontRenderer.FontWeight FontWeight;

		[NonSerialized]
		FontRenderer Renderer;

		public override void SetDefaults()
		{
			base.SetDefaults();

			Text = null;
			FontFamily = "Arial";
			FontSize = 12.0f;
			FontWeight = FontRenderer.FontWeight.Normal;
		}

		public void SetTextFromString(String str)
		{
			// When ParseBinding returns true the string is not stored as the text; otherwise the
			// literal string becomes the text.
			if (!XamlStringParseHelpers.ParseBinding(str, this, TextProperty))
			{
				Text = str;
			}
		}

		public void SetFontFamilyFromString(String str)
		{
			FontFamily = str;
		}

		public void SetFontSizeFromString(String str)
		{
			FontSize = XamlStringParseHelpers.ParseFloat(str, FontSize);
		}

		public void SetFontWeightFromString(String str)
		{
			FontWeight = XamlStringParseHelpers.ParseEnum<FontRenderer.FontWeight>(str, FontWeight);
		}

		public override void Draw(GuiRendererContext context)
		{
			if (Renderer == null)
			{
				Renderer = new FontRenderer();
				Renderer.Initialise(FontFamily, FontSize, FontWeight);
			}
			Colour c = Foreground;
			// The foreground alpha is scaled by the opacity on top of the context's stack, e.g. an
			// alpha of 1.0 under an opacity of 0.5 draws at 0.5.
			c.A *= context.OpacityStack.Peek();
			Renderer.DrawString(context, Text, LayoutRectangle, c, HorizontalAlignment, VerticalAlignment);
		}

		public void ResetDrawCache()
		{
			// Draw creates the renderer, so before the first Draw there is no cache to reset.
			if (Renderer != null)
			{
				Renderer.ResetDrawCache();
			}
		}
	}
}
