using System;

namespace TalmeTia.Elements
{
    /// <summary>
    /// A window is a collection of panels that best represent a screen.
    /// </summary>
    [Serializable]
    public class Window : UIElement
    {
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public String Title { get; set; }

        public override void SetDefaults()
        {
            Title = null;

            base.SetDefaults();
        }

        /// <summary>
        /// Sets the tile from string.
        /// </summary>
        /// <param name='value'>
        /// The string value for the title.
        /// </param>
        public void SetTitleFromString(String value)
        {
            Title = value;
        }
    }
}
