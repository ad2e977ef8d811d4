using System;

namespace TalmeTia.Common
{
	[Serializable]
	public class Touch
	{
		public int 					ID;
		public Vector 				Position;
		
		public enum State { Invalid, Started, Moving, Finished };
		public State				CurrentState;
		
		public object 				Owner;	// To prevent other GUIs interfering with each other
	}
}
