/*
 * Builds the world from the layout: floors stacked by their heights, rooms side by side from each
 * floor's offset, a grid of cells per room, doors between neighbouring rooms and the layout's
 * staircases. Every rebuild starts from scratch, with the rooms locked as the layout says.
 */
using System;
using System.Collections.Generic;
using Syriren.Simulation.Databases;

namespace Syriren.Simulation.Worlds
{
    /// <summary>
    /// Lays the floors out bottom to top, each one starting at the sum of the heights below it, and
    /// the rooms of a floor left to right from its offset. Doors join each pair of neighbouring
    /// rooms when neither is isolated, and staircases are added only after every room exists,
    /// because they are found by name. Each room's permitted content is padded from its template,
    /// and rooms the layout leaves unlocked are marked occupied. The world's size is set before
    /// World.Initialise is called.
    /// </summary>
    public static class WorldGenerator
    {
        public static void BuildWorld2(Database database, World world)
        {
            // Floors, connections and content are cleared first, so a rebuild does not add to the
            // old world.
            world.Floors.Clear();
            world.RoomConnections.Clear();
            world.Content.Content = new List<CellContent>();

            WorldLayoutDescription layout = database.WorldLayout;
            // For example, floors with heights 3 and 4 start at 0 and 3, and the world ends up 7
            // high.
            int worldHeight = 0;
            int worldWidth = 0;
            for (int i = 0; i < layout.Floors.Count; i++)
            {
                WorldLayoutDescription.Floor floorDesc = layout.Floors[i];
                var floor = new Floor { Desc = floorDesc, FloorIndex = i, WorldHeight = worldHeight, FloorHeight = floorDesc.WorldHeight };
                world.Floors.Add(floor);

                // For example, an offset of 2 and room widths of 4 and 5 put the rooms at 2 and 6,
                // and x ends at 11.
                int x = floorDesc.WorldOffsetX;
                Room previous = null;
                foreach (WorldLayoutDescription.RoomDesc roomDesc in floorDesc.Rooms)
                {
                    Room room = BuildRoom(database, roomDesc, floor, x);
                    if (previous != null && !previous.Isolated && !room.Isolated)
                    {
                        // The door joins the previous room's last cell in row 0 to the new room's
                        // first cell.
                        AddConnection(world, RoomConnection.Type.Door, previous.GetCell(previous.Width - 1, 0), room.GetCell(0, 0), null, null);
                    }
                    previous = room;
                    x += roomDesc.Width;
                }
                // The world width is the right edge of the widest floor, offset included.
                worldWidth = Math.Max(worldWidth, x);
                worldHeight += floorDesc.WorldHeight;
            }

            foreach (WorldLayoutDescription.Staircase staircase in layout.Staircases)
            {
                // The staircase's floor names are looked up as room names; if either room is
                // missing, the staircase is skipped.
                Room lower = world.FindRoom(staircase.LowerFloorName);
                Room upper = world.FindRoom(staircase.UpperFloorName);
                if (lower != null && upper != null)
                {
                    AddConnection(world, RoomConnection.Type.Staircase,
                        lower.GetCell(staircase.LowerCellX, staircase.LowerCellZ), upper.GetCell(staircase.UpperCellX, staircase.UpperCellZ),
                        staircase.OnEnterActivity, staircase.OnExitActivity);
                }
            }

            world.Width = worldWidth;
            world.Height = worldHeight;
            world.Initialise();
        }

        private static Room BuildRoom(Database database, WorldLayoutDescription.RoomDesc roomDesc, Floor floor, int x)
        {
            // The room's depth comes from the layout when it is positive or there is no template;
            // otherwise it is the template's RoomDimensions.Y, truncated to an int.
            RoomTemplate template = database.GetRoomTemplate(roomDesc.RoomTemplate);
            var room = new Room
            {
                Name = roomDesc.Name,
                DisplayName = roomDesc.DisplayName,
                Width = roomDesc.Width,
                Depth = roomDesc.Depth > 0 || template == null ? roomDesc.Depth : (int)template.RoomDimensions.Y,
                LocationX = x,
                LocationY = floor.WorldHeight,
                Isolated = roomDesc.Isolated,
                Floor = floor
            };
            room.Initialise();
            room.CurrentState.Desc = roomDesc;

            // one content list per slot: what the layout leaves out comes from the room template
            for (int s = roomDesc.PermittedContent.Count; s < (int)RoomTemplate.ContentSlot.ContentSlotCount; s++)
            {
                // This grows the layout's own list, so a later rebuild finds it full and takes
                // nothing more from the template. With 3 layout entries, slots 3 onward are filled
                // here, or set to null when there is no template.
                roomDesc.PermittedContent.Add(template == null ? null : template.GetContent((RoomTemplate.ContentSlot)s));
            }

            room.CurrentState.Locked = roomDesc.Locked;
            // Only unlocked rooms are set to Occupied.
            if (!roomDesc.Locked)
            {
                room.CurrentState.RoomOccupancy.SetState(OccupancyType.Occupied);
            }
            floor.Rooms.Add(room);
            return room;
        }

        private static void AddConnection(World world, RoomConnection.Type type, Cell a, Cell b, string onEnter, string onExit)
        {
            // If either cell is null, no connection is added and nothing is reported.
            if (a == null || b == null)
            {
                return;
            }
            world.RoomConnections.Add(new RoomConnection { ConnectionType = type, CellA = a, CellB = b, OnEnterActivity = onEnter, OnExitActivity = onExit });
        }
    }
}
