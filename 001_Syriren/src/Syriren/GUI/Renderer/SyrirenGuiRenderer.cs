/*
 * Implements the GUI library's renderer by turning each image draw into a GraphicalEntityInstance
 * and grouping those into InstanceLists that share a camera-to-clip matrix and a scissor rectangle
 * in screen pixels. A frame runs BeginFrame, then BeginScreen and EndScreen around each screen's
 * draws, then EndFrame. BeginFrame frees every pooled instance and clears the lists, so pooled
 * instances handed out stay valid only until the next frame. Any scissor push or pop closes the
 * current list, so the next draw opens a new one with the new clip. Textures are looked up by
 * sprite name across the database's atlases and cached, and fonts load from the project paths
 * registered by SetSolution.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syriren.Simulation.Databases;
using Syriren.Renderer.TexureAtlas;
using Microsoft.Xna.Framework;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Fonts;
using TalmeTia.Rendering;
using TalmeTia.Utilities;
using Rectangle = TalmeTia.Common.Rectangle;
using Size = TalmeTia.Common.Size;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Syriren.OSSpecific;
using Syriren.Renderer;
using Syriren.Renderer.GraphicalEntities;
using Microsoft.Xna.Framework.Graphics;

namespace Syriren.GUI.Renderer
{
    public class SyrirenGuiRenderer : IPlatformRenderer
    {
        #region Inner Types

        /// <summary>
        /// One draw batch: every instance in it is drawn with the same CamToClip and the same
        /// ScissorRect, in screen pixels.
        /// </summary>
        public class InstanceList
        {
            public GraphicalEntityInstanceContainer Instances { get; set; }
            public Matrix CamToClip { get; set; }
            public Microsoft.Xna.Framework.Rectangle ScissorRect;

            public InstanceList()
            {
                Instances = new GraphicalEntityInstanceContainer();
            }
        }

        /// <summary>
        /// Built once by CacheImage outside the pool, so it survives BeginFrame; DrawCachedImage
        /// repositions and recolours it on each draw.
        /// </summary>
        public class CachedInstance
        {
            public GraphicalEntityInstance Instance { get; set; }
            public Rectangle Rectangle { get; set; }
        }

        /// <summary>
        /// A transform applied about an origin point: ApplyRenderTransform moves the rectangle
        /// relative to the origin, transforms it, then moves it back.
        /// </summary>
        public class RenderTransformRecord
        {
            public CompositeTransform Transform;
            public float OriginX;
            public float OriginY;
        }

        private class AtlasRecord
        {
            public TextureAtlas Atlas { get; set; }
            public string Filename { get; set; }
        }

        #endregion

        /// <summary>
        /// Appended to entity names to make instance names unique; it is static, so all renderers
        /// share it and it is never reset.
        /// </summary>
        private static int instanceCounter = 0;

        #region Properties

        private Database Database { get; set; }

        private Matrix CurrentCamToClip { get; set; }

        private Matrix CurrentCamToScreen { get; set; }

        private Stack<Tuple<TalmeTia.Common.Matrix, Vector>> RenderTransformStack { get; set; }

        /// <summary>
        /// Stack of transforms that ApplyRenderTransform folds into every drawn rectangle.
        /// </summary>
        private Stack<RenderTransformRecord> RenderTransformRecords { get; set; }

        /// <summary>
        /// Every pooled instance ever created, whether in use or not.
        /// </summary>
        private List<GraphicalEntityInstance> InstancePool { get; set; }

        /// <summary>
        /// The instances still free this frame; BeginFrame refills it from InstancePool and
        /// AllocateInstance takes from its end.
        /// </summary>
        private List<GraphicalEntityInstance> FreeInstancePool { get; set; }

        private SyrirenGuiGameTexture GameProxyTexture { get; set; }

        private GuiRendererContext Context { get; set; }

        public List<InstanceList> InstanceLists { get; set; }
        private InstanceList CurrentInstanceList { get; set; }

        /// <summary>
        /// Set to the list that received the game proxy image in DrawCachedImage; it is null after
        /// BeginFrame until that happens.
        /// </summary>
        public InstanceList GameInstanceList { get; set; }

        private Dictionary<string, SyrirenGuiAtlasTexture> AtlasTextureCache { get; set; }

        private Dictionary<string, FontData> FontDataCache { get; set; }

        private List<string> SearchPaths { get; set; }

        /// <summary>
        /// Copies R, G, B and A one to one.
        /// </summary>
        public static Color ConvertColour(Colour col)
        {
            return new Color(col.R, col.G, col.B, col.A);
        }

        #endregion Properties

        int numGameAtlasesLoaded;

        #region Constructor

        public SyrirenGuiRenderer(Database database)
        {
            Database = database;

            InstanceLists = new List<InstanceList>();

            AtlasTextureCache = new Dictionary<string, SyrirenGuiAtlasTexture>();
            SearchPaths = new List<string>();
            FontDataCache = new Dictionary<string, FontData>();

            InstancePool = new List<GraphicalEntityInstance>();
            FreeInstancePool = new List<GraphicalEntityInstance>();
            RenderTransformStack = new Stack<Tuple<TalmeTia.Common.Matrix, Vector>>();

            // Starts with 512 instances; AllocateInstance grows the pool when a frame needs more.
            for (var i = 0; i < 512; ++i)
            {
                InstancePool.Add(new GraphicalEntityInstance());
            }

            GameProxyTexture = new SyrirenGuiGameTexture();
            // The proxy reports a 1 by 1 size.
            GameProxyTexture.Size = new Size {Width = 1.0f, Height = 1.0f};

            RenderTransformRecords = new Stack<RenderTransformRecord>();
        }

        #endregion Constructor

        #region Resource Management

        /// <summary>
        /// For each project, loads the project's Data/GuiAtlas.xml, adds the project folder to the
        /// font search paths, and preloads the font of every TextBlock in its files. The project
        /// path is the project file name up to its last directory separator, resolved against the
        /// solution's folder, so the file name must contain a separator or Substring throws.
        /// </summary>
        public void SetSolution(Solution solution)
        {
            if (solution == null)
                return;

            foreach (var projectRecord in solution.Projects)
            {
                var solutionDirectory = Path.GetDirectoryName(solution.Filename);
                var projectPath = projectRecord.Filename.Substring(0, projectRecord.Filename.LastIndexOf(Path.DirectorySeparatorChar));
                var fullProjectPath = Path.Combine(solutionDirectory, projectPath);
                var fullProjectAtlasPath = Path.Combine(fullProjectPath, "Data/GuiAtlas.xml");

                LoadAtlas(fullProjectAtlasPath);

                // Paths are searched in the order the projects are listed, and LoadFont stops at
                // the first match.
                SearchPaths.Add(fullProjectPath);
                foreach (var projectFile in projectRecord.Project.FileRecords)
                {
                    if (projectFile.Root == null)
                        continue;

                    var textBlocks = GuiUtils.FindAllElementsOfType<TextBlock>(projectFile.Root);
                    foreach (var textBlock in textBlocks)
                    {
                        var key = FontRenderer.CreateFontKey(textBlock.FontFamily, textBlock.FontSize, textBlock.FontWeight);
                        GetFontData(key);
                    }
                }
            }
        }

        /// <summary>
        /// Separators are unified first so the same atlas file gives the same name whichever slash
        /// it was written with. A missing file is skipped silently. The returned atlas isn't kept
        /// here; GetTexture later finds sprites by walking the database's atlases.
        /// </summary>
        public void LoadAtlas(string atlasFilename)
        {
            atlasFilename = atlasFilename.Replace('\\', Path.DirectorySeparatorChar);
            atlasFilename = atlasFilename.Replace('/', Path.DirectorySeparatorChar);
            if (!FileWrapper.Exists(atlasFilename))
                return;

            Database.GraphicsDatabase.Atlases.GetAtlas(atlasFilename);
        }
        /// <summary>
        /// Tries each search path in turn and returns the first font that loads, or null when none
        /// does.
        /// </summary>
        public FontData LoadFont(string fontName)
        {
            foreach (var searchPath in SearchPaths)
            {
                var path = Path.Combine(searchPath, fontName);
                var fontData = FontData.Load(path);
                if (fontData != null)
                    return fontData;
            }

            return null;
        }
        /// <summary>
        /// Looks for Data/ plus the key plus .fnt in the search paths. Only successful loads are
        /// cached, so a missing font is looked up again on every call and yields null.
        /// </summary>
        public FontData GetFontData(string key)
        {
            if (!FontDataCache.ContainsKey(key))
            {
                var fontData = LoadFont(Path.Combine(new [] { "Data/" + key + ".fnt" }));
                if (fontData != null)
                {
                    FontDataCache[key] = fontData;
                }
            }

            if (FontDataCache.ContainsKey(key))
                return FontDataCache[key];

            return null;
        }
        #endregion Resource Management

        #region Rendering

        /// <summary>
        /// Any name containing "game_proxy" returns the shared proxy texture. Otherwise the first
        /// atlas holding a sprite of that name wins, and its texture is cached under the name, the
        /// atlas key and the sprite name joined together; null when no atlas has the sprite.
        /// </summary>
        public IPlatformTexture GetTexture(string name)
        {
            if (name.Contains("game_proxy"))
            {
                return GameProxyTexture;
            }

            foreach (var atlasRecord in Database.GraphicsDatabase.Atlases.Atlases)
            {
                if (atlasRecord.Value.AtlasData == null)
                    continue;
                
                var sprite = atlasRecord.Value.AtlasData.GetSprite(name);
                if (sprite != null)
                {
                    var key = name + atlasRecord.Key + sprite.Name;
                    SyrirenGuiAtlasTexture texture;
                    if (!AtlasTextureCache.TryGetValue(key, out texture))
                    {
                        var entity = SyrirenUtils.BuildNewEntity(name, atlasRecord.Key, sprite.Name);
                        texture = new SyrirenGuiAtlasTexture
                        {
                            Atlas = atlasRecord.Value.AtlasData,
                            Sprite = sprite,
                            Entity = entity
                        };

                        AtlasTextureCache[key] = texture;
                    }
                    return texture;
                }
            }

            return null;
        }

        public void DrawImage(string textureName, Rectangle dstRectangle, Colour colour)
        {
            DrawImage(GetTexture(textureName), dstRectangle, colour);
        }

        /// <summary>
        /// Takes from the end of the free list. When it is empty a new instance is created and
        /// added to InstancePool, so from the next frame on it is recycled like the rest.
        /// </summary>
        private GraphicalEntityInstance AllocateInstance()
        {
            GraphicalEntityInstance inst;
            if (FreeInstancePool.Count > 0)
            {
                inst = FreeInstancePool[FreeInstancePool.Count-1];
                FreeInstancePool.RemoveAt(FreeInstancePool.Count-1);
                return inst;
            }

            inst = new GraphicalEntityInstance();
            InstancePool.Add(inst);
            return inst;
        }

        /// <summary>
        /// Only atlas textures produce an instance; other textures draw nothing here.
        /// </summary>
        public void DrawImage(IPlatformTexture texture, Rectangle dstRectangle, Colour colour)
        {
            var inst = AllocateInstance();
            var syrirenGuiAtlasTexture = texture as SyrirenGuiAtlasTexture;
            if (syrirenGuiAtlasTexture != null)
            {

                inst.Name = syrirenGuiAtlasTexture.Entity.Name + instanceCounter++;
                inst.GraphicalEntityName = syrirenGuiAtlasTexture.Entity.Name;
                inst.RuntimeColour = ConvertColour(colour);
                inst.BlendMode = GfxBlendMode.Alpha;
                var renderRectangle = ApplyRenderTransform(dstRectangle);
                // The location is the rectangle's bottom edge and the height is negative, which
                // flips the sprite vertically: Y 10 with height 20 gives location Y 30 and size Y
                // -20.
                inst.RuntimeLocation = inst.Location = new Vector2(renderRectangle.X, renderRectangle.Y + renderRectangle.Height);
                inst.Size = new Vector2(renderRectangle.Width, -renderRectangle.Height);
                inst.Alpha = colour.A;

                SyrirenUtils.InitEntityInstance(Database, inst, syrirenGuiAtlasTexture.Entity);

                // Opens a list lazily, taking the current CamToClip and the top scissor rectangle
                // projected to screen pixels.
                if (CurrentInstanceList == null)
                {
                    CurrentInstanceList = new InstanceList();
                    CurrentInstanceList.CamToClip = CurrentCamToClip;

                    var r = Context.ScissorStack.Peek();
                    ProjectRectangle(ref r, out CurrentInstanceList.ScissorRect);

                    InstanceLists.Add(CurrentInstanceList);
                }

                CurrentInstanceList.Instances.Add(inst);
            }
        }

        /// <summary>
        /// Only the push and pop forms are supported.
        /// </summary>
        public void SetScissorRectangle(Rectangle? rectangle)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The rectangle must have a value, since Value on an empty nullable throws
        /// InvalidOperationException. Closing the current list makes the next draw open one clipped
        /// to this rectangle.
        /// </summary>
        public void PushScissorRectangle(Rectangle? rectangle)
        {
            CurrentInstanceList = null;
            var rect = rectangle.Value;
            Context.ScissorStack.Push(rect);
        }

        /// <summary>
        /// Maps three corners through CurrentCamToScreen and takes the width from the top edge and
        /// the height from the left edge, truncating to whole pixels. Example: with scale 2 and no
        /// offset, (10, 5, 100, 50) becomes (20, 10, 200, 100).
        /// </summary>
        private void ProjectRectangle(ref Rectangle source, out Microsoft.Xna.Framework.Rectangle dest)
        {
            var left = source.X;
            var top = source.Y;
            var width = source.Width;
            var height = source.Height;

            // Project three corners of the rectangle
            var topLeft = Vector2.Transform(new Vector2(left, top), CurrentCamToScreen);
            var topRight = Vector2.Transform(new Vector2(left + width, top), CurrentCamToScreen);
            var botLeft = Vector2.Transform(new Vector2(left, top + height), CurrentCamToScreen);

            var minx = topLeft.X;
            var miny = topLeft.Y;

            dest.X = (int)minx;
            dest.Y = (int)miny;
            dest.Width = (int)(topRight.X-topLeft.X);
            dest.Height = (int)(botLeft.Y-topLeft.Y);
        }

        public void PopScissorRectangle()
        {
            CurrentInstanceList = null;
            Context.ScissorStack.Pop();
        }

        public void PushRenderTransform(CompositeTransform transform, float originX, float originY)
        {
            RenderTransformRecords.Push(new RenderTransformRecord {
                Transform = transform,
                OriginX = originX,
                OriginY = originY,
            });
        }

        public void PushRenderTransform(TalmeTia.Common.Matrix matrix, Vector offset)
        {
            throw new Exception("SHouldn't be using this");
        }

        /// <summary>
        /// Must pair with PushRenderTransform; popping an empty stack throws.
        /// </summary>
        public void PopRenderTransform()
        {
            RenderTransformRecords.Pop();
        }

        /// <summary>
        /// A Stack enumerates from the newest entry to the oldest, so the innermost transform is
        /// applied first. Example: origin (50, 50), no translation and scale 2 turn (60, 60, 10,
        /// 10) into (10, 10), then (20, 20, 20, 20), then (70, 70, 20, 20). Rotation isn't applied
        /// to the rectangle here.
        /// </summary>
        public Rectangle ApplyRenderTransform(Rectangle rect)
        {
            foreach (var record in RenderTransformRecords)
            {
                rect.X -= record.OriginX;
                rect.Y -= record.OriginY;

                var scaledLeft = rect.Left * record.Transform.ScaleX;
                var scaledRight = rect.Right * record.Transform.ScaleX;
                var scaledTop = rect.Top * record.Transform.ScaleY;
                var scaledBottom = rect.Bottom * record.Transform.ScaleY;

                rect.X = scaledLeft;
                rect.Y = scaledTop;
                rect.Width = scaledRight - scaledLeft;
                rect.Height = scaledBottom - scaledTop;

                rect.X += record.Transform.TranslateX;
                rect.Y += record.Transform.TranslateY;

                rect.X += record.OriginX;
                rect.Y += record.OriginY;
            }
            return rect;
        }

        /// <summary>
        /// Every pooled instance becomes free again, so instances from the last frame may be reused
        /// by the next draw.
        /// </summary>
        public void BeginFrame(GuiRendererContext context)
        {
            InstanceLists.Clear();
            CurrentInstanceList = null;
            FreeInstancePool.Clear();
            FreeInstancePool.AddRange(InstancePool);
            Context = context;
            GameInstanceList = null;
        }

        public void EndFrame()
        {
            Context = null;
        }

        /// <summary>
        /// Scales the screen root's design size to the screen in pixels and offsets it so it sits
        /// centred in the game root. CamToClip then scales pixels by 2/width and -2/height and
        /// shifts by (-1, +1) into clip space with Y up. Example: screen 800, design 400 and game
        /// 480 give scaleX 2 and offsetX -40, so design x 40 maps to pixel 0 and clip x -1.
        /// </summary>
        public void BeginScreen(GuiRendererContext context, UIElement gameRoot, UIElement screenRoot)
        {
            var gameDesignSize = new Vector2(gameRoot.LayoutRectangle.Width, gameRoot.LayoutRectangle.Height);
            var designSize = new Vector2(screenRoot.LayoutRectangle.Width, screenRoot.LayoutRectangle.Height);
            var scaleX = context.ScreenDimensions.X / designSize.X;
            var scaleY = context.ScreenDimensions.Y / designSize.Y;
            var offsetX = -(gameDesignSize.X - designSize.X) / 2.0f;
            var offsetY = -(gameDesignSize.Y - designSize.Y) / 2.0f;

            var translationMatrix = Matrix.CreateTranslation(offsetX, offsetY, 0.0f);
            var scaleMatrix = Matrix.CreateScale(scaleX, scaleY, 1.0f);
            var viewPortMatrix = Matrix.CreateScale(new Vector3(2.0f, -2.0f, 1.0f) / new Vector3(context.ScreenDimensions.X, context.ScreenDimensions.Y, 1.0f));
            var negativeOffsetMatrix = Matrix.CreateTranslation(-1.0f, +1.0f, 0.0f);

            CurrentCamToScreen = translationMatrix * scaleMatrix;
            CurrentCamToClip = translationMatrix * scaleMatrix * viewPortMatrix * negativeOffsetMatrix;

            // The screen's scissor is its design rectangle in camera space; EndScreen pops it.
            Context.ScissorStack.Push(new Rectangle(-offsetX, -offsetY, designSize.X, designSize.Y));

            RenderTransformStack.Clear();
            RenderTransformStack.Push(new Tuple<TalmeTia.Common.Matrix, Vector>(TalmeTia.Common.Matrix.Identity, new Vector(0.5f, 0.5f)));
        }

        /// <summary>
        /// Closes the current list so the next screen doesn't add to it.
        /// </summary>
        public void EndScreen(GuiRendererContext context, UIElement gameRoot, UIElement screenRoot)
        {
            Context.ScissorStack.Pop();
            CurrentInstanceList = null;
        }

        /// <summary>
        /// Atlas textures get a fresh instance outside the pool, so it outlives BeginFrame. Any
        /// other texture is returned as it is, which lets DrawCachedImage recognise the game proxy.
        /// </summary>
        public object CacheImage(IPlatformTexture texture, Rectangle dstRectangle)
        {
            object cachedImage = null;
            var syrirenGuiAtlasTexture = texture as SyrirenGuiAtlasTexture;
            if (syrirenGuiAtlasTexture != null)
            {
                GraphicalEntityInstance inst = new GraphicalEntityInstance();
                inst.Name = syrirenGuiAtlasTexture.Entity.Name + instanceCounter++;
                inst.GraphicalEntityName = syrirenGuiAtlasTexture.Entity.Name;
                inst.BlendMode = GfxBlendMode.Alpha;

                SyrirenUtils.InitEntityInstance(Database, inst, syrirenGuiAtlasTexture.Entity);

                cachedImage = new CachedInstance { Instance = inst, Rectangle = dstRectangle };
            }
            else {
                cachedImage = texture;
            }
            return cachedImage;
        }

        /// <summary>
        /// A game proxy always opens a new list, which stays empty of GUI instances and is recorded
        /// as GameInstanceList, then closes it, so GUI images drawn afterwards go into a later
        /// list. Other images join the current list, which is opened lazily.
        /// </summary>
        public void DrawCachedImage(object cachedImage, Rectangle renderRectangle, Colour colour)
        {
            var gameTexture = cachedImage as SyrirenGuiGameTexture;
            if ( gameTexture != null || CurrentInstanceList == null)
            {
                CurrentInstanceList = new InstanceList();
                CurrentInstanceList.CamToClip = CurrentCamToClip;

                var sr = Context.ScissorStack.Peek();
                ProjectRectangle(ref sr, out CurrentInstanceList.ScissorRect);

                InstanceLists.Add(CurrentInstanceList);
            }

            var inst = cachedImage as CachedInstance;
            if (inst != null)
            {
                Context.ScissorStack.Peek();
                var renderRect = ApplyRenderTransform(renderRectangle);
                inst.Instance.RuntimeLocation = inst.Instance.Location = new Vector2(renderRect.X, renderRect.Y + renderRect.Height);
                inst.Instance.Size = new Vector2(renderRect.Width, -renderRect.Height);
                inst.Instance.Colour = inst.Instance.RuntimeColour = ConvertColour(colour);
                inst.Instance.Alpha = colour.A;
                // Only the newest transform's rotation is used; with no transform pushed the
                // rotation is zero.
                inst.Instance.RuntimeRotation = RenderTransformRecords.Count > 0 ? RenderTransformRecords.Peek().Transform.Rotation : 0.0f;
                CurrentInstanceList.Instances.Add(inst.Instance);
            }
            else if (gameTexture != null)
            {
                GameInstanceList = CurrentInstanceList;
                CurrentInstanceList = null;
            }
        }

        #endregion Rendering
    }
}
