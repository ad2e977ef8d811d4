/*
 * Holds a planned route as an array of cells plus its generation state.
 */
using Syriren.Simulation.Worlds;

namespace Syriren.Simulation.PathPlanning
{
	public class Path
	{
		public enum State
		{
			Generating = 0,
			GenerationSucceeded,
			GenerationFailed,
		}

		public Path()
		{
		}

		/// <summary>
		/// Shares the source's Cells array.
		/// </summary>
		public Path(Path me)
		{
			Cells = me.Cells;
			CurrentState = me.CurrentState;
		}

		public Cell[] Cells { get; set; }
		public State CurrentState { get; set; }
	}
}
