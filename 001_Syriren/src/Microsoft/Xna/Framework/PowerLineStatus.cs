/*
 * External power state: Offline is 0 and the default, Online 1, Unknown 2.
 */
namespace Microsoft.Xna.Framework
{
	using System;

	[System.Serializable]
	public enum PowerLineStatus
	{
		Offline = 0,
		Online = 1,
		Unknown = 2,
	}
}
