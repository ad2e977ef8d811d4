/*
 * EGL config chooser by component sizes: the constructor asks EGL for configs with at least the given sizes,
 * and chooseConfig picks the first one whose depth and stencil are at least the ones asked for and whose red,
 * green, blue and alpha match the m*Size fields exactly (a subclass may change those after construction).
 */
using Javax.Microedition.Khronos.Egl;

namespace Syriren
{
	public class ComponentSizeChooser : EGLConfigChooser
	{
		protected int mRedSize;
		protected int mGreenSize;
		protected int mBlueSize;
		protected int mAlphaSize;
		protected int mDepthSize;
		protected int mStencilSize;
		private int[] mConfigSpec;

		public ComponentSizeChooser(int redSize, int greenSize, int blueSize, int alphaSize, int depthSize, int stencilSize)
		{
			mConfigSpec = new int[] {
				EGL10.EglRedSize, redSize,
				EGL10.EglGreenSize, greenSize,
				EGL10.EglBlueSize, blueSize,
				EGL10.EglAlphaSize, alphaSize,
				EGL10.EglDepthSize, depthSize,
				EGL10.EglStencilSize, stencilSize,
				EGL10.EglNone };
			mRedSize = redSize;
			mGreenSize = greenSize;
			mBlueSize = blueSize;
			mAlphaSize = alphaSize;
			mDepthSize = depthSize;
			mStencilSize = stencilSize;
		}

		public EGLConfig chooseConfig(IEGL10 egl, EGLDisplay display)
		{
			int[] numConfig = new int[1];
			egl.EglChooseConfig(display, mConfigSpec, null, 0, numConfig);
			if (numConfig[0] <= 0)
			{
				throw new Java.Lang.IllegalArgumentException("No configs match configSpec");
			}
			EGLConfig[] configs = new EGLConfig[numConfig[0]];
			egl.EglChooseConfig(display, mConfigSpec, configs, configs.Length, numConfig);
			foreach (EGLConfig config in configs)
			{
				if (Attrib(egl, display, config, EGL10.EglDepthSize) >= mDepthSize
					&& Attrib(egl, display, config, EGL10.EglStencilSize) >= mStencilSize
					&& Attrib(egl, display, config, EGL10.EglRedSize) == mRedSize
					&& Attrib(egl, display, config, EGL10.EglGreenSize) == mGreenSize
					&& Attrib(egl, display, config, EGL10.EglBlueSize) == mBlueSize
					&& Attrib(egl, display, config, EGL10.EglAlphaSize) == mAlphaSize)
				{
					return config;
				}
			}
			throw new Java.Lang.IllegalArgumentException("No config chosen");
		}

		private static int Attrib(IEGL10 egl, EGLDisplay display, EGLConfig config, int attribute)
		{
			int[] value = new int[1];
			return egl.EglGetConfigAttrib(display, config, attribute, value) ? value[0] : 0;
		}
	}
}
