/*
 * Passes fixed sizes to the base chooser, with depth 16 only when requested, then sets the colour
 * size fields.
 */
using Android.Opengl;
using Javax.Microedition.Khronos.Egl;

namespace Syriren
{
	public class SimpleEGLConfigChooser : ComponentSizeChooser
	{
		public SimpleEGLConfigChooser (bool pWithDepthBuffer) : base(4, 4, 4, 0, pWithDepthBuffer ? 16 : 0, 0)
		{
			// These run after the base constructor, so they replace whatever the base stored in
			// these fields.
			mRedSize = 5;
			mGreenSize = 6;
			mBlueSize = 5;
		}
	}
}
