/*
 * Gives bounding boxes a converter that takes all its behaviour from MathTypeConverter.
 */
namespace Microsoft.Xna.Framework.Design
{
    public class BoundingBoxConverter : MathTypeConverter
    {
    }
}
