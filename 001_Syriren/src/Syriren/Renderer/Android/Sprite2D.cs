/*
 * A plain data record for one 2D sprite: placement, size, parallax, blending, colour tint, texture
 * handle and texture and world transforms.
 */
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.Renderer;
using OpenTK.Graphics.ES11;

namespace Syriren.Renderer.Android
{
    sealed class Sprite2D
    {
        public Vector2 Location;
        public Vector2 Size;
        public Vector2 Parallax;
        public GfxBlendMode BlendState;
        public Vector4 Colour;
        public int textureID;
        public Matrix TextureMatrix;
        public All U, V;
        public Matrix SpriteToWorld;
    }
}
