/*
 * Draws text with a bitmap font whose glyph metrics and per-character textures are fetched from
 * the platform renderer by a key built from family, size and weight. DrawString loads the font
 * data lazily, wraps the message into lines by measuring it with ProcessString, and aligns the
 * block and each line inside the target rectangle. It then records one cached draw call per glyph.
 * These draw calls are reused while the message and rectangle stay the same, and ResetDrawCache
 * only drops the platform images so they are recreated on the next draw. Initialise must run
 * before drawing, because it creates the lookup and cache lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalmeTia.Common;
using TalmeTia.Rendering;

namespace TalmeTia.Fonts
{
	[Serializable()]
	public class FontRenderer
	{
		public enum FontWeight
		{
			Normal,
			Bold,
			Italic
		}

		private class CachedDrawCall
		{
			public IPlatformTexture Texture
			{
				get;
				set;
			}

			public Rectangle Rectangle
			{
				get;
				set;
			}

			public Colour Colour
			{
				get;
				set;
			}

			public object CachedImage
			{
				get;
				set;
			}

		}


		#region properties

		/// <summary>
		/// The name of the font eg. arial
		/// </summary>
		private string Family
		{
			get;
			set;
		}

		/// <summary>
		/// The size of the font (in points)
		/// </summary>
		private float Size
		{
			get;
			set;
		}

		/// <summary>
		/// Font weight
		/// </summary>
		private FontWeight Weight
		{
			get;
			set;
		}

		/// <summary>
		/// Maps characters to textures for rendering
		/// </summary>
		private FontData FontData { get; set; }

		/// <summary>
		/// Array of textures that contain the character set.
		/// </summary>
		private IPlatformTexture[] Textures
		{
			get;
			set;
		}

		/// <summary>
		/// Maps character id's to textures.
		/// </summary>
		private Dictionary<int, IPlatformTexture> TextureLookup
		{
			get;
			set;
		}

		/// <summary>
		/// Used to cache draw calls for the processed string.
		/// </summary>
		private List<CachedDrawCall> DrawCallCache
		{
			get;
			set;
		}

		/// <summary>
		/// The cached string. If this is equal to the next message
		/// to be drawn the draw cache is used.
		/// </summary>
		private string CachedMessage
		{
			get;
			set;
		}

		/// <summary>
		/// The cached target rectangle
		/// </summary>
		private Rectangle CachedRectangle
		{
			get;
			set;
		}

		/// <summary>
		/// This list is shared by every renderer, so characters missing from any font collect in
		/// one list without duplicates.
		/// </summary>
		private static List<char> MissingCharacters
		{
			get;
			set;
		}

		public static string CreateFontKey(string family, float size, FontWeight weight)
		{
			// Example: family arial, size 12.5 and Bold give arial12_5Bold when the size prints
			// with a '.' decimal point.
			return family + size.ToString().Replace('.', '_') + weight;
		}

		#endregion

		public void Initialise(string fontFamily, float fontSize, FontWeight weight)
		{
			Family = fontFamily;
			Size = fontSize;
			Weight = weight;
			TextureLookup = new Dictionary<int, IPlatformTexture>();
			DrawCallCache = new List<CachedDrawCall>();
			if (MissingCharacters == null)
			{
				MissingCharacters = new List<char>();
			}
		}

		/// <summary>
		/// Processes a string and calls an action to allow rendering
		/// </summary>
		/// <param name="message"></param>
		public void ProcessString(string message, Action<FontData.Char, Rectangle/*dst*/, Rectangle/*src*/> action)
		{
			Rectangle src = new Rectangle();
			Rectangle dst = new Rectangle();
			// X starts at the outline width, and each glyph advances by kerning plus XAdvance plus
			// the outline again. With outline 1, XAdvance 10 and kerning -1, the second glyph
			// starts at 11.
			float currentX = FontData.info.Outline;
			float currentY = 0;

			for (int i = 0; i < message.Length; i++)
			{
				char current = message[i];

				FontData.Char fontChar = FontData.GetCharacter(current);

				//Characters missing from the font are drawn as spaces and recorded.
				if (fontChar == null)
				{
					fontChar = FontData.GetCharacter(' ');
					if (!MissingCharacters.Contains(current))
					{
						MissingCharacters.Add(current);
					}
				}

				//Find kerning for string
				int kerning = 0;
				// Kerning is looked up against the next character, so the last character gets
				// none.
				if (i < message.Length - 1)
				{
					char next = message[i + 1];
					kerning = FontData.GetKerning(current, next);
				}

				dst.X = currentX + fontChar.XOffset;
				dst.Y = currentY + fontChar.YOffset;
				dst.Width = fontChar.Width;
				dst.Height = fontChar.Height;

				src.X = fontChar.X;
				src.Y = fontChar.Y;
				src.Width = fontChar.Width;
				src.Height = fontChar.Height;

				// dst is relative to the string's origin; callers add their own offset.
				action(fontChar, dst, src);

				currentX += (kerning + fontChar.XAdvance) + (FontData.info.Outline);
			}
		}

		private void DrawCachedString(GuiRendererContext context, Colour colour)
		{
			foreach (var cachedItem in DrawCallCache)
			{
				if (cachedItem.CachedImage == null)
				{
					cachedItem.CachedImage = context.PlatformRenderer.CacheImage(cachedItem.Texture, cachedItem.Rectangle);
				}
				// The colour passed in is used rather than the one stored in the cached call, so
				// changing only the colour does not rebuild the layout.
				context.PlatformRenderer.DrawCachedImage(cachedItem.CachedImage, cachedItem.Rectangle, colour);
			}
		}

		private bool TryDrawCachedString(GuiRendererContext context, string message, TalmeTia.Common.Rectangle targetRectangle, Colour colour)
		{
			// Only the text and the target rectangle form the cache key; alignment and colour are
			// not compared.
			if (string.Compare(message, CachedMessage) == 0 && targetRectangle == CachedRectangle)
			{
				DrawCachedString(context, colour);
				return true;
			}
			return false;
		}

		public void ResetDrawCache()
		{
			
			foreach (var item in DrawCallCache)
			{
				// Layout and textures are kept, and each image is recreated through CacheImage on
				// the next DrawCachedString.
				item.CachedImage = null;
			}
		}

		public void DrawString(GuiRendererContext context, string message, TalmeTia.Common.Rectangle targetRectangle, Colour colour, TalmeTia.Elements.UIElement.HorizontalAlignmentType horizontalAlignment, TalmeTia.Elements.UIElement.VerticalAlignmentType verticalAlignmentType)
		{
			if (message == null)
			{
				return;
			}

			if (FontData == null)
			{
				// If no font is found, FontData stays null, so nothing is drawn and the lookup is
				// tried again on the next call.
				FontData = context.PlatformRenderer.GetFontData(CreateFontKey(Family, Size, Weight));
			}

			if (FontData == null)
			{
				return;
			}

			if (!TryDrawCachedString(context, message, targetRectangle, colour))
			{

				float x = 0;
				float y = 0;

				DrawCallCache.Clear();

				#region Cache textures for bitmap font.
				// The space is cached too: a character missing from the font is drawn as one.
				foreach (char c in message + " ")
				{
					int charKey = c;
					if (!TextureLookup.ContainsKey(charKey))
					{
						// Textures are keyed by character code, e.g. 'A' is fetched as key/65.png,
						// and each is requested only once per renderer.
						TextureLookup[c] = context.PlatformRenderer.GetTexture(CreateFontKey(Family, Size, Weight) + "/" + charKey.ToString() + ".png");
					}
				}
				#endregion

				#region split message into different lines
				string[] words = message.Split(new char[] { ' ' });
				List<string> lines = new List<string>();
				string currentLine = "";
				foreach (string word in words)
				{

					float maxX = 0;
					float maxY = 0;
					ProcessString(currentLine + word, delegate(FontData.Char c, Rectangle dst, Rectangle src)
					{
						maxX = System.Math.Max(maxX, dst.X + dst.Width);
						maxY = System.Math.Max(maxY, dst.Y + dst.Height);
					});

					// The candidate line includes the next word. Once it reaches the width, the
					// current line is closed and the word starts a new one, so a word wider than
					// the rectangle still gets a line of its own.
					if (maxX >= targetRectangle.Width)
					{
						if (!string.IsNullOrEmpty(currentLine))
						{
							lines.Add(currentLine.Trim());
						}

						currentLine = word + " ";
					}
					else
					{
						currentLine = (currentLine + word + " ");
					}
				}

				if (currentLine.Length > 0)
				{
					lines.Add(currentLine.Trim());
				}
				#endregion

				#region Align text
				// Example: two lines with LineHeight 20 in a rectangle at Y 0 with height 100
				// centre at y = 50 - 20 = 30.
				float totalHeight = lines.Count * FontData.common.LineHeight;

				//Align vertically
				switch (verticalAlignmentType)
				{
					case TalmeTia.Elements.UIElement.VerticalAlignmentType.Top:
						y = targetRectangle.Y;
						break;
					case TalmeTia.Elements.UIElement.VerticalAlignmentType.Bottom:
						y = targetRectangle.Y + targetRectangle.Height - totalHeight;
						break;
					case TalmeTia.Elements.UIElement.VerticalAlignmentType.Center:
						y = targetRectangle.Y + (targetRectangle.Height / 2) - (totalHeight / 2);
						break;
					default:
						y = targetRectangle.Y;
						break;
				}
				#endregion

				#region Render text line by line
				foreach (var line in lines)
				{
					float maxX = 0;
					float maxY = 0;
					ProcessString(line, delegate(FontData.Char c, Rectangle dst, Rectangle src)
					{
						maxX = System.Math.Max(maxX, dst.X + dst.Width);
						maxY = System.Math.Max(maxY, dst.Y + dst.Height);
					});


					switch (horizontalAlignment)
					{
						case TalmeTia.Elements.UIElement.HorizontalAlignmentType.Left:
							x = targetRectangle.X;
							break;
						case TalmeTia.Elements.UIElement.HorizontalAlignmentType.Right:
							// Each line is measured again, so right and centre alignment use that
							// line's own width.
							x = targetRectangle.X + targetRectangle.Width - maxX;
							break;
						case TalmeTia.Elements.UIElement.HorizontalAlignmentType.Center:
							x = targetRectangle.X + ((targetRectangle.Width - maxX) / 2);
							break;
						default:
							x = targetRectangle.X;
							break;
					}

					ProcessString(line,
					delegate(FontData.Char c, Rectangle dst, Rectangle src)
					{
						//Alter destination rectangle to draw text.
						dst.X += x;
						dst.Y += y;

						// Textures are looked up by glyph ID, which has to equal the character
						// code used as the texture key. A missing character resolves to the space
						// glyph, whose texture was cached above.
						DrawCallCache.Add(new CachedDrawCall()
						{
							Texture = TextureLookup[c.ID],
							Rectangle = dst,
							Colour = colour
						});
					});

					y += FontData.common.LineHeight;
				}

				// The cache key is stored only after the whole layout is built, and then the new
				// calls are drawn.
				CachedMessage = message;
				CachedRectangle = targetRectangle;

				DrawCachedString(context, colour);
				#endregion

			}
		}
	}

}
