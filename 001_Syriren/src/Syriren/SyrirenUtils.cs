/*
 * Static helpers for building and sizing graphical entities and their placed instances in the
 * Database, plus small helpers for direction-suffixed sequence names, grid movement direction and
 * eased value transitions. AddNewInstance ties the pieces together: it looks up the named entity,
 * hands it to InitEntityInstance to set up the animator and tint flag, sizes the instance through
 * GetTexelSize, and registers it in the graphics database.
 */
using Syriren.Renderer.GraphicalEntities;
using Syriren.Renderer.TexureAtlas;
using Syriren.Simulation;
using Syriren.Simulation.Databases;
using Syriren.Simulation.Worlds;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.Renderer;
using TalmeTia.Utilities;

namespace Syriren
{
    static class SyrirenUtils
    {
        public static readonly Vector2 V2Half = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Atlas sizes are scaled by 1/texelstoworld, so with the default 24 a 48x24 sprite gives
        /// (2, 1), and an atlas with no usable sprite gives one texel, about (0.0417, 0.0417). The
        /// non-atlas path applies no such scale: it multiplies the texture's width and height by
        /// the sequence's frame width and height, and returns (1, 1) when the texture is missing.
        /// </summary>
        public static Vector2 GetTexelSize(Database mDB, GraphicalSequence Sequence, int texelstoworld = 24)
        {
            Vector2 v2Texel = new Vector2(1f / texelstoworld);
            if (!Sequence.IsUsingAtlas)
            {
                BmpImage t = mDB.GetTexture(Sequence.Texture);
                if (t != null)
                    return new Vector2(t.Width * Sequence.FrameWidth, t.Height * Sequence.FrameHeight);
                else
                    return new Vector2(1.0f);
            }
            else
            {
                TextureAtlas atlas = mDB.GraphicsDatabase.Atlases.GetAtlas(Sequence.Atlas);
                if ((atlas == null) || (Sequence.Sprites.Count == 0))
                    return (Vector2.One * v2Texel);

                // Only the first sprite of the sequence sets the size.
                AtlasSprite spriteEntity = Sequence.Sprites[0];
                Sprite sprite = atlas.GetSprite(spriteEntity.sprite);
                if (sprite == null)
                    return (Vector2.One * v2Texel);
                

                return sprite.OriginalDimensions * v2Texel;
            }
        }

        /// <summary>
        /// Builds an entity whose sequence refers to a single atlas sprite; it is only returned,
        /// and nothing is added to the database.
        /// </summary>
        public static GraphicalEntity BuildNewEntity(string name, string atlas, string spritename)
        {
            GraphicalEntity newEntity = new GraphicalEntity();
            newEntity.Name = name;
            newEntity.Sequence.Atlas = atlas;

            AtlasSprite asprite = new AtlasSprite();
            asprite.sprite = spritename;
            newEntity.Sequence.Sprites.Add(asprite);
            return newEntity;

        }

       

        public static GraphicalEntityInstance AddNewInstance(Database mDB, string name, string entityname, Vector2 pos, Vector2 size)
        {
            GraphicalEntityInstance newInstance = new GraphicalEntityInstance();
            newInstance.Name = name;
            // With a null or empty entity name the instance keeps only its name and is still
            // registered, so pos and size are ignored.
            if (!string.IsNullOrEmpty(entityname))
            {
                newInstance.GraphicalEntityName = entityname;
                newInstance.RuntimeLocation = newInstance.Location = pos;

                //set more accurate size
                GraphicalEntity ge = mDB.GetGraphicalEntityByName(entityname);
                // This runs even when the lookup fails, and then the animator is initialised with
                // a null sequence.
                InitEntityInstance(mDB, newInstance, ge);
                // The texel size of the found entity is used, and the size argument is used only
                // as a fallback.
                newInstance.Size = (ge != null) ? GetTexelSize(mDB, ge.Sequence) : size;
            }
            mDB.GraphicsDatabase.Instances.Add(newInstance);
            return newInstance;
        }

        public static void InitEntityInstance(Database mDB, GraphicalEntityInstance lay, GraphicalEntity entity)
        {
            lay.Animator.Entity = entity;
            GraphicalSequence gs = null;
            // Clearing the flags first means a reused instance loses any earlier properties; only
            // entities whose keyword lacks "untinted" get UseSceneColour back.
            lay.GraphicsProperties = 0;
            if (entity != null)
            {
                gs = entity.Sequence;
                if (!entity.Keyword.Contains("untinted"))
                {
                    lay.GraphicsProperties |= GraphicalEntityInstance.GraphicalProperties.UseSceneColour;
                }
            }

            lay.Animator.Initialise(mDB, gs);
            lay.Animator.Update(0f, false);        
        }

        /// <summary>
        /// The first TravelDirection name found after index 0 is cut off and replaced, so
        /// "WalkLeft" with Right gives "WalkRight". A name at index 0 doesn't count. If no name
        /// matches, or tdir is None, the result is null.
        /// </summary>
        public static string CorrectDirectionalName(string sequence, TravelDirection tdir)
        {
            foreach (var o in System.Enum.GetValues(typeof(TravelDirection)))
            {
                int pos = sequence.IndexOf(o.ToString(), System.StringComparison.Ordinal);
                if (pos > 0)
                {
                    sequence = sequence.Remove(pos);
                    if (tdir == TravelDirection.None)
                        break;
                    sequence += tdir.ToString();

                    return sequence;
                }

            }
            return null;
        }

        internal class SmoothPath
        {
            public float Start { get; set; }

            public float End { get; set; }

            private float _value;
            private float _curTime;
            private float _target;

            public float Value { get { return _value; } }

            public float TotalTime { get; set; }

            /// <summary>
            /// Value starts at 0 and follows the curve only after Reset and Work. Time builds up
            /// across calls and is clamped, so once TotalTime has passed, Value stays at End.
            /// </summary>
            public void Work(float elapsedtime)
            {
                _curTime += elapsedtime;
                float normalizedTime = MathHelper.Clamp(_curTime / TotalTime, 0.0f, 1.0f); // normalize time 0 .. 1

                _value = GuiUtils.SmoothStep(0, 1, normalizedTime);
                _value = Start + _value * (End - Start);
            }

            public void Reset(float start, float end, float time)
            {
                Start = start;
                End = end;
                TotalTime = time;
                _curTime = 0;
            }
        }

        public static TravelDirection GetCurrentDirection(Cell nextCell, Cell curCell)
        {
            if (nextCell == null)
                return TravelDirection.None;
            // X is tested before Y, so a diagonal step counts as Left or Right. A growing WorldY
            // counts as Down. curCell must not be null.
            if (curCell.WorldX > nextCell.WorldX)
                return TravelDirection.Left;
            if (curCell.WorldX < nextCell.WorldX)
                return TravelDirection.Right;
            if (curCell.WorldY < nextCell.WorldY)
                return TravelDirection.Down;
            if (curCell.WorldY > nextCell.WorldY)
                return TravelDirection.Up;
            return TravelDirection.None;
        }
    }

    
}
