/*
 * Four player slots; One through Four map to 0 through 3, declared out of order.
 */
namespace Microsoft.Xna.Framework
{
	using System;
	
	[System.Serializable]
	public enum PlayerIndex
	{
		Four = 3,
		One = 0,
		Three = 2,
		Two = 1,
	}
}
