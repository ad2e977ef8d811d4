/*
 * Declares an empty internal class with no members in the Android renderer namespace.
 */
namespace MonoAndroidApplication1.Renderer.Android
{
    class UnsafeUtils
    {
    }
}
