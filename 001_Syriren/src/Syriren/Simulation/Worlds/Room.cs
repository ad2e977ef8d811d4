/*
 * Models a room's grid of cells. Each cell knows its room and world coordinates, the content
 * placed on it, and its neighbouring cells together with the connection used to reach them.
 */
using System.Collections.Generic;
using Syriren.Simulation.Databases;

namespace Syriren.Simulation.Worlds
{
    /// <summary>
    /// A placed content item that can span several cells, which are listed in ContainerCells.
    /// </summary>
    public class CellContent
    {
        public WorldLayoutDescription.ContentInstance InstanceDesc
        {
            get;
            set;
        }

        public List<Cell> ContainerCells
        {
            get;
            private set;
        }

        public CellContent(WorldContentDescription desc, WorldLayoutDescription.ContentInstance contentInstance)
        {
            ContainerCells = new List<Cell>();
            InstanceDesc = contentInstance;
        }

        public void AddContainingCell(Cell containingCell)
        {
            ContainerCells.Add(containingCell);
        }

        public void AddContainingCells(IEnumerable<Cell> containingCells)
        {
            ContainerCells.AddRange(containingCells);
        }
    }

    /// <summary>
    /// Initialise reads ParentRoom, RoomX and RoomZ, so those must be set before it is called.
    /// </summary>
    public class Cell
    {
        public Room ParentRoom { get; set; }

        public int RoomX { get; set; }

        public int RoomZ { get; set; }

        public int WorldX { get; set; }

        public int WorldY { get; set; }

        public int WorldZ { get; set; }

        public List<CellContent> Content{get; private set; }

        public class Neighbour
        {
            public Cell NeighbourCell { get; set; }
            public RoomConnection Connection { get; set; }
        }

        public List<Neighbour> Neighbours { get; private set; }

        /// <summary>
        /// Must run before any content or neighbours are added, because it creates both lists.
        /// Within the room it links up to eight surrounding cells with no connection; AddNeighbour
        /// can also be called with a RoomConnection for other links.
        /// </summary>
        public void Initialise()
        {
            Neighbours = new List<Neighbour>();
            Content = new List<CellContent>();

            if (ParentRoom != null)
            {
                //build the neighbours
                AddNeighbour(ParentRoom.GetCell(RoomX - 1, RoomZ + 1), null);
                AddNeighbour(ParentRoom.GetCell(RoomX, RoomZ + 1), null);
                AddNeighbour(ParentRoom.GetCell(RoomX + 1, RoomZ + 1), null);

                AddNeighbour(ParentRoom.GetCell(RoomX - 1, RoomZ), null);
                AddNeighbour(ParentRoom.GetCell(RoomX + 1, RoomZ), null);

                AddNeighbour(ParentRoom.GetCell(RoomX - 1, RoomZ - 1), null);
                AddNeighbour(ParentRoom.GetCell(RoomX, RoomZ - 1), null);
                AddNeighbour(ParentRoom.GetCell(RoomX + 1, RoomZ - 1), null);
            }
        }

        

        /// <summary>
        /// Null cells are skipped, so any position for which GetCell returns null simply adds no
        /// neighbour.
        /// </summary>
        public void AddNeighbour(Cell cell, RoomConnection connection)
        {
            if (cell != null)
            {
                Neighbours.Add(new Cell.Neighbour 
                { 
                    NeighbourCell = cell,
                    Connection = connection
                });
            }
        }
    }
}
