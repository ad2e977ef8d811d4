namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
	public interface IPackedVector<TPacked> : IPackedVector
	{
		// Properties
		TPacked PackedValue { get; set; }
	}
}
