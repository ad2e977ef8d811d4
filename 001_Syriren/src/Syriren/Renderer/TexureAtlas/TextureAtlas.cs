/*
 * Reads an atlas XML document whose root gives the image path and pixel size and whose sprite
 * elements are first captured raw. Load deserializes the root, then Fixup turns each raw element
 * into a Sprite indexed by name. Normalise can then optionally turn the pixel measures into
 * fractions of the atlas, after which lookups go through GetSprite.
 */
using System;

using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Syriren.Renderer.TexureAtlas
{
	[XmlRoot("TextureAtlas")]
	public class TextureAtlas
	{
		[XmlAttribute("imagePath")]
		public String ImagePath{set; get;}

		[XmlAttribute("width")]
		public int Width { set; get; }

		[XmlAttribute("height")]
		public int Height { set; get; }

		[XmlAnyElement("sprite")]
		public XmlNode[] RawSprites { get; set; }


		[XmlIgnore]
		public Dictionary<String, Sprite> Sprites { get; private set; }

		/// <summary>
		/// Used to fix the loaded sprites by doing the fixup.
		/// </summary>
		public void Fixup()
		{
			Fixup(true);
		}

		public void Fixup(bool normalise)
		{
			XmlSerializer spriteSerializer = new XmlSerializer(typeof(Sprite));

			Sprites = new Dictionary<String, Sprite>();

			for (int i = 0; i < RawSprites.Length; i++)
			{
				using (StringReader raw = new StringReader(RawSprites[i].OuterXml))
				{
					Sprite sprite = spriteSerializer.Deserialize(XmlReader.Create(raw)) as Sprite;
					// Dictionary.Add throws on a duplicate or null sprite name.
					if (null != sprite)
						Sprites.Add(sprite.Name, sprite);
				}
			}

			// The raw elements are consumed here, so a second call to Fixup throws
			// NullReferenceException.
			RawSprites = null;
			if(normalise)
				Normalise();
		}

		public Sprite GetSprite(String name)
		{
			Sprite sprite;
			if (Sprites.TryGetValue(name, out sprite))
				return sprite;
				
			// An unknown name gives null rather than an exception, but a null name throws
			// ArgumentNullException.
			return null;
		}

		/// <summary>
		/// Values are rewritten in place, so calling this a second time divides them again.
		/// </summary>
		public void Normalise()
		{
			foreach (Sprite sprite in Sprites.Values)
			{
				if (sprite.TrimedHeight > 0f)
				{
					float tx, ty, tw, th;
					float w, h;
					tx = sprite.TrimedOffsetX;
					ty = sprite.TrimedOffsetY;
					tw = sprite.TrimedWidth;
					th = sprite.TrimedHeight;
					w = sprite.Width;
					h = sprite.Height;

					//
					// Fixup some stuff. 
					// 
					sprite.Aspect = th / tw;


					sprite.OriginalDimensions = new Vector2(tw, th);
					if (sprite.Rotated)
					{
						// The swap lines w and h up with the untrimmed tw and th for a rotated
						// sprite before the ratios are taken.
						Utils.Swap(ref w, ref h);
						sprite.Aspect = th / tw;
					}

					//
					// Trim values
					sprite.TrimedOffsetX = tx / tw;
					sprite.TrimedWidth = w / tw;
					sprite.TrimedHeight = h / th;
					// Example with tx 2, ty 3, tw 20, th 40, w 16, h 30, not rotated: Aspect is 2,
					// offset X is 0.1, width is 0.8, height is 0.75, and offset Y is (40-33)/40 =
					// 0.175, the gap left below the sprite.
					sprite.TrimedOffsetY = (th - (h + ty)) / th;
				}
				else
				{
					sprite.TrimedWidth = 1f;
					sprite.TrimedHeight = 1f;
					sprite.Aspect = sprite.Height / sprite.Width;
					sprite.OriginalDimensions = new Vector2(sprite.Width, sprite.Height);
					if (sprite.Rotated)
					{
						sprite.OriginalDimensions = new Vector2(sprite.Height, sprite.Width);
						sprite.Aspect = sprite.Width / sprite.Height;
					}
				}

				//
				//Extract
				sprite.X = sprite.X / Width;
				sprite.Y = sprite.Y / Height;
				sprite.Width = sprite.Width / Width;
				sprite.Height = sprite.Height / Height;
			}
		}

		public static TextureAtlas Load(Stream stream)
		{
			return Load(stream, true);
		}

		public static TextureAtlas Load(Stream stream, bool normalise)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(TextureAtlas));
			TextureAtlas atlas = serializer.Deserialize(stream) as TextureAtlas;
			atlas.Fixup(normalise);
			return atlas;
		}
	}

}
