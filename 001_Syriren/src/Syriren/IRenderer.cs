namespace Syriren
{
    using System.Linq;
    using Javax.Microedition.Khronos.Opengles;

    /// <summary>
    /// Interface meant more like an abstract base class which will be missing code.
    /// Reason for doing it this way is to make it easy to change rendering implementations.
    /// e.g. Graphics library with OSX - Tao, .Net - OBJOpenTK
    ///      Implement your own... just implement this interface and plug it into the SurfaceView
    /// </summary>
    public interface IRenderer
    {
        /// <summary>
        /// Priority it to be called first in order of all functions.
        /// Lets you specify what the application requires from the platform-specific rendering
        /// code e.g. RBG 565, 888, Depth multi-sample, etc.
        /// </summary>
        int[] GetConfigSpec();

        void OnSurfaceCreated(IGL10 gl);

        void OnSurfaceChanged(IGL10 gl, int width, int height);

        void OnDrawFrame(IGL10 gl);
    }
}
