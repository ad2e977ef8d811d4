/*
 * Displays a texture named by the Source string, sized inside the rectangle on top of the layout
 * stack according to Stretch and centred there. Layout fetches the texture from the platform
 * renderer. The first Draw afterwards turns it into a renderer-cached image for the layout
 * rectangle and draws it tinted by Tag, with alpha scaled by the current opacity. Changing Source
 * drops both the texture and the cached image and marks the layout tree dirty.
 */
using System;
using System.Linq;
using TalmeTia.Common;
using TalmeTia.Rendering;
using TalmeTia.Utilities;
using TalmeTia.Loaders;

namespace TalmeTia.Elements
{
    [Serializable]
    public class Image : VisualElement, IDrawCacher
    {
        public enum StretchType
        {
            None = 0,
            Fill = 1,
            Uniform = 2,
            UniformToFill = 3
        }

        public enum StretchDirectionType
        {
            UpOnly = 0,
            DownOnly = 1,
            Both = 2
        }

        /// <summary>
        /// Registered so that Source and Tag values live in DependencyObject's table and can take
        /// part in bindings.
        /// </summary>
        public static readonly DependencyProperty SourceProperty 
            = DependencyProperty.Register("Source", typeof(String), typeof(Image));
        public static readonly DependencyProperty TagProperty 
            = DependencyProperty.Register("Tag", typeof(Colour), typeof(Image));

        public String Source { 
            get 
            {
                return (String)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
                // A new source is looked up again at the next layout and cached again at the next draw.
                Texture = null;
                CachedImage = null;
                GuiUtils.SetLayoutTreeDirty(this);
            }
        }

        /// <summary>
        /// A plain field rather than a dependency property, so the binding machinery does not reach
        /// it.
        /// </summary>
        public StretchType Stretch;

        public StretchDirectionType StretchDirection;

        public Colour Tag
        {
            get
            {
                return (Colour)GetValue(TagProperty);
            }
            set
            {
                SetValue(TagProperty, value);
            }
        }

        /// <summary>
        /// Fetched in UpdateLayout and passed to the renderer in Draw. It is not serialized, so it
        /// is fetched again at the next layout.
        /// </summary>
        [NonSerialized]
        IPlatformTexture Texture;

        /// <summary>
        /// Renderer-owned handle created lazily in Draw for the current LayoutRectangle. Cleared
        /// when Source changes or ResetDrawCache runs.
        /// </summary>
        [NonSerialized]
        object CachedImage;

        public override void SetDefaults()
        {
            base.SetDefaults();

            Source = null;
            Stretch = StretchType.Uniform;
            StretchDirection = StretchDirectionType.Both;
            Tag = Colour.White;
        }

        public void SetSourceFromString(String str)
        {
            if (!XamlStringParseHelpers.ParseBinding(str, this, SourceProperty))
            {
                Source = str;
                if (Source != null)
                {
                    if (Source.StartsWith("ms-appx:///"))
                    {
                        Source = Source.Substring(11);
                    }
                    if (Source.Contains(";"))
                    {
                        Source = Source.Substring(Source.IndexOf(';') + 1);
                        Source = Source.Substring(Source.IndexOf('/') + 1);
                    }
                }
            }
        }

        public void SetTagFromString(String str)
        {
            if (!XamlStringParseHelpers.ParseBinding(str, this, TagProperty))
            {
                Tag = XamlStringParseHelpers.ParseColour(str, Tag);
            }
        }

        public void SetStretchFromString(String str)
        {
            Stretch = XamlStringParseHelpers.ParseEnum<StretchType>(str, Stretch);
        }

        public void SetStretchDirectionFromString(String str)
        {
            StretchDirection = XamlStringParseHelpers.ParseEnum<StretchDirectionType>(str, StretchDirection);
        }

        /// <summary>
        /// Returns the image rectangle centred in the available rectangle; with no Source, the
        /// available rectangle is returned as it is. For a 50x50 texture in 200x100: Uniform scales
        /// by min(4, 2) = 2 to 100x100 at X+50. UniformToFill scales by 4 to 200x200 at Y-50,
        /// spilling past the top and bottom. Fill gives 200x100 and None gives 50x50.
        /// </summary>
        public override Rectangle UpdateLayout(GuiLayoutContext context)
        {
            Rectangle desiredRect = context.RectangleStack.Peek();
            if (Source != null)
            {
                Rectangle r;
                r = new Rectangle();
                Texture = context.PlatformRenderer.GetTexture(Source);
                float tw = Texture.Size.Width;
                float th = Texture.Size.Height;
                switch (Stretch)
                {
                    case StretchType.Fill:
                        r.Width = desiredRect.Width;
                        r.Height = desiredRect.Height;
                        break;
                    case StretchType.Uniform:
                        {
                            float sx = desiredRect.Width / tw;
                            float sy = desiredRect.Height / th;
                            float s = Math.Min(sx, sy);
                            r.Width = tw * s;
                            r.Height = th * s;
                        }
                        break;
                    case StretchType.UniformToFill:
                        {
                            float sx = desiredRect.Width / tw;
                            float sy = desiredRect.Height / th;
                            float s = Math.Max(sx, sy);
                            r.Width = tw * s;
                            r.Height = th * s;
                        }
                        break;
                    case StretchType.None:
                        r.Width = tw;
                        r.Height = th;
                        break;

                }
                // The rectangle starts at zero, so += sets the position. When the image is larger
                // than the space, the half-difference is negative and the image overhangs both
                // sides equally.
                r.X += desiredRect.X + (desiredRect.Width - r.Width) / 2;
                r.Y += desiredRect.Y + (desiredRect.Height - r.Height) / 2;
                return r;
            }
            return desiredRect;
        }

        /// <summary>
        /// The cached image is built once, for the LayoutRectangle at that moment. A later change
        /// of rectangle only takes effect after ResetDrawCache clears it.
        /// </summary>
        public override void Draw(GuiRendererContext context)
        {
            if (CachedImage == null)
            {
                CachedImage = context.PlatformRenderer.CacheImage(Texture, LayoutRectangle);
            }
            Colour c = Tag;
            // Opacity is raised to the power 1/2.2 before it multiplies alpha; opacity 0.25 gives
            // a factor of about 0.53.
            c.A *= (float)Math.Pow(context.OpacityStack.Peek(), 1.0 / 2.2);
            if (CachedImage != null)
            {
                context.PlatformRenderer.DrawCachedImage(CachedImage, LayoutRectangle, c);
            }
        }

        public void ResetDrawCache()
        {
            CachedImage = null;
        }
    }
}
