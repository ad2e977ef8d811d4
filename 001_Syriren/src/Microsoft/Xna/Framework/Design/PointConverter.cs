/*
 * Declares a point type converter that adds no members to MathTypeConverter.
 */
namespace Microsoft.Xna.Framework.Design
{
	public class PointConverter : MathTypeConverter
	{
	}
}
