/*
 * Exposes a platform texture's size to the shared rendering code.
 */
using TalmeTia.Common;

namespace TalmeTia.Rendering
{

    public interface IPlatformTexture
    {
        Size Size { get; }
    }
}
