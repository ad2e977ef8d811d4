/*
 * Maps one sprite element of an atlas XML file to an object through short attribute names. The
 * atlas later rewrites its measures as fractions and fills the ignored Aspect and
 * OriginalDimensions.
 */
using System;

using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Syriren.Renderer.TexureAtlas
{
	[XmlRoot("sprite")]
	public class Sprite
	{
		[XmlAttribute("n")]
		public String Name { get; set; }

		[XmlAttribute("x")]
		public float X { get; set; }

		[XmlAttribute("y")]
		public float Y { get; set; }

		[XmlAttribute("w")]
		public float Width { get; set; }

		[XmlAttribute("h")]
		public float Height { get; set; }

		[XmlAttribute("r")]
		public String Rotation { get; set; }

		[XmlIgnore]
		public bool Rotated
		{
			get
			{
				if (Rotation == null)
					return false;
				// Only the exact, case-sensitive value y marks a rotated sprite; a missing
				// attribute or any other text means not rotated.
				return "y" == Rotation;
			}
		}

		/// <summary>
		/// Normalise takes a trimmed height above zero as the sign that these trim values are
		/// present.
		/// </summary>
		[XmlAttribute("oX")]
		public float TrimedOffsetX { get; set; }

		[XmlAttribute("oY")]
		public float TrimedOffsetY { get; set; }

		[XmlAttribute("oW")]
		public float TrimedWidth { get; set; }

		[XmlAttribute("oH")]
		public float TrimedHeight { get; set; }

		[XmlIgnore]
		public float Aspect { get; set; }

		[XmlIgnore]
		public Vector2 OriginalDimensions
		{
			get;
			set;
		}
	}
}
