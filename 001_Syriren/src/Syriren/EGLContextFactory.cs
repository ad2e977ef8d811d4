namespace Syriren
{
    using Javax.Microedition.Khronos.Egl;

    /**
     * An interface for customizing the eglCreateContext and eglDestroyContext calls.
     * <p>
     * This interface must be implemented by clients wishing to call
     * {@link GLSurfaceView#setEGLContextFactory(EGLContextFactory)}
     */

    public interface EGLContextFactory {
        EGLContext createContext(IEGL10 egl, EGLDisplay display, EGLConfig eglConfig);
        void destroyContext(IEGL10 egl, EGLDisplay display, EGLContext context);
    }
}
