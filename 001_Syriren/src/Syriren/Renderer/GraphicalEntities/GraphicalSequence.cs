/*
 * Describes an animation sequence drawn either from one texture strip or from a list of atlas
 * sprites. A non-empty Atlas switches modes: Texture then reads as null and NumFrames as the
 * sprite count, while the stored texture and frame count are kept for when Atlas is cleared. The
 * copy constructor clones every setting and sprite but gives the copy a new guid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Syriren.FakeTypes;
using Syriren.FakeAttributes;

namespace Syriren.Renderer.GraphicalEntities
{
	public class GraphicalSequence
	{
		string _texture;
		int _numFrames;

		[Browsable(false)]
		public Guid guid { get; set; }

		[Editor(typeof(FileSelectTypeEditor), typeof(UITypeEditor))]
		[FileExtension("PNG Files (*.png)|*.png")]
		public string Texture
		{
			get
			{
				if(!IsUsingAtlas)
					return _texture;
				else
					return null;
			}
			set
			{
				_texture = value;
			}
		}

		[Browsable(false)]
		public int TextureWidth { get; set;}

		[Browsable(false)]
		public int TextureHeight{ get; set; }

		public float OffsetX { get; set; }
		public float OffsetY { get; set; }
		public float FrameWidth { get; set; }
		public float FrameHeight { get; set; }
		public int NumFrames
		{
			get
			{
				if(!IsUsingAtlas)
					return _numFrames;
				else
					return Sprites.Count;
			}
			set
			{
				_numFrames = value;
			}
		}
		public float FPS { get; set; }
		public bool FlipHorizontal { get; set; }
		public bool FlipVertical { get; set; }

		public bool IsUsingAtlas
		{
			get { return !String.IsNullOrEmpty(Atlas); }
		}

		[Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
		[ListName(DatabaseLists.AtlasNames)]
		public string Atlas {get; set;}
		public List<AtlasSprite> Sprites { get; set; }

		public GraphicalSequence()
		{
			guid = Guid.NewGuid();
			OffsetX = 0.0f;
			OffsetY = 0.0f;
			FrameWidth = 1.0f;
			FrameHeight = 1.0f;
			NumFrames = 1;
			FPS = 1.0f;
			TextureWidth = TextureHeight = 0;
			FlipHorizontal = false;
			FlipVertical = false;
			Sprites = new List<AtlasSprite>();
		}

		public GraphicalSequence(GraphicalSequence sequence)
		{
			// A fresh guid keeps the copy distinct from its source.
			guid = Guid.NewGuid();
			OffsetX = sequence.OffsetX;
			OffsetY = sequence.OffsetY;
			FrameWidth = sequence.FrameWidth;
			FrameHeight = sequence.FrameHeight;
			// Reads the field, not NumFrames, so the stored frame count survives copying in atlas mode.
			_numFrames = sequence._numFrames;
			FPS = sequence.FPS;
			TextureWidth = sequence.TextureWidth;
			TextureHeight = sequence.TextureHeight;
			FlipHorizontal = sequence.FlipHorizontal;
			FlipVertical = sequence.FlipVertical;
			Atlas = sequence.Atlas != null ? string.Copy(sequence.Atlas) : null;
			// Reads the field, not Texture, so the texture survives copying in atlas mode.
			if (sequence._texture != null)
				_texture = string.Copy(sequence._texture);
			else
				_texture = null;

			Sprites = new List<AtlasSprite>();
			foreach (var i in sequence.Sprites)
			{
				Sprites.Add(new AtlasSprite(i));
			}
		}
	}
}
