namespace Syriren.Renderer
{
    using Javax.Microedition.Khronos.Opengles;

    /// <summary>
    /// Interface meant more like an abstract base class which will be missing code.
    /// Reason for doing it this way is to make it easy to change rendering implementations.
    /// e.g. Graphics library with OSX - Tao, .Net - OBJOpenTK
    ///      Implement your own... just implement this interface and plug it into the SurfaceView
    /// </summary>
    public interface IHouseRenderer
    {
        void RequestRender();

        MonoAndroidApplication1.Renderer.BmpImage GetTexture(string name);

        void RefreshTextures();
    }
}
