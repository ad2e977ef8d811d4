/*
 * Models the building as floors of rooms, where each room is a grid of cells plus one centre cell
 * that stands for the whole room. Room.Initialise builds the grid from the room's location and its
 * floor's height. World.Initialise then links cells across RoomConnections in both directions, and
 * links each room's centre cell to the centre cells of the rooms its cells touch. RoomState tracks
 * per-slot content and a lock flag, and Room keeps those slots and the cells' content lists in
 * step when content is set or removed. World also offers room lookup by name and random cell
 * selection.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using static Syriren.Simulation.Databases.RoomTemplate;
using System.Linq;

namespace Syriren.Simulation.Worlds
{
    /// <summary>
    /// Runtime state of a room: one SlotState per ContentSlot value, an occupancy, and a Locked
    /// flag that starts true.
    /// </summary>
    public class RoomState
    {
        public RoomState()
        {
            SlotStates = new SlotState[(int)ContentSlot.ContentSlotCount];
            for (int s = 0; s < SlotStates.Count(); ++s)
            {
                SlotStates[s] = new SlotState();
            }

            Locked = true;
            RoomOccupancy = new Occupancy();
        }

        public WorldLayoutDescription.RoomDesc Desc { get; set; }
        public readonly SlotState[] SlotStates;
        public Occupancy RoomOccupancy { get; set; }
        public bool Locked { get; set; }
    }

    public class Room
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public int Width { get; set; }
        public int Depth { get; set; }
        public int LocationX { get; set; }
        public int LocationY { get; set; }
        public int LocationZ { get; set; }
        public bool Isolated { get; set; }
        public Floor Floor { get; set; }
        public RoomState CurrentState { get; set; }

        public Cell[,] Cells { get; set; }
        public Cell RoomCell { get; set; }
        /// <summary>
        /// Returns null for any coordinate outside 0..Width-1 by 0..Depth-1 instead of letting the
        /// array throw.
        /// </summary>
        public Cell GetCell(int x, int y)
        {
            if (x > -1 && x < Width && y > -1 && y < Depth)
            {
                return Cells[x, y];
            }
            return null;
        }

        /// <summary>
        /// Floor must be set beforehand, because every cell takes its WorldY from
        /// Floor.WorldHeight. A cell's world X and Z are the room location plus its grid index,
        /// e.g. LocationX 10 and x 2 give WorldX 12.
        /// </summary>
        public void Initialise()
        {
            Cells = new Cell[Width,Depth];
            for (int x=0; x<Width; ++x)
            {
                for (int y=0; y<Depth; ++y)
                {
                    Cells[x,y] = new Cell() 
                    { 
                        ParentRoom = this, 
                        RoomX = x, 
                        RoomZ = y, 
                        WorldX = LocationX+x, 
                        WorldY = this.Floor.WorldHeight, 
                        WorldZ = LocationZ+y 
                    };
                }
            }
            
            // Cell.Initialise runs in a separate second pass, so it is called only after every
            // cell of the grid has been created.
            for (int x=0; x<Width; ++x)
            {
                for (int y=0; y<Depth; ++y)
                {
                    Cells[x,y].Initialise();
                }
            }

            // The centre cell takes integer-halved coordinates, e.g. LocationX 10 and Width 5 give
            // 12. Its RoomX and RoomZ hold those world values rather than grid indices.
            RoomCell = new Cell();
            RoomCell.ParentRoom = this;
            RoomCell.WorldX = RoomCell.RoomX = LocationX + Width / 2;
            RoomCell.WorldZ = RoomCell.RoomZ = LocationZ + Depth / 2;
            RoomCell.Initialise();
            // A new RoomState is created here, so re-initialising a room resets every slot and
            // locks the room again.
            CurrentState = new RoomState();
        }

        /// <summary>
        /// Clears whatever the slot held, records the new instance as the slot's occupant, then
        /// places a new CellContent in the cell at the instance's room position. That position must
        /// fall inside the room, since GetCell returns null otherwise.
        /// </summary>
        public CellContent SetContent(ContentSlot contentSlot, WorldLayoutDescription.ContentInstance ci)
        {
	        RemoveContent(contentSlot);

            // Set the room state
            SlotState ss = CurrentState.SlotStates[(int)contentSlot];
            ss.SlotInstance = ci;
            ss.SlotOccupancy.SetState(OccupancyType.Occupied);

	        //Now add content to cell
	        Cell cell = GetCell(ci.RoomPositionX, ci.RoomPositionY);
	        CellContent content = new CellContent(null, ci);
	        content.AddContainingCell(cell);
	        cell.Content.Add(content);

	        return content;
        }

        /// <summary>
        /// A null or empty ContentType marks an empty slot and returns null. Otherwise the content
        /// is found in the cell at the instance's position by matching its InstanceDesc to the
        /// slot's instance.
        /// </summary>
        public CellContent GetContent(ContentSlot contentSlot)
        {
	        SlotState ss = CurrentState.SlotStates[(int)contentSlot];
            WorldLayoutDescription.ContentInstance ci = ss.SlotInstance;
	        if(string.IsNullOrEmpty(ci.ContentType))
	        {
		        return null;
	        }

	        Cell cell = GetCell(ci.RoomPositionX, ci.RoomPositionY);
	        CellContent cc = cell.Content.Find(findme => findme.InstanceDesc == ci);
            return cc;
        }

        /// <summary>
        /// Removes from the instance's cell every content entry whose InstanceDesc matches the
        /// slot's instance, then marks the slot Empty; the SlotInstance reference itself is left in
        /// place.
        /// </summary>
        public void RemoveContent(ContentSlot contentSlot)
        {
	        SlotState ss = CurrentState.SlotStates[(int)contentSlot];
            WorldLayoutDescription.ContentInstance ci = ss.SlotInstance;

	        //Now remove content from cell
	        Cell cell = GetCell(ci.RoomPositionX, ci.RoomPositionY);
	        cell.Content.RemoveAll(remme => remme.InstanceDesc == ci);

            //Set this slot to empty
            ss.SlotOccupancy.SetState(OccupancyType.Empty);
        }
    };

    public class Floor
    {
        public System.Collections.Generic.List<Room> Rooms { get; set; }
        public WorldLayoutDescription.Floor Desc { get; set; }
        public int WorldHeight { get; set; }
        public int FloorHeight { get; set; }
        public int FloorIndex { get; set; }

        public Floor()
        {
            Rooms = new System.Collections.Generic.List<Room>();
        }
    };

    public class World
    {
        public int Width { get; set; }
        public int Height { get; set; }
        /// <summary>
        /// Height of the top of the building, taken as the WorldHeight plus FloorHeight of the last
        /// floor in the list; e.g. 6 and 3 give 9. With no floors the result is 0.
        /// </summary>
        public int calculateWorldHeight
        {
            get
            {
                if (Floors.Count == 0)
                {
                    return 0;
                }
                int TopFloor = Floors.Count - 1;
                return Floors[TopFloor].WorldHeight + Floors[TopFloor].FloorHeight;
            }
        }

        public System.Collections.Generic.List<Floor> Floors { get; set; }
        public System.Collections.Generic.List<RoomConnection> RoomConnections { get; private set; }

        public WorldContent Content { get; private set; }

        public World()
        {
            Floors = new System.Collections.Generic.List<Floor>();
            RoomConnections = new System.Collections.Generic.List<RoomConnection>();
            Content = new WorldContent();
        }

        /// <summary>
        /// Must run after every room's Initialise, since it reads each room's Cells and RoomCell.
        /// </summary>
        public void Initialise()
        {
            //Just need to add the neighbours to the cells
            foreach (RoomConnection rc in RoomConnections)
            {
                // Each connection is added to both of its cells so traversal works in either
                // direction, and the connection object is carried with the neighbour.
                rc.CellA.AddNeighbour(rc.CellB, rc);
                rc.CellB.AddNeighbour(rc.CellA, rc);
            }

            foreach (Floor f in Floors)
            {
                foreach (Room r in f.Rooms)
                {
                    // Collects the distinct other rooms reached from any cell of this room; the
                    // Contains check keeps a room from being linked twice.
                    System.Collections.Generic.List<Room> neighbourRooms = new System.Collections.Generic.List<Room>();
                    for (int x = r.Cells.GetLowerBound(0); x <= r.Cells.GetUpperBound(0); ++x)
                    {
                        for (int y = r.Cells.GetLowerBound(1); y <= r.Cells.GetUpperBound(1); ++y)
                        {
                            Cell cell = r.Cells[x, y];
                            foreach (Cell.Neighbour n in cell.Neighbours)
                            {
                                if (n.NeighbourCell.ParentRoom != r && !neighbourRooms.Contains(n.NeighbourCell.ParentRoom))
                                {
                                    //Add neighbour
                                    neighbourRooms.Add(n.NeighbourCell.ParentRoom);
                                }
                            }
                        }
                    }

                    foreach (Room nr in neighbourRooms)
                    {
                        // Room-level links carry no connection object. Because connections were
                        // added both ways, each adjacent room pair ends up linked in both
                        // directions.
                        r.RoomCell.AddNeighbour(nr.RoomCell, null);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first room whose Name matches exactly, searching floors and rooms in list
        /// order, or null if none matches.
        /// </summary>
        public Room FindRoom(string roomname)
        {
            foreach (Floor f in Floors)
            {
                foreach (Room r in f.Rooms)
                {
                    if (r.Name == roomname)
                    {
                        return r;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Retries random floor, room and cell picks until it lands on a room that is neither
        /// Isolated nor locked. The loop first checks that such a room exists anywhere, so it
        /// returns null instead of looping when none does. Next() is non-negative, so each modulo
        /// gives an index in range.
        /// </summary>
        public Cell GetRandomRoomCell(System.Random rnd)
        {
            Cell ret = null;
            while (ret == null && Floors.Any(f => f.Rooms.Any(r => !r.Isolated && !r.CurrentState.Locked)))
            {
                Floor floor = Floors[rnd.Next() % Floors.Count];
                if (floor.Rooms.Any())
                {
                    Room room = floor.Rooms[rnd.Next() % floor.Rooms.Count];
                    if (!room.Isolated && !room.CurrentState.Locked)
                    {
                        ret = room.Cells[rnd.Next() % room.Cells.GetLength(0), rnd.Next() % room.Cells.GetLength(1)];
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Picks random cells of the given room until one has no content, and returns null when
        /// every cell already holds content; each pass rescans the whole grid for an empty cell.
        /// </summary>
        public Cell GetRandomRoomCell(Room room, System.Random rnd)
        {
            Cell ret = null;
            while (ret == null && room.Cells.Cast<Cell>().Any(c => c.Content.Count == 0))
            {
                ret = room.GetCell(rnd.Next() % room.Width, rnd.Next() % room.Depth);
                if (ret.Content.Count != 0)
                {
                    ret = null;
                }
            }

            return ret;
        }
    }
}
