/*
 * Returns increasing string keys "1", "2" and so on from a static counter.
 */
namespace Syriren.Renderer.GraphicalEntities
{
	static class keygen
	{
		static int LoadOfBalls;
		public static object GetKey()
		{
			return (++LoadOfBalls).ToString();
		}
	}
}
