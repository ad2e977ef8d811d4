using Syriren.Renderer.GraphicalEntities;
using Syriren.Renderer.TexureAtlas;
using TalmeTia.Common;
using TalmeTia.Rendering;

namespace Syriren.GUI.Renderer
{
    /// <summary>
    /// Platform specific helper class which wraps the Syriren sprite.
    /// </summary>
    public class SyrirenGuiAtlasTexture : IPlatformTexture
    {
        // Sprite 
        /// <summary>
        /// Syriren sprite reference.
        /// </summary>
        public Sprite Sprite { get; set; }
        /// <summary>
        /// Syriren sprites atlas reference.
        /// </summary>
        public TextureAtlas Atlas { get; set; }
        /// <summary>
        /// Syriren sprite display object.
        /// </summary>
        public GraphicalEntity Entity { get; set; }

        /// <summary>
        /// Gets the size of the texture.
        /// </summary>
        /// <value>The size of the texture.</value>
        public Size Size
        {
            get { return new Size() { Width = Sprite.OriginalDimensions.X, Height = Sprite.OriginalDimensions.Y }; }
        }
    }
}
