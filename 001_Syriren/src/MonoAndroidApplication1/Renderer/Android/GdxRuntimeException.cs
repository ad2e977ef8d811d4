/*
 * Declares an exception type that adds no members beyond System.Exception.
 */
using System;

namespace MonoAndroidApplication1.Renderer.Android
{
    class GdxRuntimeException : System.Exception
    {
    }
}
