/*
 * Finds a route between two cells with A* search over the cell neighbour graph, and writes the
 * ordered cells and a success or failure state into a Path. GeneratePath rejects null endpoints,
 * creates a Path in the Generating state and runs PlanPath. PlanPath keeps an open list sorted by
 * CellComparison, closes each expanded cell and records predecessors in CameFrom until the goal
 * comes off the front or the open list empties. ReconstructPath then follows CameFrom back to the
 * start. The four collections are instance fields cleared at the start of every search, so one
 * PlanPath call must finish before another begins on the same planner.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Syriren.Simulation.Worlds;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syriren.Simulation.PathPlanning
{
    class PathPlanner
    {
        private List<Cell> OpenSet { get; set; }
        private List<Cell> ClosedSet { get; set; }
        private Dictionary<Cell, Cell> CameFrom { get; set; }
        /// <summary>
        /// Per-cell A* costs: G counts steps taken from the start, H is the estimate to the goal,
        /// and F is their sum, which is used for ordering.
        /// </summary>
        private class Scores
        {
            public float F { get; set; }
            public float G { get; set; }
            public float H { get; set; }
        };
        private Dictionary<Cell, Scores> ScoresTable { get; set; }
        private class GeneratorConfig
        {
            public Path OutPath { get; set; }
            public World World { get; set; }
            public Cell StartCell { get; set; }
            public Cell EndCell { get; set; }
        };

        public PathPlanner()
        {
            OpenSet = new List<Cell>();
            ClosedSet = new List<Cell>();
            CameFrom = new Dictionary<Cell, Cell>();
            ScoresTable = new Dictionary<Cell, Scores>();
        }

        /// <summary>
        /// Orders cells by ascending F, so after sorting the cheapest candidate is first; equal F
        /// returns 0 and List.Sort is not stable, so ties may come out in any order. Both cells
        /// must already have a ScoresTable entry.
        /// </summary>
        public int CellComparison(Cell a, Cell b)
        {
            Scores sa = ScoresTable[a];
            Scores sb = ScoresTable[b];
            if (sa.F < sb.F)
                return -1;
            if (sa.F > sb.F)
                return 1;

            return 0;
        }

        /// <summary>
        /// Straight-line distance in which the floor index counts as 2 units of height. For
        /// example, (0,0) to (3,4) on the same floor gives 5, and the same cells one floor apart
        /// give sqrt(9+16+4) ≈ 5.39.
        /// </summary>
        private float HeuristicCostEstimate(Cell start, Cell end)
        {
            Vector3 seg = new Vector3((float)start.WorldX, (float)start.WorldZ, 2.0f * start.ParentRoom.Floor.FloorIndex);
            Vector3 segend = new Vector3((float)end.WorldX, (float)end.WorldZ, 2.0f * end.ParentRoom.Floor.FloorIndex);
            return (segend-seg).Length();
        }

        private void GeneratorFunc(object param)
        {
            GeneratorConfig gc = param as GeneratorConfig;
            PlanPath(gc.StartCell, gc.EndCell, gc.OutPath);
        }

        /// <summary>
        /// outPath.CurrentState must be Generating on entry, because the search loop runs only
        /// while that state holds and stops as soon as it changes.
        /// </summary>
        private void PlanPath(Cell startCell, Cell endCell, Path outPath)
        {
            // With start equal to end the one-cell path is set and the state becomes
            // GenerationSucceeded, so the loop below never runs and the failure branch after it is
            // skipped.
            if (startCell == endCell)
            {
                outPath.Cells = new Cell[] { endCell };
                outPath.CurrentState = Path.State.GenerationSucceeded;
            }

            OpenSet.Clear();
            ClosedSet.Clear();
            CameFrom.Clear();
            ScoresTable.Clear();

            OpenSet.Add(startCell);
            Scores startScores = new Scores();
            startScores.G = 0;
            startScores.H = HeuristicCostEstimate(startCell, endCell);
            startScores.F = startScores.G + startScores.H;
            ScoresTable[startCell] = startScores;
	        while (outPath.CurrentState == Path.State.Generating && OpenSet.Count > 0)
	        {
                // Re-sorting the whole open list on each pass puts the lowest F first; the goal is
                // accepted only when it is taken from the front, not when it is first reached as a
                // neighbour.
                OpenSet.Sort(CellComparison);
                Cell current = OpenSet[0];
                if (current == endCell)
                {
                    ReconstructPath(outPath, current);
                    outPath.CurrentState = Path.State.GenerationSucceeded;
                }
                else
                {
                    OpenSet.RemoveAt(0);
                    // Closed cells are never reconsidered, so a cell's G and predecessor are final
                    // once it has been expanded.
                    ClosedSet.Add(current); 
                    Scores currScores = ScoresTable[current];

                    foreach (Cell.Neighbour neighbour in current.Neighbours)
                    {
                        if (!ClosedSet.Contains(neighbour.NeighbourCell))
                        {
                            // Every move costs 1 whatever the distance between cells, so G is a
                            // step count.
                            float tentativeGScore = currScores.G + 1;
                            bool setCameFrom = false;

                            Scores neighbourScores = null;
                            if (ScoresTable.ContainsKey(neighbour.NeighbourCell))
                                neighbourScores = ScoresTable[neighbour.NeighbourCell];
                            else
                            {
                                neighbourScores = new Scores();
                                // These zero scores are always overwritten below: a cell without
                                // an entry is not yet in the open list, so it takes the
                                // setCameFrom branch.
                                neighbourScores.F = neighbourScores.G = neighbourScores.H = 0.0f;
                                ScoresTable[neighbour.NeighbourCell] = neighbourScores;
                            }

                            if (OpenSet.Contains(neighbour.NeighbourCell) == false)
                            {
                                OpenSet.Add(neighbour.NeighbourCell);
                                setCameFrom = true;
                            }
                            else if (tentativeGScore < neighbourScores.G)
                            {
                                // An already open cell is re-parented only for a strictly shorter
                                // route; an equal G keeps the first predecessor found.
                                setCameFrom = true;
                            }
                            else
                            {
                                setCameFrom = false;
                            }

                            if (setCameFrom)
                            {
                                CameFrom[neighbour.NeighbourCell] = current;
                                neighbourScores.G = tentativeGScore;
                                neighbourScores.H = HeuristicCostEstimate(neighbour.NeighbourCell, endCell);
                                neighbourScores.F = neighbourScores.G + neighbourScores.H;
                            }
                        }
                    }
                }
	        }

	        // This is reached when the open list empties without reaching the goal: every
	        // reachable cell was expanded, so no route exists.
	        if (outPath.CurrentState != Path.State.GenerationSucceeded)
	        {
		        Utils.Log("Planning Failed! No Route Existed!");
		        Utils.Log("\tStart Room: " + startCell.ParentRoom.Name + ", Cell [" + startCell.RoomX + "," + startCell.RoomZ + "]");
		        Utils.Log("\tEnd Room  : " + endCell.ParentRoom.Name + ", Cell [" + endCell.RoomX + "," + endCell.RoomZ + "]");
		        outPath.CurrentState = Path.State.GenerationFailed;
	        }
        }

        public Path GeneratePath(World world, Cell startCell, Cell endCell)
        {
            if (startCell == null || endCell == null)
            {
                throw new Exception("Path planner was passed NULL start/cells");
            }

            Path path = new Path() { Cells = null, CurrentState = Path.State.Generating };
            PlanPath(startCell, endCell, path);
            return path;
        }

        /// <summary>
        /// Walks predecessors back from the goal until it reaches a cell with no CameFrom entry,
        /// which is the start, inserting at the front so the array runs start to goal. For example,
        /// CameFrom {B:A, C:B} from goal C yields [A, B, C].
        /// </summary>
        private void ReconstructPath(Path outPath, Cell endCell)
        {
            Cell current = endCell;
            List<Cell> path = new List<Cell>();

            while (current != null)
            {
                path.Insert(0, current);
                if (CameFrom.ContainsKey(current))
                {
                    current = CameFrom[current];
                }
                else
                {
                    current = null;
                }
            }

            outPath.Cells = path.ToArray();
        }
    };
}
