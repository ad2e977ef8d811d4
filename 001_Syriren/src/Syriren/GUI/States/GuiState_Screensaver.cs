/*
 * Screen state named "Screensaver" that activates no screen of its own and, once entry finishes,
 * disables the system splash.
 */
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Management;
using OpenTK;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using TalmeTia;

namespace Syriren.GUI.States
{
    public class GuiState_Screensaver : GuiState
    {
        public GuiState_Screensaver(GuiManager guiManager)
            : base(guiManager, "Screensaver" )
        {
        }
		
		public override void OnBeginEnterState ()
		{			
		}
		
		public override void OnEndEnterState ()
		{
			// The splash is disabled before the base end-of-entry handling runs.
			Activity1.GlobalActivity.DisableSystemSplash ();
			base.OnEndEnterState ();
		}
		
		public override void OnEndLeaveState ()
		{
		}
		
		public override void Update ()
		{
			base.Update ();
		}
    }
}
