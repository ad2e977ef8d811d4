/*
 * Texture edge addressing; Wrap is 0 and therefore the default value.
 */
namespace Syriren.Renderer
{
	public enum TextureAddressing
	{
		Clamp = 1,
		Wrap = 0,
    }
}
