/*
 * Blend modes; Alpha is 0 and so the default, None is 4.
 */
namespace Syriren.Renderer
{
	public enum GfxBlendMode
	{
		Additive = 2,
		ALdditive = 3,
        Alpha = 0,
		Opaque = 1,
        None = 4,
	}
}
