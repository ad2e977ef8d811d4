/*
 * Advances a frame counter through a GraphicalSequence at the sequence's FPS and, when the whole
 * frame number changes or an update is forced, rebuilds the matrices that map unit sprite space
 * into texture coordinates. Frames come either from a uniform grid of fractional-size cells inside
 * one texture, or from named sprites in a texture atlas looked up through the Database. Atlas
 * sprites can be packed rotated and trimmed, which sets a quarter-turn matrix and
 * LogicalSpriteToPhysical. Initialise must supply the Database before atlas or texture lookups
 * run, and SetSequence resets all frame and matrix state before switching sequences.
 */
using System;
using System.Linq;
using Syriren.Simulation.Databases;
using Syriren.Renderer.TexureAtlas;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.Renderer;

namespace Syriren.Renderer.GraphicalEntities
{
    public class TextureAnimator
    {
        private Database mDB { get; set; }
        public GraphicalSequence Sequence { get; private set; }

        /// <summary>
        /// Caller-supplied transform applied first in the composite built at the end of Update;
        /// Reset returns it to identity.
        /// </summary>
        public Matrix TextureMatrix;
        public Matrix SpriteToTexture;
        public Matrix LogicalSpriteToPhysical; //  after rotation and trimming 
        private float CurrentFrame { get; set; }

        /// <summary>
        /// Reset sets -1 so the first Update always counts as a frame change: frame (int)0 differs
        /// from -1.
        /// </summary>
        private int LastFrame{ get; set; }
        private bool RotateCW { get; set; }
        /// <summary>
        /// Height over width of the current frame, refreshed only when Update rebuilds the
        /// matrices.
        /// </summary>
        private float _aspect;

        public GraphicalEntity Entity { get; set; }

        public void Initialise(Database db)
        {
            mDB = db;
            Reset();
        }

        public void Initialise(Database db, GraphicalSequence seq)
        {
            Initialise(db);
            Sequence = seq;
        }

        public void SetSequence(GraphicalSequence seq)
        {
            Reset();
            Sequence = seq;
        }

        public void Reset()
        {
            TextureMatrix = Matrix.Identity;
            SpriteToTexture = Matrix.Identity;
            LogicalSpriteToPhysical = Matrix.Identity;
            CurrentFrame = 0;
            LastFrame = -1;
            RotateCW = false;
        }

        /// <summary>
        /// Shallows the copy.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns></returns>
        public static TextureAnimator ShallowCopy(TextureAnimator source)
        {
            // Matrix is a struct, so the matrices are copied, while Sequence, Entity and the
            // Database are shared with the source.
            return (TextureAnimator)source.MemberwiseClone();
        }

        /// <summary>
        /// Gets the aspect.
        /// </summary>
        /// <returns></returns>
        public float GetAspect()
        {
            return _aspect;
        }

        /// <summary>
        /// Updates the specified delta.
        /// </summary>
        /// <param name="delta">The delta.</param>
        /// <param name="forceUpdate">if set to <c>true</c> [force update].</param>
        public void Update(float delta, bool forceUpdate = false)
        {
            if (Sequence == null)
                return;

            // Time still advances when forceUpdate is set; the flag only forces the rebuild when
            // the whole frame number is unchanged.
            if (!IncrementFrameTime(delta) && !forceUpdate)
                return;

            // update matricies
            if (Sequence.IsUsingAtlas)
            {
                UpdateAtlas(delta);
            }
            else
            {
                SubImageAnimation(delta);
            }

            if ((Sequence.FlipHorizontal || Sequence.FlipVertical))
            {
                float X = Sequence.FlipHorizontal ? -1 : 1;
                float Y = Sequence.FlipVertical ? -1 : 1;
                Matrix Scale = Matrix.CreateScale(X, Y, 1.0f);
                Matrix Centre = Matrix.CreateTranslation(-0.5f, -0.5f, 0);
                // Conjugating the scale by the centring translation mirrors about (0.5, 0.5) in
                // unit space: with a horizontal flip, x = 0 goes to -0.5, then 0.5, then 1.
                LogicalSpriteToPhysical = LogicalSpriteToPhysical * Centre * Scale * Matrix.Invert(Centre);
            }

            // Add to composite
            SpriteToTexture = TextureMatrix * GetSequenceMatrix() * SpriteToTexture;
        }

        private void SubImageAnimation(float delta)
        {
            if (Sequence.FrameWidth <= 0 || Sequence.FrameHeight <= 0)
                return;

            RotateCW = false;

            int iframe = (int)CurrentFrame;

            // Hack to work around advanced profile requirement on xbox
            // caused by non implicit casts within modulus.
            int hframes = (int)Math.Round((1.0f / Sequence.FrameWidth), MidpointRounding.AwayFromZero);
            // Guards a FrameWidth above 2, which rounds to zero frames per row and would divide by
            // zero below.
            hframes = Math.Max(hframes, 1);

            // Frames run left to right, then wrap to the next row: with FrameWidth 0.25 (4 per
            // row), frame 6 is column 2, row 1, giving x = OffsetX + 0.5 and y = OffsetY +
            // FrameHeight.
            float xlocation = Sequence.OffsetX + ((iframe % hframes) * Sequence.FrameWidth);
            float ylocation = Sequence.OffsetY + ((iframe / hframes) * Sequence.FrameHeight);

            SpriteToTexture = Matrix.CreateScale(Sequence.FrameWidth, Sequence.FrameHeight, 1.0f);
            SpriteToTexture = SpriteToTexture * Matrix.CreateTranslation(xlocation, ylocation, 0);

            _aspect = Sequence.FrameHeight / Sequence.FrameWidth;

            LogicalSpriteToPhysical = Matrix.Identity;
        }

        /// <summary>
        /// Increments the frame time.
        /// </summary>
        /// <param name="delta">The delta.</param>
        /// <returns>True if the frame has changed</returns>
        private bool IncrementFrameTime(float delta)
        {
            this.CurrentFrame += Sequence.FPS * delta;
            // Wraps the fractional frame into [0, NumFrames); Max keeps a zero frame count from
            // producing NaN. Example: 3.9 plus 10 FPS × 0.25 s is 6.4, and with 5 frames it wraps
            // to 1.4, frame 1.
            this.CurrentFrame %= Math.Max(Sequence.NumFrames, 1);
            
            if (LastFrame != (int)CurrentFrame)
            {
                LastFrame = (int)CurrentFrame;
                return true;
            }
            return false;
        }

        private Matrix GetSequenceMatrix()
        {
            // Applied when the atlas stored the sprite turned a quarter, rotating about the unit
            // square's centre so it stays in place.
            if (RotateCW)
            {
                Matrix cw = Matrix.CreateTranslation(-.5f, -0.5f, 0);
                cw = cw * Matrix.CreateRotationZ((float)Math.PI * 0.5f);
                cw = cw * Matrix.CreateTranslation(0.5f, 0.5f, 0);
                
                return cw;
            }
            return Matrix.Identity;
        }

        private void UpdateAtlas(float delta)
        {
            if (Sequence.Sprites.Count == 0)
            {
                return;
            }
            SpriteToTexture = Matrix.Identity;

            // Sprites is indexed by the whole frame number, so it needs an entry for every frame
            // the counter can reach.
            AtlasSprite currentframe = Sequence.Sprites[LastFrame];

            TextureAtlas atlas = mDB.GraphicsDatabase.Atlases.GetAtlas(Sequence.Atlas);
            if (atlas == null)
            {
                return;
            }
            Sprite s = atlas.GetSprite(currentframe.sprite);
            if (s == null)
            {
                return;
            }
            // Scale then translate maps the unit square onto the sprite's rectangle in the atlas.
            SpriteToTexture *= Matrix.CreateScale(s.Width, s.Height, 1);
            SpriteToTexture *= Matrix.CreateTranslation(s.X, s.Y, 0);

            RotateCW = s.Rotated;

            // Trimmed size and offset place the stored pixels inside the sprite's logical
            // untrimmed area.
            LogicalSpriteToPhysical = Matrix.CreateScale(s.TrimedWidth, s.TrimedHeight, 1);
            LogicalSpriteToPhysical *= Matrix.CreateTranslation(s.TrimedOffsetX, s.TrimedOffsetY, 0);
            
            _aspect = s.Aspect;
        }

        public Vector2 GetTexelSize()
        {
            if (!Sequence.IsUsingAtlas)
            {
                BmpImage t = mDB.GetTexture(Sequence.Texture);
                // Texture pixels times the fractional frame size: a 512×256 texture with 0.25×0.5
                // frames gives 128×128.
                return new Vector2(t.Width * Sequence.FrameWidth,
                                   t.Height * Sequence.FrameHeight);
            }

            // atlas
            TextureAtlas atlas = mDB.GraphicsDatabase.Atlases.GetAtlas(Sequence.Atlas);
            if (atlas == null)
                return Vector2.One;

            AtlasSprite currentframe = Sequence.Sprites[(int)CurrentFrame];
            Sprite s = atlas.GetSprite(currentframe.sprite);
            if (s == null)
                return Vector2.One;

            return s.OriginalDimensions;
        }

        /// <summary>
        /// Overwrites every field of this instance with the source's values, sharing its Sequence,
        /// Entity and Database references.
        /// </summary>
        public void Copy(TextureAnimator src)
        {
            Sequence = src.Sequence;
            TextureMatrix = src.TextureMatrix;
            SpriteToTexture = src.SpriteToTexture;
            LogicalSpriteToPhysical = src.LogicalSpriteToPhysical;
            CurrentFrame = src.CurrentFrame;
            LastFrame = src.LastFrame;
            
            mDB = src.mDB;

            RotateCW = src.RotateCW;
            _aspect = src._aspect;
            Entity = src.Entity;
            mDB = src.mDB;
        }
    }
}
