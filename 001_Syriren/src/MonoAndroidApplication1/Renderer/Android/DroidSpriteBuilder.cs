/*
 * Turns graphical entity instances into the Sprite2D list that SceneRenderGL batches and draws:
 * one sprite per visible instance whose texture is loaded, an instance with children giving way
 * to its children, in the order given. CameraDetail is the copy of the list's camera that the GL
 * thread reads while it draws.
 */
using System;
using System.Collections.Generic;
using DigitalDudeEditor;
using Syriren;
using Syriren.Renderer;
using Syriren.Renderer.Android;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Databases;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector4 = Microsoft.Xna.Framework.Vector4;

namespace MonoAndroidApplication1.Renderer.Android
{
    internal class DroidSpriteBuilder : IPlatformSpriteBuilder
    {
        /// <summary>
        /// Update copies the camera on the GL thread just before a frame. Only the world camera
        /// (a DudeCamera) gets parallax and culling; vOffset is its normalised view centre.
        /// </summary>
        public class CameraDetail
        {
            private readonly BasicCamera mCamera;

            public Matrix WorldToClip;
            public Box viewport;
            public Box scissor;
            public bool isDudeCam;
            public Vector2 vOffset;

            public CameraDetail(BasicCamera camera, Vector2 normalisedOffset)
            {
                mCamera = camera;
                isDudeCam = camera is DudeCamera;
                vOffset = normalisedOffset;
            }

            public void Update()
            {
                WorldToClip = mCamera.WorldToClip;
                viewport = mCamera.GetViewportBox();
                scissor = mCamera.GetScissorBox();
                if (isDudeCam)
                {
                    vOffset = ((DudeCamera)mCamera).GetNormalisedOffset();
                }
            }
        }

        public ArrayContainer<Sprite2D> m_Sprites = new ArrayContainer<Sprite2D>(64);

        private readonly Func<GraphicalEntityInstance, BmpImage> mTextureLookup;
        private readonly Vector2 mNormalisedOffset;
        private Vector4 mSceneColour = Vector4.One;
        private CameraDetail mCameraDetail;

        public DroidSpriteBuilder(Database db, Func<GraphicalEntityInstance, BmpImage> textureLookup, Vector2 normalisedOffset)
        {
            mTextureLookup = textureLookup;
            mNormalisedOffset = normalisedOffset;
        }

        public CameraDetail GetCameraDetails()
        {
            return mCameraDetail;
        }

        public void SetCameraProperties(BasicCamera cam)
        {
            mCameraDetail = new CameraDetail(cam, mNormalisedOffset);
        }

        public void SetSceneProperties(SceneProperties scene)
        {
            mSceneColour = scene.SceneColour;
        }

        public void ClearSprites()
        {
            m_Sprites.Clear();
        }

        public void AddToSpriteList(Database db, ICollection<GraphicalEntityInstance> instances)
        {
            foreach (var instance in instances)
            {
                AddInstance(instance);
            }
        }

        /// <summary>
        /// A texture not yet loaded (or whose file is missing) leaves its instance out until the GL
        /// thread has loaded it; the lookup itself queues it for loading.
        /// </summary>
        private void AddInstance(GraphicalEntityInstance instance)
        {
            if (instance.Visibility == GraphicalEntityInstance.VisibilityState.Hidden)
            {
                return;
            }

            if (instance.ChildInstances != null)
            {
                foreach (var child in instance.ChildInstances)
                {
                    AddInstance(child);
                }
                return;
            }

            if (instance.Animator == null || instance.Animator.Sequence == null)
            {
                return;
            }

            BmpImage texture = mTextureLookup(instance);
            if (texture == null || texture.GetTextureID() == BmpImage.Notloaded)
            {
                return;
            }

            var sprite = new Sprite2D();
            sprite.Location = instance.RuntimeLocation;
            sprite.Size = instance.Size;
            sprite.Parallax = new Vector2(instance.XParallax, instance.YParallax);
            sprite.BlendState = instance.BlendMode;
            sprite.textureID = texture.GetTextureID();
            sprite.TextureMatrix = instance.Animator.SpriteToTexture;
            sprite.U = ToGlAddressMode(instance.UAddressMode);
            sprite.V = ToGlAddressMode(instance.VAddressMode);

            sprite.Colour = instance.RuntimeColour.ToVector4() * instance.Alpha;
            if ((instance.GraphicsProperties & GraphicalEntityInstance.GraphicalProperties.UseSceneColour) != 0)
            {
                sprite.Colour *= mSceneColour;
            }

            // Unit quad -> trimmed sprite rectangle -> size -> rotation about Location -> world.
            Matrix world = instance.Animator.LogicalSpriteToPhysical * Matrix.CreateScale(instance.Size.X, instance.Size.Y, 1);
            if (instance.RuntimeRotation != 0)
            {
                world *= Matrix.CreateRotationZ(instance.RuntimeRotation);
            }
            world *= Matrix.CreateTranslation(instance.RuntimeLocation.X, instance.RuntimeLocation.Y, 0);
            sprite.SpriteToWorld = world;

            m_Sprites.Add(sprite);
        }

        private static OpenTK.Graphics.ES11.All ToGlAddressMode(TextureAddressing addressing)
        {
            return addressing == TextureAddressing.Clamp ? OpenTK.Graphics.ES11.All.ClampToEdge : OpenTK.Graphics.ES11.All.Repeat;
        }
    }
}
