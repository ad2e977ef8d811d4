namespace Syriren.House
{
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.Opengl;
    using Android.Util;
    using Android.Views;
    using Android.Widget;
    using DigitalDudeEditor;
    using MonoAndroidApplication1.Renderer;
    using Syriren.Simulation.Databases;
    using Syriren.Renderer;
    using Syriren.Simulation;
    using Syriren.Simulation.Worlds;
    using Syriren.Renderer.GraphicalEntities;
    using Syriren.GUI.Tutorials;
    using Syriren.Simulation.Worlds.WorldContentCategories;
    using Microsoft.Xna.Framework.Graphics;
    using MonoAndroidApplication1;
    using Syriren.Audio;
    using Syriren.FakeTypes;

    internal interface IHouseScene
    {
        void Initialise();

        /// <summary>
        /// Return indicates whether the camera scroll was accepted by this class.
        /// </summary>
        bool SetOffset(float mOffset);

        void Enable();

        void Disable();

        void Shutdown();

        /// <summary>
        /// Return indicates whether the camera scroll was accepted by this class.
        /// </summary>
        bool OnTouchEvent(MotionEvent emotion);
    }
}
