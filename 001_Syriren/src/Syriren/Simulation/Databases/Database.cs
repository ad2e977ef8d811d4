/*
 * Loads the simulation's data set from a folder of XML files into one array slot per kind of data,
 * exposes each slot through a typed property, and writes the data back on Save. Initialise records
 * the folder and builds one DataFileRecord per data set, each holding load and save delegates plus
 * file watchers. It then turns watching on and runs every load action once; later changes to a
 * watched file rerun that record's load. XML loads store their result in LoadedDataObjects, then
 * run validation and raise DatabaseLoaded. Behaviours load into the Behaviours property instead,
 * and the GUI solution loads only outside wallpaper mode; the remaining methods are lookups over
 * the loaded slots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Syriren.Renderer;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Behaviours;
using Syriren.Simulation.Worlds;
using TalmeTia.Elements;
using System.Diagnostics;
using TalmeTia.Loaders;
using Syriren.NodeGraph.CustomNodes;
using Syriren.OSSpecific;
using Syriren.Renderer.TexureAtlas;
using NodeGraphControl;
using Syriren.Audio;
using Syriren.Simulation;

namespace Syriren.Simulation.Databases
{	
	public class Database
	{
		#region Structs and Classes

        /// <summary>
        /// Empty List subclasses give XmlSerializer a concrete root type for activities.xml and
        /// content.xml, and let the typed properties below recover the slot with a single as-cast.
        /// </summary>
        public class ActivityDatabase : List<ActivityDescription> { }
		public class WorldContentDatabase : List<WorldContentDescription> { }

        /// <summary>
        /// Root object of graphics.xml. Entities, Instances and Atlases round-trip through XML,
        /// while the two runtime lists exist only in memory.
        /// </summary>
        public class GraphicalDatabase
        {
            /// <summary>
            /// XmlSerializer builds objects through this parameterless constructor, so the runtime
            /// lists and a default atlas set exist even after deserialization; an Atlases element
            /// in the file replaces the default through the public setter.
            /// </summary>
            public GraphicalDatabase()
            {
                this.RuntimeInstances = new List<GraphicalEntityInstanceContainer>();
                this.ScreenSpaceRuntimeInstances = new List<GraphicalEntityInstanceContainer>();
                this.Atlases = new AtlasDatabase();
            }
            #region Public Members

            public GraphicalEntityContainer Entities { get; set; }
            public GraphicalEntityInstanceKeyedContainer Instances { get; set; }
            public AtlasDatabase Atlases { get; set; }
            /// <summary>
            /// Excluded from serialization, so these lists start empty on every load and are never
            /// written back to graphics.xml.
            /// </summary>
            [XmlIgnore]
            public List<GraphicalEntityInstanceContainer> RuntimeInstances { get; private set; }
            [XmlIgnore]
            public List<GraphicalEntityInstanceContainer> ScreenSpaceRuntimeInstances { get; private set; }

			#endregion
		}

		#endregion

        #region Private Members

        /// <summary>
        /// Each value is an index into LoadedDataObjects, and NumberOf sizes that array, so a new
        /// kind of data must be added before NumberOf to get its own slot.
        /// </summary>
        enum LoadedDataObjectType
        {
            Activities,
            WorldContent,
            WorldLayout,
            WorldProperties,
            Graphics,
            Behaviours,
			RoomTemplates,
            Subscenes,
            GUI,
            SimulatorTweaks,
            Audio,
            NumberOf
        }

        /// <summary>
        /// File names are relative to the base path handed to Initialise and CreateNewDatabase.
        /// </summary>
        static string SimulatorTweaksFilename = "simulator.xml";
        static string WorldDatabaseFilename = "world.xml";
        static string ActivityDatabaseFilename = "activities.xml";
        static string ContentDatabaseFilename = "content.xml";
        static string LayoutDatabaseFilename = "layout.xml";
        static string GraphicsDatabaseFilename = "graphics.xml";
        static string BehaviourDatabaseFilename = "behaviours.xml";
        static string RoomTemplatesDatabaseFilename = "roomtemplates.xml";
        static string SubSceneDatabaseFilename = "subscenes.xml";
        static string AudioDatabaseFilename = "audio.xml";

		#endregion

		#region Data File Record Handling

		/// <summary>
		/// Ties one data set to the files it is read from, the delegate that reloads it and the
		/// delegate that writes it out.
		/// </summary>
		class DataFileRecord
		{
			#region Private Members

			/// <summary>
			/// Pairs a watched file name (without directory) with the FileSystemWatcher observing
			/// it.
			/// </summary>
			class FileRecord
			{
				#region Public Members

                public string Filename { get; set; }
                public FileSystemWatcher Watcher { get; set; }

				#endregion
			}

			#endregion

			#region Public Members

            /// <summary>
            /// Invoked by ForceLoadAllData and by any watcher's Changed event; both receive this
            /// record as the argument.
            /// </summary>
            public Action<DataFileRecord> DataLoadAction { get; set; }
            public Action<DataFileRecord> DataSaveAction { get; set; }

            List<FileRecord> FileRecords { get; set; }

            public DataFileRecord()
            {
                FileRecords = new List<FileRecord>();
            }

            /// <summary>
            /// Watchers are created disabled, so no reload fires until this is called with true.
            /// </summary>
            public void EnableHotloading(bool enable)
            {
                foreach (var record in FileRecords)
                    record.Watcher.EnableRaisingEvents = enable;
            }

            /// <summary>
            /// Splits the path so the watcher observes the directory with the file name as its
            /// filter, which limits events to that one file.
            /// </summary>
            public void AddFile(string fullFilename)
            {
                RemoveFile(fullFilename);

                var path = Path.GetDirectoryName(fullFilename);
                var filename = Path.GetFileName(fullFilename);
                var filerecord = new FileRecord();
                filerecord.Filename = filename;
                filerecord.Watcher = new FileSystemWatcher(path, filename);
                // FileSystemWatcher raises Changed on a thread-pool thread when no synchronizing
                // object is set, so a reload triggered here runs off the caller's thread.
                filerecord.Watcher.Changed += delegate(object o, object e)
                {
                    if (DataLoadAction != null)
                        DataLoadAction(this);
                };
                // Kept off until EnableHotloading(true), so adding files never starts reloads by
                // itself.
                filerecord.Watcher.EnableRaisingEvents = false;
                FileRecords.Add(filerecord);
            }

            /// <summary>
            /// Finds the first record whose stored file name matches case-insensitively, stops its
            /// watcher and drops it; an unknown name does nothing.
            /// </summary>
            public void RemoveFile(string filename)
            {
                FileRecord foundRecord = null;
                foreach (var record in FileRecords)
                {
                    if (string.Compare(filename, record.Filename, true) == 0)
                    {
                        foundRecord = record;
                        break;
                    }
                }

                if (foundRecord != null)
                {
                    foundRecord.Watcher.EnableRaisingEvents = false;
                    FileRecords.Remove(foundRecord);
                }
            }

			#endregion
        }

        /// <summary>
        /// Builds the record for one XML-serialized data set. The load delegate fills
        /// LoadedDataObjects at the slot for dataType, and the save delegate writes that slot back
        /// to the same file, so type must match what is stored there.
        /// </summary>
        DataFileRecord SetupXmlDataFileRecord(string filename, Type type, LoadedDataObjectType dataType, Action<object> postLoadAction)
        {
            var record = new DataFileRecord();
            record.AddFile(filename);
            // Serializes whatever is currently in the slot, so a slot that was never loaded is
            // written as it stands.
            record.DataSaveAction = delegate(DataFileRecord r)
            {
                var data = LoadedDataObjects[(int)dataType];
				var xmlSerializer = new XmlSerializer(type);
                using (var s = FileWrapper.OpenWriteStream(filename))
				{
					xmlSerializer.Serialize(s, data);
				}
            };
            // A missing file is not an error here: a fresh default instance of type takes its
            // place, which needs a public parameterless constructor, and it is stored like a
            // loaded file.
            record.DataLoadAction = delegate(DataFileRecord r)
            {
                var xmlSerializer = new XmlSerializer(type);
                try
                {
                    //Try to deserialize the content.
                    object data = null;
                    try
                    {
                        using (var s = FileWrapper.OpenReadStream(filename))
                        {
                            data = xmlSerializer.Deserialize(s);
                        }
                    }
                    catch (FileNotFoundException)
                    {
                        //Create a new database if one doesn't already exist.
                        data = Activator.CreateInstance(type);
                    }

                    // The slot is replaced only after deserialization succeeded or a default was
                    // built, so earlier data stays in place until the new object is complete.
                    LoadedDataObjects[(int)dataType] = data;

                    // Runs after the slot is set, so validation and DatabaseLoaded handlers
                    // already see the new data.
                    if (postLoadAction != null)
                        postLoadAction(data);
                }
                catch (Exception ex)
                {

                }
            };

            DataFileRecords.Add(record);
            return record;
        }
        /// <summary>
        /// Returns null and registers nothing when the solution file is absent. No file is added to
        /// this record, so the GUI is never hot-reloaded and loads only through ForceLoadAllData.
        /// </summary>
        DataFileRecord SetupGUIFileRecord(string filename, LoadedDataObjectType dataType)
        {
            if (FileWrapper.Exists(filename) == false)
                return null;
            
            var record = new DataFileRecord();
            // Save calls every record's save delegate without a null check, so this no-op must be
            // set.
            record.DataSaveAction = delegate(DataFileRecord r) { /*not used*/ };
            record.DataLoadAction = delegate(DataFileRecord r)
            {
				var s = new Stopwatch();
				s.Start();

                var gui = SolutionLoader.Load(filename);
				// The solution's projects are loaded before it is stored, so readers of
				// GuiSolution get a fully loaded solution.
				gui.LoadAllProjects();
                LoadedDataObjects[(int)dataType] = gui;

				s.Stop();
				// Converts ticks to seconds; for example 2,500,000 ticks at a frequency of
				// 10,000,000 logs 0.25.
				var duration = (float)s.ElapsedTicks / (float)Stopwatch.Frequency;
				Utils.Log("Gui Loaded In " + duration);
            };
            DataFileRecords.Add(record);

            return record;
        }

        /// <summary>
        /// Behaviours are kept as a node-graph tree file plus a separate XmlSerializer file of
        /// collections. Both files are watched by the same record, so a change to either reloads
        /// both.
        /// </summary>
        DataFileRecord SetupBehaviourFileRecord(string path) 
        {
            var record = new DataFileRecord();
            DataFileRecords.Add(record);

            record.AddFile(path);

            // For "behaviours.xml" this yields "behaviours.collections.xml".
            var collectionsFilename = Path.ChangeExtension(path, ".collections" + Path.GetExtension(path));
            record.AddFile(collectionsFilename);

            // Replaces the whole Behaviours object instead of updating it, so code holding the old
            // BehaviourDatabase keeps the stale copy after a reload.
            record.DataLoadAction += delegate(DataFileRecord r)
            {
                Behaviours = new BehaviourDatabase();
                Behaviours.Behaviours = new List<Behaviour>();

                var xmlTree = new NodeGraphControl.Xml.XmlTree("Behaviours");
                using (var s = FileWrapper.OpenReadStream(path))
                {
                    xmlTree.LoadXML(s);
                }

                // Each child of the root element becomes one Behaviour with its own graph
                // container, named from its BehaviourName parameter.
                foreach (var child in xmlTree.m_rootNode.m_childNodes)
                {
                    var behaviour = new Behaviour();
                    Behaviours.Behaviours.Add(behaviour);
                    behaviour.graphview = new NodeGraphContainer(child);
                    behaviour.Name = child.GetParameter("BehaviourName");
                    // The root node is resolved by name within that behaviour's graph; the as-cast
                    // leaves RootNode null when the named node is not a SimulationGraphNode.
                    behaviour.RootNode = behaviour.graphview.GetNamedNode(child.GetParameter("RootNode")) as SimulationGraphNode;
                }

                // The collections file is optional on load, and an empty list stands in when it
                // does not exist.
                if (FileWrapper.Exists(collectionsFilename))
                {
                    var serializer = new XmlSerializer(typeof(List<BehaviourCollection>));
                    using (var s = FileWrapper.OpenReadStream(collectionsFilename))
                    {
                        Behaviours.BehaviourCollections = serializer.Deserialize(s) as List<BehaviourCollection>;
                    }
                }
                else
                {
                    Behaviours.BehaviourCollections = new List<BehaviourCollection>();
                }
            };
            // Rebuilds the tree from scratch, writing the same BehaviourName and RootNode
            // parameters that the load delegate reads back.
            record.DataSaveAction += delegate(DataFileRecord r)
            {
                var xmlTree = new NodeGraphControl.Xml.XmlTree("Behaviours");

                foreach (var b in Behaviours.Behaviours)
                {
                    var node = b.graphview.SerializeToXML(xmlTree.m_rootNode);
                    node.AddParameter("BehaviourName", b.Name);
                    // Each behaviour needs a RootNode here, since its name is read without a null
                    // check.
                    node.AddParameter("RootNode", b.RootNode.Name);
                    xmlTree.m_rootNode.AddChild(node);
                }

                xmlTree.SaveXML(path);

                var serializer = new XmlSerializer(Behaviours.BehaviourCollections.GetType());
                using (var s = FileWrapper.OpenWriteStream(collectionsFilename))
                {
                    serializer.Serialize(s, Behaviours.BehaviourCollections);
                }
            };

            return record;
        }

		/// <summary>
		/// Runs each record's load action once, in the order SetupDataFileRecords registered them.
		/// </summary>
		void ForceLoadAllData()
		{
            foreach (var record in DataFileRecords)
            {
                if (record.DataLoadAction != null)
                    record.DataLoadAction(record);
            }
		}

        /// <summary>
        /// Registers one record per data set under basePath. The order of registration is the order
        /// of the initial load.
        /// </summary>
        private void SetupDataFileRecords(string basePath, bool isWallpaper)
        {
            DataFileRecords.Clear();

            // Each XML load validates the data and then raises DatabaseLoaded, so subscribers are
            // notified once per file loaded, including every hot reload.
            var genericPostLoad = new Action<object>((obj) =>
            {
                ValidateDatabase();
                DatabaseUpdated();
            });

            // Graphics run the generic steps first and then SortEntities.
            var graphicsPostLoad = new Action<object>((obj) =>
            {
                genericPostLoad(obj);
                SortEntities();
            });

            SetupXmlDataFileRecord(Path.Combine(basePath, SimulatorTweaksFilename), typeof(SimulatorTweaks), LoadedDataObjectType.SimulatorTweaks, genericPostLoad);
            SetupXmlDataFileRecord(Path.Combine(basePath, ActivityDatabaseFilename), typeof(ActivityDatabase), LoadedDataObjectType.Activities, genericPostLoad);
            SetupXmlDataFileRecord(Path.Combine(basePath, ContentDatabaseFilename), typeof(WorldContentDatabase), LoadedDataObjectType.WorldContent, genericPostLoad);
            SetupXmlDataFileRecord(Path.Combine(basePath, LayoutDatabaseFilename), typeof(WorldLayoutDescription), LoadedDataObjectType.WorldLayout, genericPostLoad);
            SetupXmlDataFileRecord(Path.Combine(basePath, GraphicsDatabaseFilename), typeof(GraphicalDatabase), LoadedDataObjectType.Graphics, graphicsPostLoad);
            SetupXmlDataFileRecord(Path.Combine(basePath, WorldDatabaseFilename), typeof(WorldProperties), LoadedDataObjectType.WorldProperties, genericPostLoad);
            SetupXmlDataFileRecord(Path.Combine(basePath, RoomTemplatesDatabaseFilename), typeof(RoomTemplatesDatabase), LoadedDataObjectType.RoomTemplates, genericPostLoad);
            SetupXmlDataFileRecord(Path.Combine(basePath, SubSceneDatabaseFilename), typeof(SubSceneDatabase), LoadedDataObjectType.Subscenes, genericPostLoad);
            SetupXmlDataFileRecord(Path.Combine(basePath, AudioDatabaseFilename), typeof(AudioDatabase), LoadedDataObjectType.Audio, genericPostLoad);

            // Behaviours use the node-graph loader instead of XmlSerializer and store into the
            // Behaviours property rather than a LoadedDataObjects slot.
            SetupBehaviourFileRecord(Path.Combine(basePath, BehaviourDatabaseFilename));
            // The game's screens; the wallpaper shows none.
            if (!isWallpaper)
                SetupGUIFileRecord(Path.Combine(basePath, GUIFilename), LoadedDataObjectType.GUI);
        }

        /// <summary>
        /// A path below basePath, not a bare file name like the others.
        /// </summary>
        static string GUIFilename = "GameUI/GameUI.sln";

		#endregion

		public delegate void DatabaseChanged();
		/// <summary>
		/// Raised by DatabaseUpdated, which every XML post-load step calls.
		/// </summary>
		public event DatabaseChanged DatabaseLoaded;

		#region Public Members

		/// <summary>
		/// Static, so it holds the base path of the most recent Initialise call across all
		/// instances.
		/// </summary>
		public static string DataFilePath { get; private set; }

	    /// <summary>
	    /// Loads the whole data set synchronously. DataFileRecords must exist before
	    /// SetupDataFileRecords, which clears it. Watching is turned on before the initial load, so
	    /// a file edited during loading can trigger an extra reload.
	    /// </summary>
	    public void Initialise(IHouseRenderer renderer, string basePath, bool isWallpaper)
	    {
            Utils.Log("********************************************************************************************");
            Utils.Log("********************************************************************************************");
            Utils.Log("********************************************************************************************");
            Utils.Log("START LOADING DATABASE");
            Utils.Log("********************************************************************************************");
            Utils.Log("********************************************************************************************");
            Utils.Log("********************************************************************************************");
            var sw = Stopwatch.StartNew();

			// Relative paths opened through FileWrapper resolve against the data folder from here
			// on.
			FileWrapper.WorkingDirectory = basePath;
	        DataFilePath = basePath;

			DataFileRecords = new List<DataFileRecord>();

			Behaviours = new BehaviourDatabase();

			// Set before loading so the texture lookups below have a renderer to ask.
			Renderer = renderer;

            SetupDataFileRecords(basePath, isWallpaper);

            EnableHotloading(true);
	        ForceLoadAllData();

	        Update();

            sw.Stop();

            Utils.Log("********************************************************************************************");
            Utils.Log("********************************************************************************************");
            Utils.Log("********************************************************************************************");
            Utils.Log("END LOADING DATABASE: " + sw.Elapsed.ToString());
            Utils.Log("********************************************************************************************");
            Utils.Log("********************************************************************************************");
            Utils.Log("********************************************************************************************");
		}

        private void EnableHotloading(bool enable)
        {
            foreach (var record in DataFileRecords)
            {
                record.EnableHotloading(enable);
            }
        }

		/// <summary>
		/// Update the database. Not needed atm, for future use.
		/// </summary>
		public void Update()
		{
		}
		
		/// <summary>
		/// Raises DatabaseLoaded only when it has subscribers; it is public, so callers can also
		/// notify after edits of their own.
		/// </summary>
		public void DatabaseUpdated()
		{
			if( DatabaseLoaded != null )
			{
				DatabaseLoaded();
			}
		}

		/// <summary>
		/// Reports duplicate names in each list with a message box but neither removes them nor
		/// stops loading.
		/// </summary>
		private void ValidateDatabase()
		{
			// Returns without any checks while any slot of LoadedDataObjects is still null.
			foreach (var loadedItem in LoadedDataObjects)
			{
                if (loadedItem == null)
                    return;
			}

			/* Check activity list */
			List<string> ItemNames = new List<string>( );
			// Every occurrence is appended, so for activities A, B, A, A the name A is reported
			// twice, once for each repeat after the first.
			foreach (ActivityDescription activity in ActivityDescriptions)
			{
				if (ItemNames.Contains(activity.Name))
				{
					Syriren.FakeTypes.MessageBox.Show("Found duplicate activity: " + activity.Name);
				}
				ItemNames.Add(activity.Name);
			}

			/* Check Entitylist */
			ItemNames.Clear();
			foreach (GraphicalEntity entity in GraphicsDatabase.Entities)
			{
				if (ItemNames.Contains(entity.Name))
				{
					Syriren.FakeTypes.MessageBox.Show("Found duplicate entity: " + entity.Name);
				}
				ItemNames.Add(entity.Name);
			}

			/* Check Instancelist */
			ItemNames.Clear();
			foreach (GraphicalEntityInstance instance in GraphicsDatabase.Instances)
			{
				if (ItemNames.Contains(instance.Name))
				{
					Syriren.FakeTypes.MessageBox.Show("Found duplicate instance: " + instance.Name);
				}
				ItemNames.Add(instance.Name);
			}

			/* Check Contentlist */
			ItemNames.Clear();
			foreach (WorldContentDescription content in Content)
			{
				if (ItemNames.Contains(content.Name))
				{
					Syriren.FakeTypes.MessageBox.Show("Found duplicate content: " + content.Name);
				}
				ItemNames.Add(content.Name);
			}

			/* Check Floorlist */
			ItemNames.Clear();
			foreach (WorldLayoutDescription.Floor floor in WorldLayout.Floors)
			{
				if (ItemNames.Contains(floor.Name))
				{
					Syriren.FakeTypes.MessageBox.Show("Found duplicate floor: " + floor.Name);
				}
				ItemNames.Add(floor.Name);
			}


			/* Check RoomList */
			ItemNames.Clear();
			// Room names must be unique across all floors, not only within one floor.
			foreach (WorldLayoutDescription.Floor floor in WorldLayout.Floors)
			{
				foreach (WorldLayoutDescription.RoomDesc room in floor.Rooms)
				{
					if (ItemNames.Contains(room.Name))
					{
						Syriren.FakeTypes.MessageBox.Show("Found duplicate room: " + room.Name);
					}
					ItemNames.Add(room.Name);
				}
			}

			/* Check item names within each activity */
			ItemNames.Clear();
			// Item names are compared only within a single activity, so the same item name in two
			// activities is allowed.
			List<String> ItemNamesInsideAnActivity = new List<string>( );
			foreach ( ActivityDescription activity in ActivityDescriptions )
			{
				ItemNamesInsideAnActivity.Clear();
				foreach ( ActivityComponentDescription component in activity.ComponentDescriptions )
				{
					if( component.SelectItemDescription != null)
					{
						if( ItemNamesInsideAnActivity.Contains( component.SelectItemDescription.Name ) ) 
						{ 
							Syriren.FakeTypes.MessageBox.Show("Found duplicate item name: " + component.SelectItemDescription.Name); 
						}
						ItemNamesInsideAnActivity.Add(component.SelectItemDescription.Name);
					}
				}
			}
		}

        /// <summary>
        /// Runs before saving. It removes every staircase for which FindRoom returns null for its
        /// lower or upper floor name.
        /// </summary>
        private void DatabasePanic()
        {
            // Matches are collected first and removed afterwards so the staircase collection is
            // not modified while it is being enumerated.
            var toDeleteStaircases = new List<WorldLayoutDescription.Staircase>();
            foreach (var staircase in WorldLayout.Staircases)
            {
                if (null == WorldLayout.FindRoom(staircase.LowerFloorName) ||
                    null == WorldLayout.FindRoom(staircase.UpperFloorName))
                {
                    toDeleteStaircases.Add(staircase);
                }
            }

            foreach (var toDeleteStaircase in toDeleteStaircases)
            {
                WorldLayout.Staircases.Remove(toDeleteStaircase);
            }
        }

		/// <summary>
		/// Save the current database; This saves all of our additions and edits to XML. Really only used for edit / debug
		/// </summary>
		public void Save()
		{
			// Dangling staircases are removed from the in-memory layout first, so they are gone
			// both from the saved file and from the running data.
			DatabasePanic();

			foreach (var dataFileRecord in DataFileRecords)
            {
                // Every registered record writes its own file; the GUI record's save does nothing.
                dataFileRecord.DataSaveAction(dataFileRecord);
            }
		}


        /// <summary>
        /// Static, and does not touch any loaded instance.
        /// </summary>
        public static void CreateNewDatabase(string path)
        {
            // Does nothing when the directory already exists.
            Directory.CreateDirectory(path);

            CreateDatabase<SimulatorTweaks>(Path.Combine(path, SimulatorTweaksFilename));
            CreateDatabase<ActivityDatabase>(Path.Combine(path, ActivityDatabaseFilename));
            CreateDatabase<WorldContentDatabase>(Path.Combine(path, ContentDatabaseFilename));
            CreateDatabase<WorldLayoutDescription>(Path.Combine(path, LayoutDatabaseFilename));
            CreateDatabase<GraphicalDatabase>(Path.Combine(path, GraphicsDatabaseFilename));
            CreateDatabase<BehaviourDatabase>(Path.Combine(path, BehaviourDatabaseFilename));
            CreateDatabase<WorldProperties>(Path.Combine(path, WorldDatabaseFilename));
            CreateDatabase<RoomTemplatesDatabase>(Path.Combine(path, RoomTemplatesDatabaseFilename));
            CreateDatabase<AudioDatabase>(Path.Combine(path, AudioDatabaseFilename));

            // The behaviour tree file gets an empty Behaviours root, the root name the load
            // delegate's XmlTree is built with. The collections file gets an empty
            // ArrayOfBehaviourCollection, the root element XmlSerializer uses for a
            // List<BehaviourCollection>.
            File.WriteAllText(Path.Combine(path, BehaviourDatabaseFilename), @"<?xml version=""1.0"" encoding=""utf-8""?><Behaviours />");
            File.WriteAllText(Path.Combine(path, Path.ChangeExtension(BehaviourDatabaseFilename, ".collections" + Path.GetExtension(BehaviourDatabaseFilename))), @"<?xml version=""1.0"" encoding=""utf-8""?><ArrayOfBehaviourCollection />");
        }

        /// <summary>
        /// Generic convenience that forwards the type argument to the Type-based overload.
        /// </summary>
        static void CreateDatabase<T>(string path)
        {
            CreateDatabase(typeof(T), path);
        }
        static void CreateDatabase(Type targetType, string path)
        {
            var xml = new XmlSerializer(targetType);
        }

		#endregion

		#region Conversion/Utility methods

		public void SortEntities()
		{
        }

		#endregion

		#region Helper methods

		/// <summary>
		/// Returns the first content entry flagged IsCharacter, or null when none is.
		/// </summary>
		public WorldContentDescription GetCharacterContent()
		{
			foreach (WorldContentDescription content in Content)
			{
				if (content.IsCharacter)
				{
					return content;
				}
			}
			return null;
		}

		/// <summary>
		/// Case-sensitive match; the first entry with that name wins, which matters because
		/// ValidateDatabase allows duplicate names to stay.
		/// </summary>
		public WorldContentDescription GetContentByName(string name)
		{
			foreach (WorldContentDescription content in Content)
			{
				if (content.Name == name)
				{
					return content;
				}
			}
			return null;
		}

        public BehaviourDatabase Behaviours { get; set; }

		#endregion

		#region Graphical Entitys

		/// <summary>
		/// Null or empty names return null without touching the container; a name not in Entities
		/// also returns null instead of reaching the indexer.
		/// </summary>
		public GraphicalEntity GetGraphicalEntityByName(string name)
		{
			if (!String.IsNullOrEmpty(name))
			{
				if (!GraphicsDatabase.Entities.Contains(name))
				{
					return null;
				}
				return GraphicsDatabase.Entities[name];
			}
			return null;
		}

        /// <summary>
        /// Returns the instance stored under name, or null when TryGetValue finds none.
        /// </summary>
        public GraphicalEntityInstance GetGraphicalEntityInstanceByName(string name)
        {
            GraphicalEntityInstance gei = null;
            if (GraphicsDatabase.Instances.TryGetValue(name, out gei))
            {
                return gei;
            }

            return null;
        }

        public object[] GetContentKeywordList()
        {
            return null;
        }

	    /// <summary>
	    /// Flattens room names floor by floor in layout order. For example, floors with rooms
	    /// [Hall, Kitchen] and [Bed] and addAnyOption true give ["&lt;Any&gt;", "Hall", "Kitchen",
	    /// "Bed"].
	    /// </summary>
	    public object[] GetRoomNameList(bool addAnyOption)
		{			
			List<Object> RetVAl = new List<Object>();

			if (addAnyOption)
				RetVAl.Add("<Any>");

			foreach (WorldLayoutDescription.Floor floor in WorldLayout.Floors)
			{
				foreach (WorldLayoutDescription.RoomDesc room in floor.Rooms)
				{
					RetVAl.Add(room.Name);
				}
			}

			return RetVAl.ToArray();
        }

        /// <summary>
        /// Resolves the image a graphical instance's current animation sequence draws from. Atlas
        /// sequences return the atlas image path, and other sequences return their own texture
        /// path; null when there is no sequence or no atlas of that name.
        /// </summary>
        internal string GetTexturePath(GraphicalEntityInstance gei)
        {
            var sequence = gei.Animator.Sequence;
            if (sequence == null)
                return null;

            if (sequence.IsUsingAtlas)
            {
                AtlasDatabase adb = GraphicsDatabase.Atlases;
                TextureAtlas atlasFrame = adb.GetAtlas(sequence.Atlas);
                if (atlasFrame != null)
                {
                    return atlasFrame.ImagePath;
                }
            }
            else
            {
                if (sequence.Texture != null)
                {
                    return sequence.Texture;
                }
            }

            return null;
        }

        /// <summary>
        /// Looks up the path first and passes it to the renderer unchanged, including when it is
        /// null.
        /// </summary>
        internal MonoAndroidApplication1.Renderer.BmpImage GetTexture(GraphicalEntityInstance gei)
        {
            var path = GetTexturePath(gei);
            return Renderer.GetTexture(path);
        }

        internal MonoAndroidApplication1.Renderer.BmpImage GetTexture(string path)
        {
            return Renderer.GetTexture(path);
        }

		public event EventHandler LayoutChanged;
        public void TrigerLayoutChange()
        {
            if (LayoutChanged != null)
                LayoutChanged(this, new EventArgs());
        }

        /// <summary>
        /// Returns the first activity with exactly this name, or null when there is none.
        /// </summary>
        public ActivityDescription GetActivityByName(string name)
        {
        	return ActivityDescriptions.FirstOrDefault(activityDescription => activityDescription.Name == name);
        }

        public string GetRandomActivityName(Random rnd)
        {
            var activity = GetRandomActivity(rnd);

            if (activity == null)
                return null;

            return activity.Name;
        }

        /// <summary>
        /// Random.Next(Count) yields 0 to Count-1, so with 3 activities the index is 0, 1 or 2.
        /// </summary>
        public ActivityDescription GetRandomActivity(Random rnd)
        {
            // The guard is needed because Next(0) returns 0, which would index an empty list and
            // throw.
            if (ActivityDescriptions.Count > 0)
                return ActivityDescriptions[rnd.Next(ActivityDescriptions.Count)];

            return null;
        }

        
		/// <summary>
		/// Each property reads its fixed slot and casts with as, so it yields null before that slot
		/// is loaded or if the slot holds another type.
		/// </summary>
		public SimulatorTweaks SimulatorTweaks { get { return LoadedDataObjects[(int)LoadedDataObjectType.SimulatorTweaks] as SimulatorTweaks; } }
        public WorldProperties WorldProperties { get { return LoadedDataObjects[(int)LoadedDataObjectType.WorldProperties] as WorldProperties; } }
        public WorldLayoutDescription WorldLayout { get { return LoadedDataObjects[(int)LoadedDataObjectType.WorldLayout] as WorldLayoutDescription; } }
        public WorldContentDatabase Content { get { return LoadedDataObjects[(int)LoadedDataObjectType.WorldContent] as WorldContentDatabase; } }
        public ActivityDatabase ActivityDescriptions { get { return LoadedDataObjects[(int)LoadedDataObjectType.Activities] as ActivityDatabase; } }
        public GraphicalDatabase GraphicsDatabase { get { return LoadedDataObjects[(int)LoadedDataObjectType.Graphics] as GraphicalDatabase; } }
		public RoomTemplatesDatabase RoomTemplates { get { return LoadedDataObjects[(int)LoadedDataObjectType.RoomTemplates] as RoomTemplatesDatabase; } }
        public SubSceneDatabase SubScenes { get { return LoadedDataObjects[(int)LoadedDataObjectType.Subscenes] as SubSceneDatabase; } }
        public TalmeTia.Elements.Solution GuiSolution { get { return LoadedDataObjects[(int)LoadedDataObjectType.GUI] as TalmeTia.Elements.Solution; } }
        public AudioDatabase Audio { get { return LoadedDataObjects[(int)LoadedDataObjectType.Audio] as AudioDatabase; } }

        /// <summary>
        /// Shared store for every XML-loaded data set and the GUI solution, indexed by
        /// LoadedDataObjectType.
        /// </summary>
        object[] LoadedDataObjects = new object[(int)LoadedDataObjectType.NumberOf];

        /// <summary>
        /// Flattens a scene graph under one instance. Entity nodes become copies in
        /// addtome.ChildInstances, sub-scene nodes are walked recursively into the same addtome,
        /// and behaviour nodes register a SubsceneBehaviourInstance bound to addtome.
        /// </summary>
        public void BuildContentToInstanceList(GraphicalEntityInstance addtome, Syriren.NodeGraph.BaseNode node)
		{
            // Existing children are kept and new ones appended; a container is created only when
            // none is there.
            addtome.ChildInstances = addtome.ChildInstances ?? new GraphicalEntityInstanceContainer();

            // Walks the children last to first, so for nodes [A, B, C] instances are appended as
            // C, B, A.
            for (int i = node.ChildNodes.Count-1; i >= 0; i--)
			{
                var childNode = node.ChildNodes[i];
                
                // Nested sub-scenes add to the same addtome, so their content lands at the same
                // level rather than under a child instance.
                if (childNode is SubSceneNode)
                {
                    BuildContentToInstanceList(addtome, childNode);
                }

				if (childNode is EntityNode)
				{
					// A copy is added so runtime changes never alter the node's stored instance;
					// its runtime values are resynced before use.
					var newEI = GraphicalEntityInstance.Copy((childNode as EntityNode).EntityInstance);
					newEI.ResyncRuntimeValues();
					addtome.ChildInstances.Add( newEI ); 
				}

                //Add the Behaviour as well
                if (childNode is BehaviourNode)
                {
                    BehaviourNode subsceneBehaviourNode = childNode as BehaviourNode;
                    BehaviourInstance behaviorInstance = subsceneBehaviourNode.BehaviourInstance;
                    // The behaviour is looked up in the current Behaviours database, so the result
                    // depends on what the last behaviour load produced.
                    Behaviour behaviour = this.Behaviours.GetBehaviour(behaviorInstance.Behaviour);

                    var subsceneBehaviour = new SubsceneBehaviourInstance();
                    subsceneBehaviour.behave = behaviour;
                    subsceneBehaviour.gei = addtome;
                    subsceneBehaviour.instance = behaviorInstance;
                    // Appends to the shared SubScenes list, so calling this again for the same
                    // graph registers the behaviours again.
                    SubScenes.SubSceneBehaviourInstances.Add(subsceneBehaviour);
                }
			}
		}

        /// <summary>
        /// Ordinal, case-sensitive match on the template name; the first match is returned, or null
        /// when none matches.
        /// </summary>
        public RoomTemplate GetRoomTemplate(string templatename)
        {            
            foreach (RoomTemplate template in RoomTemplates)
            {
                if (String.CompareOrdinal(template.Name, templatename) == 0)
                {
                    return template;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects content per keyword in turn, so an entry matching several keywords appears once
        /// for each. For keywords {"a", "b"}, an entry carrying both is added twice.
        /// </summary>
        public List<WorldContentDescription> GetAllContentByKeywords(string[] keywords)
        {
            var contentList = new List<WorldContentDescription>();
            foreach (string keyword in keywords)
            {
                foreach (WorldContentDescription content in Content)
                {
                    if (content.Keywords.Contains(keyword))
                    {
                        contentList.Add(content);
                    }
                }
            }

            return contentList;
        }

        /// <summary>
        /// Picks uniformly from that list, so an entry matching more keywords is proportionally
        /// more likely to be chosen; returns null when nothing matches.
        /// </summary>
        public WorldContentDescription GetRandomContentByKeywords(string[] keywords, Random rnd)
        {
            var contentList = GetAllContentByKeywords(keywords);
            WorldContentDescription content = null;
            if (contentList.Count > 0)
            {
                content = contentList[rnd.Next(contentList.Count)];
            }

            return content;
        }

        public IHouseRenderer Renderer { get; set; }
        List<DataFileRecord> DataFileRecords { get; set; }
        #endregion

        /// <summary>
        /// List.Find returns the first sample with this name, or the type's default when none
        /// matches.
        /// </summary>
        public AudioSample GetAudioSampleByName(string name)
        {
            return Audio.Samples.Find(s => name == s.Name);
        }

        /// <summary>
        /// Same as the name lookup but matched by Guid.
        /// </summary>
        public AudioSample GetAudioSampleByGuid(Guid guid)
        {
            return Audio.Samples.Find(s => guid == s.Guid);
        }

        /// <summary>
        /// Returns the first mapping for this event, so only one mapping per event ever takes
        /// effect.
        /// </summary>
        public AudioEventMapping GetAudioEventMapping(AudioEvent audioEvent)
        {
            return Audio.EventMappings.Find(em => em.Event == audioEvent);
        }
	}
}
