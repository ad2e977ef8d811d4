/*
 * Holds plain settable view and world settings with defaults and no behaviour. ViewportSettings
 * starts at a zero offset and a virtual height of 48. WorldProperties starts with white day and
 * night colours, zero offsets, a 64 by 40 world, and virtual heights of 30 for landscape and 48
 * for portrait.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syriren.Simulation.Databases
{
    public class ViewportSettings
    {
        public Vector2 VirtualOffset { get; set; }
        public float VirtualHeight { get; set; }

        public ViewportSettings()
        {
            this.VirtualOffset = Vector2.Zero;
            this.VirtualHeight = 48;
        }
    }

    public class WorldProperties
    {
        public WorldProperties()
        {
            this.nightColour = this.dayColour = Color.White;
            this.LandscapeVirtualOffset = Vector2.Zero;
            this.PortraitVirtualOffset = Vector2.Zero;
            
            this.WorldOffset = new Vector2(0, 0);
            this.WorldDimensions = new Vector2(64, 40);
          
          
            
            this.LandscapeVirtualHeight = 30.0f;
            this.PortraitVirtualHeight = 48.0f;
        }

        /// <summary>
        /// Landscape and portrait each keep their own offset and height pair.
        /// </summary>
        public Vector2 LandscapeVirtualOffset { get; set; }
        public float LandscapeVirtualHeight{ get; set; }
        public Vector2 PortraitVirtualOffset { get; set; }
        public float PortraitVirtualHeight { get; set; }

      
        public Vector2 WorldDimensions{get;set;}

        public Vector2 WorldOffset{ get; set; }

        public Color dayColour { get; set; }

        public Color nightColour { get; set; }
    }
}
