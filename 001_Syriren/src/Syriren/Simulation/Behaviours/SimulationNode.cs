/*
 * Nullable per-node values for position, size, rotation and the other fields, all null until set,
 * so an unset value can be told apart from zero.
 */
namespace Syriren.Simulation.Behaviours
{
	public class SimulationNode
	{
		public float? PosX = null;
		public float? PosY = null;
		
		public float? SizeX = null;
		public float? SizeY = null;
		
		public float? Rotation = null;
		
		public float? R = null;
		public float? G = null;
		public float? B = null;
		public float? A = null;
		
		public float? U0 = null;
		public float? V0 = null;
		public float? USize = null;
		public float? VSize = null;
		
		
	}
}
