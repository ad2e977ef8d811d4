using TalmeTia.Loaders;
using System;

namespace TalmeTia.Elements
{
    /// <summary>
    ///     UserControl isn't exactly supported as a custom element example, but 
    ///     it has an example load implementation within Xaml.
    /// </summary>
    [Serializable]
    public class UserControl : UIElement
    {

        /// <summary>
        /// Gets or sets the class.
        /// </summary>
        /// <value>The class.</value>
        public String Class { get; set; }

        /// <summary>
        /// Gets or sets the ignorable.
        /// </summary>
        /// <value>The ignorable.</value>
        public String Ignorable { get; set; }

        /// <summary>
        /// Gets or sets the width of the design.
        /// </summary>
        /// <value>The width of the design.</value>
        public int DesignWidth { get; set; }

        /// <summary>
        /// Gets or sets the height of the design.
        /// </summary>
        /// <value>The height of the design.</value>
        public int DesignHeight { get; set; }

        public override void SetDefaults()
        {
            base.SetDefaults();

            Class = null;
            Ignorable = null;
            DesignWidth = 0;
            DesignHeight = 0;
        }

		public void SetClassFromString(string str)
		{
			Class = str;
		}

		public void SetIgnorableFromString(string str)
		{
			Ignorable = str;
		}

		public void SetDesignWidthFromString(string str)
		{
			DesignWidth = XamlStringParseHelpers.ParseInt(str, DesignWidth);
		}

		public void SetDesignHeightFromString(string str)
		{
			DesignHeight = XamlStringParseHelpers.ParseInt(str, DesignHeight);
		}

    }
}
