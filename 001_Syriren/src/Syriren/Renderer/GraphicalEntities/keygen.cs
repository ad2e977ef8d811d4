/*
 * Returns increasing string keys "1", "2" and so on from a static counter.
 */
namespace Syriren.Renderer.GraphicalEntities
{
	static class keygen
	{
		static int LastKey;
		public static object GetKey()
		{
			return (++LastKey).ToString();
		}
	}
}
