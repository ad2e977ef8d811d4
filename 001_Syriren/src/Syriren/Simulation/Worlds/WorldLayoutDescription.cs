/*
 * The house's layout as layout.xml describes it: floors of rooms side by side, each room built
 * from a room template, and the staircases between rooms on different floors.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Databases;

namespace Syriren.Simulation.Worlds
{
    public class WorldLayoutDescription
    {
        public List<Floor> Floors { get; set; }
        public List<Staircase> Staircases { get; set; }

        public WorldLayoutDescription()
        {
            Floors = new List<Floor>();
            Staircases = new List<Staircase>();
        }

        public RoomDesc FindRoom(string roomname)
        {
            foreach (Floor floor in Floors)
            {
                RoomDesc room = floor.Rooms.Find(r => r.Name == roomname);
                if (room != null)
                {
                    return room;
                }
            }
            return null;
        }

        /// <summary>
        /// WorldHeight is the floor's own height; rooms follow each other from WorldOffsetX.
        /// </summary>
        public class Floor
        {
            public string Name { get; set; }
            public int WorldOffsetX { get; set; }
            public int WorldHeight { get; set; }
            public List<RoomDesc> Rooms { get; set; }

            public Floor()
            {
                Rooms = new List<RoomDesc>();
            }
        }

        public class RoomDesc
        {
            public string Name { get; set; }
            public string DisplayName { get; set; }
            public string RoomTemplate { get; set; }
            public int Width { get; set; }
            /// <summary>0 takes the template's depth.</summary>
            public int Depth { get; set; }
            public bool Isolated { get; set; }
            /// <summary>Whether the room starts locked in a new game.</summary>
            public bool Locked { get; set; }

            /// <summary>
            /// One list per content slot (8); an empty layout list is filled from the room template.
            /// </summary>
            public List<TemplateContentList> PermittedContent { get; set; }
            public List<ContentInstance> ContentInstances { get; set; }

            public RoomDesc()
            {
                Locked = true;
                PermittedContent = new List<TemplateContentList>();
                ContentInstances = new List<ContentInstance>();
            }

            public TemplateContentList GetFilteredContentList(RoomTemplate.ContentSlot slot)
            {
                int i = (int)slot;
                return i >= 0 && i < PermittedContent.Count ? PermittedContent[i] : null;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// A content item placed in a room: its content name and state, at a cell of the room.
        /// </summary>
        public class ContentInstance
        {
            public string ContentType { get; set; }
            public string ContentState { get; set; }
            public int RoomPositionX { get; set; }
            public int RoomPositionY { get; set; }

            [XmlIgnore]
            public GraphicalEntityInstance GraphicalEntityInstance { get; set; }

            public ContentInstance()
            {
                ContentState = "Idle";
            }

            public override string ToString()
            {
                return ContentType + " (" + ContentState + ") at " + RoomPositionX + "," + RoomPositionY;
            }
        }

        /// <summary>
        /// Joins a cell of the lower room to a cell of the upper room (both named by room).
        /// </summary>
        public class Staircase
        {
            public string LowerFloorName { get; set; }
            public string UpperFloorName { get; set; }
            public int LowerCellX { get; set; }
            public int LowerCellZ { get; set; }
            public int UpperCellX { get; set; }
            public int UpperCellZ { get; set; }
            public string OnEnterActivity { get; set; }
            public string OnExitActivity { get; set; }
        }
    }
}
