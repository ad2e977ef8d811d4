/*
 * Turns a world's rooms and their content slots into graphical entity instances under one scene
 * parent. Default slot contents come from each room description's filtered content lists and are
 * written as type, state and occupancy. BuildSceneInstances then creates or updates one instance
 * per occupied slot and collects them in a new child container. Later edits (clearing a slot,
 * switching content, changing state) reuse the slot's instance objects and keep the world's
 * content list and the scene parent's container in step. State changes also shift the lifestyle
 * meter rates. BuildDefaultContent must run first, because it records the scene parent that the
 * create and clear paths use.
 */
using System;
using Microsoft.Xna.Framework;
using Syriren.Simulation.Databases;
using Syriren.Renderer.GraphicalEntities;
using System.Collections.Generic;
using System.Linq;
using Syriren.Simulation.Worlds;

namespace Syriren.Simulation.Worlds
{
    public class SceneBuilder
    {
        private World World;
        private Database Database;
        /// <summary>
        /// Set by BuildDefaultContent; ClearRoomSlot and CreateContent add to and remove from its
        /// child container, so they need it set first.
        /// </summary>
        private GraphicalEntityInstance SceneParent;
        /// <summary>
        /// Stamped as the container ID on the scene parent's children once BuildDefaultContent has
        /// rebuilt them.
        /// </summary>
        private string contentid = "hizzle";
        public SceneBuilder(World world, Simulator sim)
        {
            this.Database = sim.Database;
            this.World = world;
            this.SceneParent = null;
        }


        /// <summary>
        /// Hands the world and database to WorldGenerator.BuildWorld2; no instances are created
        /// here.
        /// </summary>
        public void BuildScene()
        {
            WorldGenerator.BuildWorld2(this.Database, this.World);
        }

        private WorldLayoutDescription.ContentInstance CreateContentInstance(string contentname, Vector2 location, GraphicalEntityInstance gei)
        {
            WorldLayoutDescription.ContentInstance ci = new WorldLayoutDescription.ContentInstance();
            InitContentInstance(contentname, location, gei, ci);
            return ci;
        }

        /// <summary>
        /// Stores the room-relative position truncated toward zero, so a location of (3.7, 1.2)
        /// gives RoomPositionX 3 and RoomPositionY 1; the state is always reset to Idle.
        /// </summary>
        private static void InitContentInstance(string contentname, Vector2 location, GraphicalEntityInstance gei, WorldLayoutDescription.ContentInstance ci)
        {
            ci.ContentType = contentname;
            ci.ContentState = "Idle";
            Vector2 pos = location;
            ci.RoomPositionX = (int)pos.X;
            ci.RoomPositionY = (int)pos.Y;
            ci.GraphicalEntityInstance = gei;
        }

        /// <summary>
        /// Fills default slot data for every room, then rebuilds the instance tree. The container
        /// ID is set afterwards because BuildSceneInstances replaces the child container.
        /// </summary>
        public void BuildDefaultContent(GraphicalEntityInstance sceneparent)
        {
            this.SceneParent = sceneparent;
            
            foreach(Floor f in this.World.Floors)
            {
                foreach(Room r in f.Rooms)
                {
                    this.BuildDefaultRoomContent(r);
                }
            }

            BuildSceneInstances(sceneparent);
            sceneparent.ChildInstances.ContainerID = this.contentid;
        }

        /// <summary>
        /// removes a content slot instance from a room
        /// </summary>
        /// <param name="room"></param>
        /// <param name="slot"></param>
        public void ClearRoomSlot(Room room, RoomTemplate.ContentSlot slot)
        {
            // The old cell content is read before RemoveContent, so it can still be taken out of
            // the world's content list afterwards.
            SlotState slotstate = room.CurrentState.SlotStates[(int)slot];
            CellContent oldcontent = room.GetContent(slot);
            room.RemoveContent(slot); 
            // The instance leaves the scene container and loses its child tree before the slot
            // forgets it.
            if(slotstate.SlotInstance.GraphicalEntityInstance != null)
            {
               this.SceneParent.ChildInstances.Remove(slotstate.SlotInstance.GraphicalEntityInstance);
               this.RemoveChildInstances(slotstate.SlotInstance.GraphicalEntityInstance);
               slotstate.SlotInstance.GraphicalEntityInstance = null;
            }
            // An empty content type makes BuildRoomInstances skip this slot on the next rebuild.
            slotstate.SlotInstance.ContentType = string.Empty;
            slotstate.SlotInstance.ContentState = string.Empty;
            if(oldcontent != null)
            {
                this.World.Content.Content.Remove(oldcontent);
            }
            
        }

        /// <summary>
        /// initialises a default instance into a specified slot - if that slot has a default content listed
        /// </summary>
        /// <param name="room"></param>
        /// <param name="slot"></param>
        public void BuildDefaultRoomContent(Room room, int slot)
        {
            // There are three outcomes. A slot whose list names a default content becomes Occupied
            // with that type in Idle. A slot with a list but no default is marked Empty. A slot
            // with no list is left unchanged. Only slot data is written here; instances come later
            // from BuildRoomInstances.
            WorldLayoutDescription.RoomDesc roomdesc = room.CurrentState.Desc;

            int i = slot;
                TemplateContentList tcl = roomdesc.GetFilteredContentList((RoomTemplate.ContentSlot)i);
                if(tcl != null && !string.IsNullOrEmpty(tcl.DefaultContent))
                {
                    room.CurrentState.SlotStates[i].SlotInstance.ContentType = tcl.DefaultContent;
                    room.CurrentState.SlotStates[i].SlotInstance.ContentState = "Idle";
                    room.CurrentState.SlotStates[i].SlotOccupancy.SetState(OccupancyType.Occupied);
                }
                else if( tcl != null )
                {
                    room.CurrentState.SlotStates[i].SlotOccupancy.SetState(OccupancyType.Empty);
                }
        }
        /// <summary>
        /// Adds all the content listed as default content for all the slots in this room
        /// </summary>
        /// <param name="room"></param>
        public void BuildDefaultRoomContent(Room room)
        {
            WorldLayoutDescription.RoomDesc roomdesc = room.CurrentState.Desc;

            // Applies the same three-way rule as the single-slot overload to every slot index from
            // 0 up to ContentSlotCount minus one.
            for (int i = 0; i < (int)RoomTemplate.ContentSlot.ContentSlotCount; i++)
            {
                TemplateContentList tcl = roomdesc.GetFilteredContentList((RoomTemplate.ContentSlot)i);
                if (tcl != null && !string.IsNullOrEmpty(tcl.DefaultContent))
                {
                    room.CurrentState.SlotStates[i].SlotInstance.ContentType = tcl.DefaultContent;
                    room.CurrentState.SlotStates[i].SlotInstance.ContentState = "Idle";
                    room.CurrentState.SlotStates[i].SlotOccupancy.SetState(OccupancyType.Occupied);
                }
                else if (tcl != null)
                {
                    room.CurrentState.SlotStates[i].SlotOccupancy.SetState(OccupancyType.Empty);
                }
            }
        }

        /// <summary>
        ///  builds all the child instance hierarchy of this scene. replaces existing containerInstance if present
        /// </summary>
        /// <param name="sceneparent"></param>
        public void BuildSceneInstances(GraphicalEntityInstance sceneparent)
        {
            // An existing tree is torn down first, so its subscene handlers are detached before
            // the new container is made.
            if(sceneparent.ChildInstances != null)
            {
                RemoveChildInstances(sceneparent);
            }
            // The handler is stored on the parent and subscribed to the database's LayoutChanged,
            // so a layout change tears down this parent's children.
            sceneparent.OnSubSceneChanged = ( object sender, EventArgs args) => RemoveChildInstances(sceneparent);
            this.Database.LayoutChanged += sceneparent.OnSubSceneChanged;
            

            sceneparent.ChildInstances = new GraphicalEntityInstanceContainer();
            sceneparent.ChildInstances.Clear();
            // Slots form the outer loop, so every room's slot 0 instance is added before any slot
            // 1 instance; with rooms A and B the order is A0, B0, A1, B1 and so on.
            for(int j = 0; j < (int)RoomTemplate.ContentSlot.ContentSlotCount; j++)
            {
                foreach (Floor f in this.World.Floors)
                {
                    foreach (Room r in f.Rooms)
                    {                        
                        BuildRoomInstances(r,  sceneparent, j);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the slot's offset within the room, and callers add the room's location to it.
        /// GetFilteredContentList must return a list for this slot here.
        /// </summary>
        private Vector2 GetSlotLocation(Room room, RoomTemplate.ContentSlot contentSlot)
        {
            TemplateContentList tcl = room.CurrentState.Desc.GetFilteredContentList(contentSlot);
            return tcl.Location;
        }

        /// <summary>
        /// builds an instances for content that exists in this room
        /// </summary>
        /// <param name="room"></param>
        public void BuildRoomInstances(Room room, GraphicalEntityInstance sceneparent, int slot)
        {
            {
                int i = slot;
                RoomTemplate.ContentSlot contentSlot = (RoomTemplate.ContentSlot)i;
                SlotState slotstate = room.CurrentState.SlotStates[i];
                // Empty slots and slots without a content type produce no instance.
                if (slotstate.SlotOccupancy.type == OccupancyType.Empty)
                {
                  return;
                }
                string contentname = slotstate.SlotInstance.ContentType;
                if (string.IsNullOrEmpty(contentname))
                {
                    return;
                }
                // Updates the slot's existing instance in place or, if there is none, creates one
                // that CreateContent also adds to the stored SceneParent.
                this.SetContentSlot(room, contentSlot, contentname);
                // a slot built before keeps its instance, which the fresh container lacks
                if (!sceneparent.ChildInstances.Contains(slotstate.SlotInstance.GraphicalEntityInstance))
                {
                    sceneparent.ChildInstances.Add(slotstate.SlotInstance.GraphicalEntityInstance);
                }
            }
        }

        /// <summary>
        /// Creates or updates instances for every occupied, named slot of one room. It does not add
        /// them to the given parent's container itself; only newly created ones join the stored
        /// SceneParent, through CreateContent.
        /// </summary>
        public void BuildRoomInstances(Room room, GraphicalEntityInstance sceneparent)
        {
            for (int i = 0; i < (int)RoomTemplate.ContentSlot.ContentSlotCount; i++)
            {
                RoomTemplate.ContentSlot contentSlot = (RoomTemplate.ContentSlot)i;
                SlotState slotstate = room.CurrentState.SlotStates[i];
                if (slotstate.SlotOccupancy.type == OccupancyType.Empty)
                {
                    continue;
                }
                string contentname = slotstate.SlotInstance.ContentType;
                if (string.IsNullOrEmpty(contentname))
                {
                    continue;
                }
                this.SetContentSlot(room, contentSlot, contentname);

            }
        }

        /// <summary>
        /// Switches a slot's content to another state of the same content. It adjusts the meter
        /// rates and records the new state. It then rebuilds the slot's existing instance from a
        /// clone of the new state's instance, placed at the room location plus the slot offset.
        /// </summary>
        public void ChangeContentState(Simulator simulator, Room room, RoomTemplate.ContentSlot contentSlot, string newcontentstate)
        {
            Vector2 roompos = new Vector2((float)room.LocationX, (float)room.LocationY);

            WorldLayoutDescription.ContentInstance current = room.CurrentState.SlotStates[(int)contentSlot].SlotInstance;

            Vector2 spotres = GetSlotLocation(room, contentSlot);

            WorldContentDescription cd = this.Database.GetContentByName(current.ContentType);
            if(cd != null)
            {
                // Moves the slot's lifestyle contribution from the old state to the new one: index
                // 2 takes fitness, 1 intellect and 0 creativity. A current FitnessLevel of 2 and a
                // new one of 5 raise rate 2 by 3. An unknown state contributes nothing on its
                // side.
                ContentStateDescription currentcsd = cd.GetState(current.ContentState);
                ContentStateDescription newcsd = cd.GetState(newcontentstate);
                if (currentcsd != null)
                {
                    simulator.CurrentGameData.PersonalityData.LifeStyleMeterRates[2] -= currentcsd.FitnessLevel;
                    simulator.CurrentGameData.PersonalityData.LifeStyleMeterRates[1] -= currentcsd.IntellectLevel;
                    simulator.CurrentGameData.PersonalityData.LifeStyleMeterRates[0] -= currentcsd.CreativityLevel;
                }
                if (newcsd != null)
                {
                    simulator.CurrentGameData.PersonalityData.LifeStyleMeterRates[2] += newcsd.FitnessLevel;
                    simulator.CurrentGameData.PersonalityData.LifeStyleMeterRates[1] += newcsd.IntellectLevel;
                    simulator.CurrentGameData.PersonalityData.LifeStyleMeterRates[0] += newcsd.CreativityLevel;
                }
            }
            // The state and rates are updated before the clone is tried, so they stay changed even
            // when no instance can be built for the new state.
            current.ContentState = newcontentstate;
            GraphicalEntityInstance referenceinstance = CreateDynamicContentInstance(current.ContentType, newcontentstate, spotres + roompos, Vector2.One);
            if (referenceinstance == null)
            {
                return;
            }

            // The slot keeps its own instance object; CopyInstance only clears its children and
            // copies between it and the clone.
            CopyInstance(current, referenceinstance);
            // init graphics etc
            ContentStateDescription contentstate = cd.GetState(newcontentstate);
            // The graphical entity named by the new state's template instance is used to
            // reinitialise the slot's instance.
            GraphicalEntity ge = this.Database.GetGraphicalEntityByName(contentstate.StateInstance.GraphicalEntityName);
            SyrirenUtils.InitEntityInstance(this.Database, current.GraphicalEntityInstance, ge);
        }

        /// <summary>
        /// Drops the child tree of the occupant's instance first, so its subscene handlers are
        /// detached. It then calls GraphicalEntityInstance.Copy with the occupant's instance and
        /// the clone; the occupant's reference is never replaced.
        /// </summary>
        private void CopyInstance(WorldLayoutDescription.ContentInstance currentoccupant,  GraphicalEntityInstance referenceinstance)
        {
            this.RemoveChildInstances(currentoccupant.GraphicalEntityInstance);
       
            GraphicalEntityInstance.Copy( currentoccupant.GraphicalEntityInstance, referenceinstance);
            
        }

        /// <summary>
        /// Chooses by whether the slot already has an instance. ChangeContent reuses it.
        /// CreateContent makes a new one and registers it with the room, the world content list and
        /// the scene parent.
        /// </summary>
        public void SetContentSlot(Room room, RoomTemplate.ContentSlot contentSlot, string newcontentname)
        {
            GraphicalEntityInstance current = room.CurrentState.SlotStates[(int)contentSlot].SlotInstance.GraphicalEntityInstance;
            if (current != null)
            {
                this.ChangeContent(room, contentSlot, newcontentname);
            }
            else
            {
                this.CreateContent(room, contentSlot, newcontentname);
            }
        }

        /// <summary>
        /// Content always restarts in Idle. The wallpaper stretch works on the size that
        /// CopyInstance left, and InitContentInstance then records the new type, Idle and the
        /// room-relative slot position.
        /// </summary>
        private void ChangeContent(Room room, RoomTemplate.ContentSlot contentSlot, string newcontentname)
        {
            Vector2 roompos = new Vector2((float)room.LocationX, (float)room.LocationY);

            WorldLayoutDescription.ContentInstance current = room.CurrentState.SlotStates[(int)contentSlot].SlotInstance;

            Vector2 spotres = GetSlotLocation(room, contentSlot);

            GraphicalEntityInstance referenceinstance = CreateDynamicContentInstance(newcontentname, "Idle", spotres + roompos, Vector2.One);

            CopyInstance(current, referenceinstance);

            SetupWallpaper(room, contentSlot, current);

            InitContentInstance(newcontentname, spotres, current.GraphicalEntityInstance, current);
        }

        private static void SetupWallpaper(Room room, RoomTemplate.ContentSlot contentSlot, WorldLayoutDescription.ContentInstance currentoccupant)
        {
            // Only the wallpaper slot changes. The instance is widened to the room's width and its
            // texture matrix is scaled on X by the same ratio: a 4-wide wallpaper in a 12-wide
            // room gets Size.X 12 and an X scale of 3. The animator is then updated with zero
            // elapsed time.
            if(contentSlot == RoomTemplate.ContentSlot.Wallpaper)
            {
                GraphicalEntityInstance gei = currentoccupant.GraphicalEntityInstance;
                float currentsizex = gei.Size.X;
                int roomwidth = room.Width;
                gei.Size = new Vector2(roomwidth, gei.Size.Y);
                gei.Animator.TextureMatrix *= Matrix.CreateScale(((float)roomwidth) / currentsizex,1.0f,1.0f);
                gei.Animator.Update(0.0f, true);
            } 

        }

        /// <summary>
        /// Clones the Idle instance at the room's location plus the slot offset and wraps it in a
        /// content instance stored in the room. The returned cell content joins the world's content
        /// list and the instance joins SceneParent's container. The wallpaper stretch is applied
        /// last.
        /// </summary>
        private void CreateContent(Room room, RoomTemplate.ContentSlot contentSlot, string newcontentname)
        {
            Vector2 roompos = new Vector2((float)room.LocationX, (float)room.LocationY);
            Vector2 spotres = GetSlotLocation(room, contentSlot);

            GraphicalEntityInstance referencedinstance = CreateDynamicContentInstance(newcontentname, "Idle", spotres + roompos, Vector2.One);
            WorldLayoutDescription.ContentInstance currentoccupant = CreateContentInstance(newcontentname, spotres, referencedinstance);

            CellContent newcontent = room.SetContent(contentSlot, currentoccupant);
            this.World.Content.Content.Add(newcontent);

            this.SceneParent.ChildInstances.Add(currentoccupant.GraphicalEntityInstance);
            SetupWallpaper(room, contentSlot, currentoccupant);
        }

        /// <summary>
        /// Works depth-first, so children are torn down before their parent. Each instance's
        /// subscene handler is detached from its subscene node, and the container is set to null
        /// rather than emptied. An instance with no container returns at once.
        /// </summary>
        private void RemoveChildInstances(GraphicalEntityInstance gei)
        {
            if (gei.ChildInstances == null)
            {
                return;
            }
            foreach (GraphicalEntityInstance child in gei.ChildInstances)
            {
                this.RemoveChildInstances(child);
            }
            if (!string.IsNullOrEmpty(gei.SubScene))
            {
                SubSceneNode node = this.Database.SubScenes.GetSubScene(gei.SubScene);
                if (node != null)
                    node.OnSceneChanged -= gei.OnSubSceneChanged;
            }
            gei.ChildInstances = null;
        }

        /// <summary>
        /// Copy-constructs the source, suffixes the name, offsets the location and scales the size
        /// per component. A source at (0, 1) with pos (10, 2) ends at (10, 3), and a size of
        /// Vector2.One leaves the size unchanged. ResyncRuntimeValues runs after these changes.
        /// </summary>
        private GraphicalEntityInstance CloneInstance(GraphicalEntityInstance source, Vector2 pos, Vector2 size)
        {

            GraphicalEntityInstance referenceentity = new GraphicalEntityInstance(source);
            referenceentity.Name += "_cloned";
            referenceentity.Location += pos;
            referenceentity.Size *= size;
            referenceentity.ResyncRuntimeValues();

            return referenceentity;
        }

        /// <summary>
        /// Returns null when the content name or the state is unknown; otherwise returns a clone of
        /// that state's template instance offset by pos.
        /// </summary>
        private GraphicalEntityInstance CreateDynamicContentInstance(string contentname, string contentstate, Vector2 pos, Vector2 size)
        {
            WorldContentDescription wd = this.Database.GetContentByName(contentname);
            if (wd != null)
            {
                ContentStateDescription contentstate2 = wd.GetState(contentstate);
                if (contentstate2 == null)
                {
                    return null;
                }
                GraphicalEntityInstance sourceref = contentstate2.StateInstance;
                GraphicalEntityInstance referenceentity = this.CloneInstance(sourceref, pos, size);

                return referenceentity;
            }
            return null;
        }

        /// <summary>
        /// Only clears the room's Locked flag.
        /// </summary>
        public void UnlockRoom(Room mRoom)
        {
            mRoom.CurrentState.Locked = false;
        }
    }
}
