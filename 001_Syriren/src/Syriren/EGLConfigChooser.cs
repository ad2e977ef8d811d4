/*
 * Single callback that picks one EGLConfig for a given EGL display.
 */
namespace Syriren
{
    using Javax.Microedition.Khronos.Egl;

    public interface EGLConfigChooser {
        EGLConfig chooseConfig(IEGL10 pEGL, EGLDisplay pEGLDisplay);
    }
}
