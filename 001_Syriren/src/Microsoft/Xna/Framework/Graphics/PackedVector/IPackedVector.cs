/*
 * Packs to and from Vector4; the generic form also exposes the raw TPacked value.
 */
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
	public interface IPackedVector
	{
		void PackFromVector4(Vector4 vector);
		Vector4 ToVector4();
	}

	public interface IPackedVector<TPacked> : IPackedVector
	{
		// Properties
		TPacked PackedValue { get; set; }
	}
}
