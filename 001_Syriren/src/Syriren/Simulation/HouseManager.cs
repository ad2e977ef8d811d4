/*
 * Connects the simulated house to touch input, the on-screen markers and the save data, and drives
 * the room-unlock and item-delivery timers. Initialise wires it to the Simulator, its database,
 * the house queries and the runtime sprite managers. After a world or save load, RefreshWorld and
 * OnLoadUserData rebuild its state. Each frame, Work rebuilds the runtime sprite lists, advances
 * every pending delivery, fades the house front and updates the animators. EnableInGameUI picks
 * which rooms and slots can be highlighted or selected, and onTouchEvent turns touches on them
 * into events. User-triggered activities, room pricing and meter sparkle effects also live here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syriren.Renderer;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Activities;
using Syriren.Simulation.Activities.Components;
using Syriren.Simulation.Activities.Scheduling;
using Syriren.Simulation.Databases;
using Syriren.Simulation.GameData;
using Syriren.Simulation.HouseManagement;
using Syriren.Simulation.Worlds;
using DigitalDudeEditor;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoAndroidApplication1.Wallpaper;
using Database = Syriren.Simulation.Databases.Database;
using Room = Syriren.Simulation.Worlds.Room;

#pragma warning disable 1591

namespace Syriren.Simulation
{
	/// <summary>
	/// Owns several RuntimeInstanceManager groups, one per kind of marker. Each group is reset on
	/// its own, so a change to one kind of marker does not force the others to rebuild.
	/// </summary>
	public class HouseManager
	{

        /// <summary>
        /// Graphics instances whose lower-cased name contains this text are gathered by
        /// RefreshWorld as the house front, which DoHouseFront fades.
        /// </summary>
        private const string FrontOfHouseInstanceName = "frontofhouse";

        public HouseManager()
        {
            FrontOfHouseInstances = new List<GraphicalEntityInstance>();
        }

        private Action<string> selectRoomFoundAction;
        private Action<string, RoomTemplate.ContentSlot> selectContentAction;

		readonly RuntimeInstanceManager _roomSelectInstances = new RuntimeInstanceManager();
		readonly RuntimeInstanceManager _contentSelectInstances = new RuntimeInstanceManager();
		readonly RuntimeInstanceManager _lockInstances = new RuntimeInstanceManager();
		readonly RuntimeInstanceManager _deliveryInstances = new RuntimeInstanceManager();
		readonly RuntimeInstanceManager _temporaryInstances = new RuntimeInstanceManager();
		readonly RuntimeInstanceManager _screenspaceInstances = new RuntimeInstanceManager();
		
        /// <summary>
        /// Filled only by RefreshWorld and cleared at its start, so the fade touches only the
        /// instances found in the most recent scan.
        /// </summary>
        private List<GraphicalEntityInstance> FrontOfHouseInstances { get; set; }
        
        UserActivityUI _userActivityUI = new UserActivityUI();

		/// <summary>
		/// Tracks one room unlock or slot delivery from the moment it is ordered until it is
		/// collected. Its timer lives in the room's or slot's Occupancy, not here. GetOccupancy
		/// picks which Occupancy from Type, and a slot equal to ContentSlotCount marks a room
		/// delivery.
		/// </summary>
		class PendingDelivery
		{
			public DeliveryType Type;
			public Room mRoom { get; set; }
			public enum DeliveryType { content, room }
			public RoomTemplate.ContentSlot mSlot { get; set; }
			public object WaitingInstanceKey { get; set; } //what to display while it is out for deleivery (and when it is ready for collection)
			public object TimerInstanceKey { get; set; }   // what to display while the item is being built (a nice timer bit)
			/// <summary>
			/// AddDelivery sets this to 0 when the build time is disabled, which freezes
			/// RemainingTime in DoDelivery, and to 1 otherwise.
			/// </summary>
			public float TimeScale { get; set; } //factor to normalise the timer over 
		}
		
		/// <summary>
		/// Removal happens only in RecievePendingDelivery. Entries that have moved to
		/// AwaitingCollection stay in the list until they are collected.
		/// </summary>
		readonly List<PendingDelivery> m_PendingDeliveries = new List<PendingDelivery>();

		private Database m_db { get; set; }

		public Database Database { get { return m_db; } }

        public Simulator Simulator { get; set; }
		
		private Rent _rent;
		private InGameUISettings m_CurrentUIMode;

        public HouseQueries Queries { get; set; }

        /// <summary>
        /// ALERT ALERT ALERT - Hack to get door playing with the camera 
        /// </summary>
        private DudeCamera HackCam { get; set; }

        public void SetCamera(DudeCamera cam)
        {
            HackCam = cam;
        }

        internal Rent RentalSystem { get { return _rent; } }

	    /// <summary>
	    /// In wallpaper mode the getter reads the preference and ignores the game-data flag. The
	    /// setter still writes only the game-data flag, so in that mode a set does not change what
	    /// the getter returns.
	    /// </summary>
	    public bool DrawFrontOfHouse
	    {
	        get { return Simulator.IsWallpaper ? PrefsReader.ShowHouseFront() : Simulator.CurrentGameData.HouseData.DisplayHouseFront; }
            set
            {
                Simulator.CurrentGameData.HouseData.DisplayHouseFront = value;
            }
	    }

	    /// <summary>
	    /// The current and target house-front alphas both range from 0 to 1. DoHouseFront moves the
	    /// current value toward the target a little each frame and copies it to every
	    /// FrontOfHouseInstances entry. BuildLockedIcons also uses it so that lock overlays show
	    /// more as the front fades out.
	    /// </summary>
	    private float CurrentHouseFrontAlpha { get; set; }
        private float TargetHouseFrontAlpha { get; set; }


	    // NASTY HARD CODED BITS - MARKERS TO INDICATE ROOM AND CONTENT SELECT

		#pragma warning disable 414

        readonly string[] _roomentitypieces = new string[]
		{
			"ui_SlotSelection__0013_item", "ui_SlotSelection__0017_item", "ui_SlotSelection__0016_item",
			"ui_SlotSelection__0012_item", "ui_SlotSelection__0014_item", "ui_SlotSelection__0015_item",
			"ui_SlotSelection__0011_item", "ui_SlotSelection__0010_item", "ui_SlotSelection__0009_item"
		};
		readonly string[] _contententitypieces = new string[]
		{
			"ui_SlotSelection__0004_wallpaper", "ui_SlotSelection__0008_wallpaper", "ui_SlotSelection__0007_wallpaper",
			"ui_SlotSelection__0003_wallpaper", "ui_SlotSelection__0005_wallpaper", "ui_SlotSelection__0006_wallpaper",
			"ui_SlotSelection__0002_wallpaper", "ui_SlotSelection__0001_wallpaper", "ui_SlotSelection__0000_wallpaper"
		};

		#pragma warning restore 414

		private enum SelectionType
		{
			room,
			slot
		}

		public enum UserActionResult
		{
			NoEnergy,
			NoActivity,
			Success
		}

		/// <summary>
		/// TestForUserActivity fills this to carry a tapped room and slot, the slot's content and
		/// instance, and whether any user activity fits. DoUserPromptedAction then turns it into a
		/// running activity.
		/// </summary>
		public class UserActivityContext
		{
			internal UserActionResult Result { get; set; }
			internal Activity Activity { get; set; }
			internal float EnergyCost { get; set; }
			internal WorldContentDescription Content { get; set; }
			internal WorldLayoutDescription.ContentInstance TargetInstance { get; set; }
			internal Room Room { get; set; }
			internal RoomTemplate.ContentSlot Slot { get; set; }
		}

        // THESE ARE ALSO HACK-O-WHACK - STORING CONTENT ROOMS FOR SELECTION
		List<Room> m_RoomSelectList = new List<Room>();
		/// <summary>
		/// EnableInGameUI replaces these lists, EndSelect and RefreshWorld empty them, and both
		/// touch hit-testing and the highlight sprites read them.
		/// </summary>
		List<HouseQueries.SelectedContent> m_ContentSelectList = new List<HouseQueries.SelectedContent>();
		
		Vector2[] _roomRect = new Vector2[2];
		private int currentRoomUnlockCost = 100;
		private int currentRoomUnlockTime = 24;
		private readonly int[] roomrating = { 1, 1, 2, 2, 2, 2, 2, 2, 3, 3, 3, 3 }; //1 each for bottom floor
		private int itemThreshold1;
		private int itemThreshold2 = 10;
		private	int itemThreshold3 = 30;
		
		public class RoomArgs : EventArgs
		{
			public Room SimulationRoom { get; set; }
		}
		
		public class RoomContentArgs : EventArgs
		{
			public Room SimulationRoom { get; set; }
			public RoomTemplate.ContentSlot ContentSlot { get; set; }
		}
		
		
		public event EventHandler<RoomArgs> OnRoomTouched;
		public event EventHandler<RoomContentArgs> OnContentTouched;
		public event EventHandler<RoomArgs> OnRoomUnlocked;
		public event EventHandler<RoomContentArgs> OnContentCollectable;
		public event EventHandler<RoomContentArgs> OnContentDelivered;

		public Room GetSimulationRoom(string simroomname)
		{
			return Simulator.World.FindRoom(simroomname);
		}

		/// <summary>
		/// Returns null when the slot's filtered list is missing or has at most one choice, so such
		/// slots can be neither hit nor highlighted. Wallpaper uses the whole room rectangle. Other
		/// slots offset the room's corner by UILocation and use Size; for example, a room corner at
		/// (10,4), UILocation (2,1) and Size (3,2) give (12,5) to (15,7).
		/// </summary>
		private static Vector2[] GetContentRect(Room SimulationRoom, RoomTemplate.ContentSlot slot)
		{
			var contentlist = SimulationRoom.CurrentState.Desc.GetFilteredContentList(slot);
			if (contentlist == null || contentlist.AvailableContent.Count <= 1)
			{
				return null;
			}
			var rect = new Vector2[2];
			FillRoomRect(SimulationRoom, rect);
			if (slot != RoomTemplate.ContentSlot.Wallpaper)
			{
				rect[0] += contentlist.UILocation;
				rect[1] = rect[0] + contentlist.Size;
			}
			return rect;
		}

		/// <summary>
		/// Uses ContentSlotCount as the "no hit" value, both when the point is outside the slot and
		/// when the slot has nothing to choose.
		/// </summary>
		public static RoomTemplate.ContentSlot IsWithinRoomContent(Vector2 vWorldSpace, Room SimulationRoom, RoomTemplate.ContentSlot slot)
		{
			Vector2[] rect = GetContentRect(SimulationRoom, slot);
			if (rect == null)
			{
				return RoomTemplate.ContentSlot.ContentSlotCount;
			}
			if (Utils.IsWithinRect(vWorldSpace, rect[0], rect[1]))
			{
				return slot;
			}
			return RoomTemplate.ContentSlot.ContentSlotCount;
		}

		/// <summary>
		/// Tests slots from the highest index down and returns the first hit, so where slot
		/// rectangles overlap the higher-numbered slot wins.
		/// </summary>
		public static RoomTemplate.ContentSlot IsWithinRoomContent(Vector2 vWorldSpace, Room SimulationRoom)
		{
			for (int i = (int)RoomTemplate.ContentSlot.ContentSlotCount - 1; i >= 0; i--)
			{
				Vector2[] rect = GetContentRect(SimulationRoom, (RoomTemplate.ContentSlot)i);
				if (rect != null && Utils.IsWithinRect(vWorldSpace, rect[0], rect[1]))
				{
					return (RoomTemplate.ContentSlot)i;
				}
			}
			return RoomTemplate.ContentSlot.ContentSlotCount;
		}

		public static bool IsWithinRoom(Vector2 vWorldSpace, Room SimulationRoom)
		{
			Vector2[] rect = GetRoomRect(SimulationRoom);
			return Utils.IsWithinRect(vWorldSpace, rect[0], rect[1]);
		}

		private static Vector2[] GetRoomRect(Room simulationRoom)
		{
			var rect = new Vector2[2];
			FillRoomRect(simulationRoom, rect);
			return rect;
		}

		/// <summary>
		/// Fills the caller's array in place, with X running from LocationX to LocationX plus Width
		/// and Y from the floor's WorldHeight up by FloorHeight. It also returns the same array,
		/// which lets GetRoomRect and BuildRoomSelectInstances share it.
		/// </summary>
		private static Vector2[] FillRoomRect(Room simulationRoom, Vector2[] rectdest)
		{
			rectdest[0].X = simulationRoom.LocationX;
			rectdest[0].Y = simulationRoom.Floor.WorldHeight;
			rectdest[1].X = simulationRoom.LocationX + simulationRoom.Width;
			rectdest[1].Y = simulationRoom.Floor.WorldHeight + simulationRoom.Floor.FloorHeight;
			return rectdest;
		}

		/// <summary>
		/// Sets the Simulator and database before anything else, because the query object and every
		/// RuntimeInstanceManager are initialised from them. RefreshWorld and Work rely on all of
		/// this being in place.
		/// </summary>
		internal void Initialise(Simulator simulator)
		{
			Simulator = simulator;
			m_db = Simulator.Database;
			Queries = new HouseQueries();
			Queries.Initialise(simulator);
			_temporaryInstances.Initialise(m_db);
			_screenspaceInstances.Initialise(m_db);
            _lockInstances.Initialise(m_db);
            _deliveryInstances.Initialise(m_db);
            _roomSelectInstances.Initialise(m_db);
            _contentSelectInstances.Initialise(m_db);
            _userActivityUI.Initialise(simulator);
			_rent = new Rent(simulator);
		}

	    /// <summary>
	    /// Empties the lock, screen-space and selection sprite groups, so their Build methods
	    /// recreate them on the next frame. Delivery and temporary sprites are left alone, so
	    /// parcels and footsteps survive.
	    /// </summary>
	    private void ResetRTUI()
	    {
	        _lockInstances.Reset();
	        _screenspaceInstances.Reset();
	        _roomSelectInstances.Reset();
	        _contentSelectInstances.Reset();
	    }

		/// <summary>
		/// Drops every pending delivery and selection list, then rescans the graphics database for
		/// house-front instances. Loaded pending deliveries come back only through
		/// LoadRoomFromUserData.
		/// </summary>
		internal void RefreshWorld()
		{
			m_PendingDeliveries.Clear();
			FrontOfHouseInstances.Clear();
			m_RoomSelectList.Clear();
			m_ContentSelectList.Clear();
			
			Queries.RefreshDatabase();

            // The current alpha starts at 1 whatever the flag says. With the front hidden, the
            // front therefore fades out over the next frames instead of vanishing at once.
            TargetHouseFrontAlpha = DrawFrontOfHouse ? 1.0f : 0.0f;
            CurrentHouseFrontAlpha = 1.0f;

            foreach (GraphicalEntityInstance instance in Simulator.Database.GraphicsDatabase.Instances)
            {
                if (instance.Name.ToLower().Contains(FrontOfHouseInstanceName))
                {
                    instance.Alpha = CurrentHouseFrontAlpha;
                    FrontOfHouseInstances.Add(instance);
                }
            }

		    ResetRTUI();
		}

		internal void DoUserPromptedActionOLD(Room room,  RoomTemplate.ContentSlot slot, Activity.ActivityClassType nrg)
		{
			UserActivityContext context = TestForUserActivity(room, slot);
			switch (context.Result)
			{
				case UserActionResult.NoEnergy:
				case UserActionResult.NoActivity:
					break;
				case UserActionResult.Success:
					{
						break;
					}
			}

		}

		/// <summary>
		/// The caller is expected to have checked context.Result first. InvokeUserActivity uses the
		/// activity created from the slot without a null check.
		/// </summary>
		internal Activity DoUserPromptedAction(UserActivityContext context, Activity.ActivityClassType nrg)
		{
			return InvokeUserActivity(context, nrg);
		}

		/// <summary>
		/// Adds a day of catch-up time (60 × 60 × 24 = 86400 seconds) to the current user-driven
		/// activity. Without one, it does nothing.
		/// </summary>
		public void FastCompleteActivity()
		{
			if (CurrentUserDrivenActivity != null)
			{
				CurrentUserDrivenActivity.AddCatchupTime(60 * 60 * 24, true, true); // one day
			}
		}

		/// <summary>
		/// Compares the character's energy with the energy the tweak table sets for that class.
		/// Equal amounts count as enough.
		/// </summary>
		public bool HasEnoughEnergyFor(Activity.ActivityClassType activityclass)
		{
			float neededNrg = Simulator.Database.SimulatorTweaks.GetActivityEnergy(activityclass);
			float available = Simulator.Character.Personality.GetEnergy();
			return available >= neededNrg;
		}

		/// <summary>
		/// Builds one pair of (description, keyword) for each keyword of the slot's content and
		/// each user-triggerable description that can target that keyword. The same description can
		/// therefore appear once per matching keyword, which raises its chance of being picked.
		/// Pairs are then tried at random until the scheduler produces an activity. The method
		/// returns null when every pair fails or the content matches none.
		/// </summary>
		Activity CreateActivityFromSlot(Room room,  RoomTemplate.ContentSlot slot, Activity.ActivityClassType nrg)
		{
			var slotStates = room.CurrentState.SlotStates;
			var occupier = slotStates[(int)slot].SlotInstance;
			var curContent = m_db.GetContentByName(occupier.ContentType);
			var possibleActivities = new List<KeyValuePair<ActivityDescription, string>>();

			foreach (string keyword in curContent.Keywords)
			{
				foreach (var ad in m_db.ActivityDescriptions)
				{
					if (ad.AllowUserTrigger)
					{
						var targets = ad.FindTarget(keyword);
						if (targets != null)
						{
							var keyValuePair = new KeyValuePair<ActivityDescription, string>(ad, keyword);
							possibleActivities.Add(keyValuePair);
						}
					}
				}
			}
			// The seed is the UTC file time cut down to an int, so calls made close together can
			// still get different orders.
			var random = new Random((int)DateTime.Now.ToFileTimeUtc());
		    Activity newActivity;
			while (possibleActivities.Count > 0)
			{
				var activity = possibleActivities[random.Next() % possibleActivities.Count];
				// The description is cloned before its target's FromRoom is set to this room, so
				// the shared database description is not changed.
				ActivityDescription desc = Utils.Clone(activity.Key);

				string keywordContent = activity.Value;
				SelectItemComponentDescription targetCont = desc.FindTarget(keywordContent);
				targetCont.FromRoom = room.Name;
				newActivity = null;
				int ntries = 0;
                // Each pair gets up to ten CreateActivity attempts, because ntries is compared
                // before it is incremented. Only after that is the pair dropped and another one
                // drawn.
                while (newActivity == null && (ntries++) < 10)
                {
					newActivity = Simulator.GetCharacterScheduler().CreateActivity(desc, nrg, null);
				}
				if (newActivity != null)
				{
					return newActivity;
				}
				possibleActivities.Remove(activity);
			}
			return null;
		}
		/// <summary>
		/// Answers by actually creating a candidate with class NotApplicable through
		/// CreateActivityFromSlot and then discarding it. It therefore costs the same scheduler
		/// work as a real creation.
		/// </summary>
		public bool HasActivitiesAvailable(Room room, RoomTemplate.ContentSlot slot)
		{
			var prospectiveActivity = CreateActivityFromSlot(room, slot, Activity.ActivityClassType.NotApplicable);
			return prospectiveActivity != null;
		}

		/// <summary>
		/// Result is Success or NoActivity only. NoEnergy is never set here, so callers check
		/// energy with HasEnoughEnergyFor.
		/// </summary>
		public UserActivityContext TestForUserActivity(Room room, RoomTemplate.ContentSlot slot)
		{
			var ctx = new UserActivityContext()
			{
				Room = room, Slot = slot,
			};
			var content = GetContentDesc(room, slot);
			ctx.TargetInstance = GetContentInstance(room, slot);
			ctx.Result = HasActivitiesAvailable(room, slot) ? UserActionResult.Success : UserActionResult.NoActivity;
			ctx.Content = content;
			return ctx;
		}

		private WorldContentDescription GetContentDesc(Room room, RoomTemplate.ContentSlot slot)
		{
			WorldContentDescription content;
			WorldLayoutDescription.ContentInstance inst = GetContentInstance(room, slot);
			content = m_db.GetContentByName(inst.ContentType);
			return content;
		}

		private static WorldLayoutDescription.ContentInstance GetContentInstance(Room room, RoomTemplate.ContentSlot slot)
		{
			WorldLayoutDescription.ContentInstance inst = room.CurrentState.SlotStates[(int)slot].SlotInstance;
			return inst;
		}

		/// <summary>
		/// Places a footsteps marker on the target, spends the energy for the class, schedules the
		/// activity as user-triggered and only then tells the task system it was accepted.
		/// Scheduling with UserInvoked true also makes it the CurrentUserDrivenActivity.
		/// </summary>
		private Activity InvokeUserActivity(UserActivityContext context, Activity.ActivityClassType nrg)
		{
			Activity activity = CreateActivityFromSlot(context.Room, context.Slot, nrg);
			activity.TargetContent = context.Content;
			var instance = context.TargetInstance;
			// The marker's position is the target sprite's location plus its size scaled by
			// SyrirenUtils.V2Half, less V2Half itself, so the unit-sized footsteps sit on the
			// sprite's middle.
			AddTravelMarker(
				instance.GraphicalEntityInstance.RuntimeLocation
				+ instance.GraphicalEntityInstance.Size * SyrirenUtils.V2Half
				- SyrirenUtils.V2Half, Vector2.One);
			var energy = Simulator.Database.SimulatorTweaks.GetActivityEnergy(nrg);
			Simulator.Character.Personality.SpendEnergy(energy, true);

			ScheduleActivity(activity, nrg, true);
			Simulator.TaskSystem.OnAcceptActivity(activity, Simulator.SimulationTime.WorldTime);
			return activity;
		}

		/// <summary>
		/// Only user-invoked activities get the earnings and cleanup handlers. Internal ones are
		/// handed to the scheduler with the Internal trigger and are not tracked here.
		/// </summary>
		private void ScheduleActivity(Activity activity, Activity.ActivityClassType nrg, bool UserInvoked)
		{
			activity.EnergyUseClass = nrg;
			var trigger = UserInvoked ? Scheduler.SchedulerTrigger.User : Scheduler.SchedulerTrigger.Internal;
			Simulator.GetCharacterScheduler().ScheduleActivity(activity, trigger, UserInvoked);
			if (UserInvoked)
			{
				AttachToActivityEvents(activity);
			}
		}

	    private bool IsCharacterDoingUserActivity()
		{
	        return Simulator.GetCharacterScheduler().CurrentActivityTrigger == Scheduler.SchedulerTrigger.User;
		}

		public void PulseCharacterActivityIcon()
		{
			_userActivityUI.FlashEarningIcon();
		}
	
		/// <summary>
		/// Subscribes to the scheduler's finished and aborted events, so whichever ends the
		/// activity first runs CleanupAttachedActivity.
		/// </summary>
		private void AttachToActivityEvents(Activity activity)
		{
			activity.ExperienceEarned += _userActivityUI.OnEarnings;
			Simulator.GetCharacterScheduler().ActivityFinished += CleanupAttachedActivity;
			Simulator.GetCharacterScheduler().ActivityAborted += CleanupAttachedActivity;
			CurrentUserDrivenActivity = activity;
		}

		/// <summary>
		/// Ignores events for any activity other than the tracked one. For the tracked one it
		/// removes all three handlers before clearing CurrentUserDrivenActivity, then reports the
		/// use to the task system.
		/// </summary>
		private void CleanupAttachedActivity(Activity activity, Scheduler.SchedulerTrigger schedulerTrigger)
		{
			if (activity == CurrentUserDrivenActivity)
			{
				Simulator.GetCharacterScheduler().ActivityAborted -= CleanupAttachedActivity;
				Simulator.GetCharacterScheduler().ActivityFinished -= CleanupAttachedActivity;
				activity.ExperienceEarned -= _userActivityUI.OnEarnings;
				CurrentUserDrivenActivity = null;
				Simulator.TaskSystem.OnUseItem(activity, Simulator.SimulationTime.WorldTime);
			}
		}

		protected Activity CurrentUserDrivenActivity { get;  set; }


	    /// <summary>
	    /// Handles touches in world space and reacts only on release. Content hits are handled
	    /// before room hits, and one touch can raise both events when it lies inside a selectable
	    /// slot and a selectable room.
	    /// </summary>
	    internal void onTouchEvent(TouchEvent e)
		{
			if (e.EventType != TouchEvent.eventtype.up)
			{
				return;
			}

			// throw out events until the mode has been set-up
			if (m_CurrentUIMode == null)
				return;

			// we are interested in content selects. . .
			if ((m_CurrentUIMode.UIType & InGameUISettings.InGameUIType.SelectContent) != 0)
			{
				// Hits come back in the order of m_ContentSelectList, so with no pending item the
				// first listed slot under the finger is the one chosen.
				List<HouseQueries.SelectedContent> possContentHits = GetEncompassingContent(e.vWorldPosition, m_ContentSelectList);
				// Any hit whose slot is awaiting delivery or collection replaces this default, and
				// the last such hit in the list wins. A parcel sitting over ordinary content
				// therefore takes the tap.
				var foundContent = possContentHits.Any() ? possContentHits[0] : null;
				// act upon the topmost pending collection - if none then allow a content instance to be chosen 
				foreach (var pendingContent in possContentHits)
				{
					var occ = pendingContent.ParentRoom.CurrentState.SlotStates[(int)pendingContent.Slot].SlotOccupancy;
					switch (occ.type)
					{
						case OccupancyType.AwaitingDelivery:
						case OccupancyType.AwaitingCollection:
							foundContent = pendingContent;
							break;
					}
				}

				if (foundContent != null)
				{
					OnContentTouch(e, foundContent);
				}
			}

			// and/or room selects...
			if ((m_CurrentUIMode.UIType & InGameUISettings.InGameUIType.SelectRoom) != 0)
			{
				// Only the first listed room containing the point is reported.
				Room simroomfound = m_RoomSelectList.FirstOrDefault(simroom => IsWithinRoom(e.vWorldPosition, simroom));
				if (simroomfound != null)
				{
					OnRoomTouch(e, simroomfound);
				}
			}
		}

		/// <summary>
		/// Returns the content instances of the argument list that the argument worldspace vector touches.
		/// </summary>
		/// <param name="vWorldPosition">vWorldPosition.</param>
		/// <param name="contentList">List of content instances to look through.</param>
		private List<HouseQueries.SelectedContent> GetEncompassingContent(Vector2 vWorldPosition, List<HouseQueries.SelectedContent> contentList)
		{
			var res = new List<HouseQueries.SelectedContent>();
			foreach (var selContent in contentList)
			{
				// A slot counts as hit only when IsWithinRoomContent returns that same slot. Slots
				// with one or no choice yield ContentSlotCount and are skipped.
				if (IsWithinRoomContent(vWorldPosition, selContent.ParentRoom, selContent.Slot) == selContent.Slot)
				{
					res.Add(selContent);
				}
			}
			return res;
		}
		
		private void OnContentTouch(TouchEvent e, HouseQueries.SelectedContent cntnt)
		{
			if (OnContentTouched != null)
			{
				OnContentTouched(this, new RoomContentArgs{SimulationRoom = cntnt.ParentRoom, ContentSlot = cntnt.Slot});
			}
		}
		
		private void OnRoomTouch(TouchEvent e, Room simroomfound)
		{
			if (OnRoomTouched != null)
			{
				OnRoomTouched(this, new RoomArgs{SimulationRoom = simroomfound});
			}
		}
		
		/// <summary>
		/// After listeners run it informs the task system, then resets the runtime UI so lock and
		/// selection sprites are rebuilt without the newly unlocked room.
		/// </summary>
		void OnRoomUnlock(Room simroomfound)
		{
			if (OnRoomUnlocked != null)
			{
				OnRoomUnlocked(this, new RoomArgs { SimulationRoom = simroomfound });
			}
			Simulator.TaskSystem.OnRoomUnlocked(simroomfound);
			ResetRTUI();
		}
		void OnContentCollect(HouseQueries.SelectedContent cntnt)
		{
			if (OnContentCollectable != null)
			{
				OnContentCollectable(this, new RoomContentArgs{SimulationRoom = cntnt.ParentRoom, ContentSlot = cntnt.Slot});
			}
		}
		/// <summary>
		/// After listeners run it tells the task system that the item was delivered to that room
		/// and slot.
		/// </summary>
		void OnContentDeliver(HouseQueries.SelectedContent cntnt)
		{
			if (OnContentDelivered != null)
			{
				OnContentDelivered(this, new RoomContentArgs{SimulationRoom = cntnt.ParentRoom, ContentSlot = cntnt.Slot});
			}
			Simulator.TaskSystem.OnItemDelivered(cntnt.ParentRoom, cntnt.Slot);
		}

		public void AddTravelMarker(Vector2 pos, Vector2 size)
		{
			_temporaryInstances.AddInstance("ui_footsteps", pos, size, "foot", 1.0f);
		}

	    public void DeliverUnlocked(Room room, float buildTime, bool disableDeliveryTime)
		{
			CreateRoomDeliveryInstances(room, "Unlocked!", buildTime, buildTime, disableDeliveryTime);
			SaveUserData();
		}


	    /// <summary>
	    /// Default arguments mark a room delivery: ContentSlotCount as the slot means Type room. A
	    /// parcel of size 2×2 is centred on the rectangle, since the midpoint less (1,1) is its
	    /// top-left. If either sprite cannot be added, no PendingDelivery is recorded and nothing
	    /// is timed.
	    /// </summary>
	    private void AddDelivery(Room room, Vector2[] rect, RoomTemplate.ContentSlot contentSlot = RoomTemplate.ContentSlot.ContentSlotCount, bool disableDelivery = false)
		{
			// content delivery
			Vector2 midddle = rect[0] + ((rect[1] - rect[0]) * SyrirenUtils.V2Half) - Vector2.One;
			
			var parcell = _deliveryInstances.AddInstance("ui_delivery", midddle, new Vector2(2, 2));
			if (parcell == null)
			{
				return;
			}
			SetBobMotion(_deliveryInstances.GetDynamicControl(parcell));

			// The progress tab sits one unit above the parcel and starts with zero width.
			// DoDelivery widens it to progress × 2, so it spans the parcel's width when complete.
			var tab = _deliveryInstances.AddInstance("ui_mini_tab_b", midddle + new Vector2(0, -1), new Vector2(0, 0.5f));
			if (tab == null)
			{
				return;
			}
			var pending = new PendingDelivery
			{
				mRoom = room,
				mSlot = contentSlot,
				Type = contentSlot == RoomTemplate.ContentSlot.ContentSlotCount ? PendingDelivery.DeliveryType.room : PendingDelivery.DeliveryType.content,
				WaitingInstanceKey = parcell,
				TimerInstanceKey = tab,
				TimeScale = disableDelivery ?  0: 1
			};
			m_PendingDeliveries.Add(pending);
		}
		/// <summary>
		/// Passes buildTime as both the remaining and the total time, so the timer starts at zero
		/// progress, and then saves at once.
		/// </summary>
		public void DeliverItem(Room room, RoomTemplate.ContentSlot contentSlot, string newcontentname, float buildTime, bool disableBuildTime = false)
		{
			// clear the slot
			CreateSlotDeliveryInstances(room, contentSlot, newcontentname, buildTime, buildTime, disableBuildTime);
		    SaveUserData();
		}

		/// <summary>
		/// The order matters. The world-space instance list is cleared first and refilled by
		/// DoInGameUIInstances, and the screen-space list is refilled by DoScreenSpaceUIInstances.
		/// Only then are the animators of every listed instance advanced, so groups hidden this
		/// frame are not animated.
		/// </summary>
		public void Work(double secondsElapsed)
		{
			Database.GraphicalDatabase gdb = m_db.GraphicsDatabase;
			var rtilist = gdb.RuntimeInstances;
			rtilist.Clear();
			DoHouseFront();
			DoPendingDeliveries(secondsElapsed);
			DoInGameUIInstances((float)secondsElapsed);
			DoScreenSpaceUIInstances((float)secondsElapsed);

			foreach (var rtiholder in rtilist)
			{
				foreach (var rti in rtiholder)
				{
					rti.Animator.Update((float)secondsElapsed, false);
				}
			}
			foreach (var rtiholder in gdb.ScreenSpaceRuntimeInstances)
			{
				foreach (var rti in rtiholder)
				{
					rti.Animator.Update((float)secondsElapsed, false);
				}
			}
			// The rent value is refreshed every frame after the UI work.
			RentalSystem.UpdateRentValue();
		}

	    /// <summary>
	    /// Lerps toward the target with a factor of 5 × the world time step and clamps the result
	    /// to 0..1. For example, from 1 toward 0 with a 0.05 s step the factor is 0.25 and the
	    /// alpha becomes 0.75. Once the gap is within 1/255 the update stops, so the alpha can rest
	    /// just short of the target.
	    /// </summary>
	    public void DoHouseFront()
	    {
            TargetHouseFrontAlpha = DrawFrontOfHouse ? 1.0f : 0.0f;
            
            float alphaVal = MathHelper.Lerp(CurrentHouseFrontAlpha, TargetHouseFrontAlpha,
                5.0f * (float) Simulator.SimulationTime.WorldTimeDelta.TotalSeconds);
	        alphaVal = MathHelper.Clamp(alphaVal, 0f, 1f);

	        if (Math.Abs(TargetHouseFrontAlpha - CurrentHouseFrontAlpha) > 1.0f / 255.0f)
	        {
	            CurrentHouseFrontAlpha = alphaVal;
	            foreach (GraphicalEntityInstance instance in FrontOfHouseInstances)
	            {
                    instance.Alpha = CurrentHouseFrontAlpha;
	            }

	        }
	    }

		/// <summary>
		/// Screen-space sprites are cleared and re-added every frame, independent of the in-game UI
		/// mode.
		/// </summary>
		private void DoScreenSpaceUIInstances(float secondsElapsed)
		{
			Database.GraphicalDatabase gdb = m_db.GraphicsDatabase;
			var rtilist = gdb.ScreenSpaceRuntimeInstances;
			rtilist.Clear();
			_screenspaceInstances.DoInstances(secondsElapsed);
            rtilist.Add(_screenspaceInstances.InstanceList);
		}

	    /// <summary>
	    /// With no UI mode set there are no highlights, but lock and delivery icons still show.
	    /// Each enabled group is built or advanced and then its list is appended to the world-space
	    /// runtime instances.
	    /// </summary>
	    private void DoInGameUIInstances(float secondsElapsed)
		{
		    Database.GraphicalDatabase gdb = m_db.GraphicsDatabase;
			var rtilist = gdb.RuntimeInstances;
			
			bool DoRoomHighlights = false;
			bool DoContentHighlights = false;
			bool ShowDeliveryIcons = true;
			bool ShowLockIcons = true;
			bool ShowEarningsTextIcons = true;
			if (m_CurrentUIMode != null)
			{
				DoRoomHighlights = ((m_CurrentUIMode.UIVisibility & InGameUISettings.InGameUIVisibility.ShowRoomHighlight) != 0);
				DoContentHighlights = ((m_CurrentUIMode.UIVisibility & InGameUISettings.InGameUIVisibility.ShowContentHighlight) != 0);
				ShowDeliveryIcons = ((m_CurrentUIMode.UIVisibility & InGameUISettings.InGameUIVisibility.ShowDeliveryIcons) != 0);
				ShowLockIcons = ((m_CurrentUIMode.UIVisibility & InGameUISettings.InGameUIVisibility.ShowLockedRooms) != 0);
			}

			_temporaryInstances.DoInstances(secondsElapsed);
            rtilist.Add(_temporaryInstances.InstanceList);

			if (DoRoomHighlights)
			{
				BuildRoomSelectInstances();
				rtilist.Add(_roomSelectInstances.InstanceList);
			}

			if (DoContentHighlights)
			{
				BuildContentSelectInstances();
				rtilist.Add(_contentSelectInstances.InstanceList);
			}
			
			if (ShowLockIcons)
			{
				BuildLockedIcons(secondsElapsed);
				rtilist.Add(_lockInstances.InstanceList);
			}

			if (ShowDeliveryIcons)
			{
				_deliveryInstances.DoInstances(secondsElapsed);
				rtilist.Add(_deliveryInstances.InstanceList);
			}

            // The earnings display shows only one kind, chosen in a fixed order: creativity, then
            // intelligence, then fitness, otherwise XP.
            if (ShowEarningsTextIcons && CurrentUserDrivenActivity != null)
            {
                Activity.EarningDistribution earningDist = CurrentUserDrivenActivity.GetEarningDistribution();
                
                if (earningDist.Creativity > 0.0f)
                {
                    _userActivityUI.Update(secondsElapsed, rtilist, UserActivityUI.EarningLevelType.Creativity);
                }
                else if (earningDist.Intelligence > 0.0f)
                {
                    _userActivityUI.Update(secondsElapsed, rtilist, UserActivityUI.EarningLevelType.Intellect);
                }
                else if (earningDist.Fitness > 0.0f)
                {
                    _userActivityUI.Update(secondsElapsed, rtilist, UserActivityUI.EarningLevelType.Fitness);
                }
                else
                {
                    _userActivityUI.Update(secondsElapsed, rtilist, UserActivityUI.EarningLevelType.XP);
                }
            }
        }
		
		/// <summary>
		/// Has a express delivery courier just arrived?
		/// </summary>
        private void DoPendingDeliveries(double secondsElapsed)
		{
			// Only the occupancy state decides what happens. Entries already Occupied or Empty are
			// passed over each frame without being removed.
			foreach (var pendingDelivery in m_PendingDeliveries) {
				Occupancy occu = GetOccupancy(pendingDelivery);
			
				switch(occu.type)
				{
					case OccupancyType.AwaitingDelivery:
						if (DoDelivery(secondsElapsed, pendingDelivery))
						{
							SetReadyForCollection(pendingDelivery);
						}
						break;
					case OccupancyType.AwaitingCollection:
						DoWaitForCollection(pendingDelivery);
						break;
				}
			}
		}

		private void DoWaitForCollection(PendingDelivery mPendingDelivery)
		{
		}

		/// <summary>
		/// Picks the collection sprite. Room unlocks show the key, wallpaper deliveries the paint
		/// pot, and every other slot the parcel default.
		/// </summary>
		string GetCollectionEntityName(PendingDelivery pendingDelivery)
		{
			string res = "ui_Parcell64";
			switch (pendingDelivery.Type)
			{
				case PendingDelivery.DeliveryType.room:
					res = "ui_key128";
					break;
				case PendingDelivery.DeliveryType.content:
					if (pendingDelivery.mSlot == RoomTemplate.ContentSlot.Wallpaper)
					{
						res = "ui_PaintPot128";
						break;
					}
					break;
			}
			return res;
		}

		/// <summary>
		/// Swaps the waiting parcel for the collection sprite at the same place and size and gives
		/// it the bob motion. It drops the timer tab and keeps the new key as WaitingInstanceKey,
		/// so RecievePendingDelivery can remove it later. Finally it moves the occupancy to
		/// AwaitingCollection, which stops the timer, and raises OnContentCollectable.
		/// </summary>
		private void SetReadyForCollection(PendingDelivery pendingDelivery)
		{
			var occu = GetOccupancy(pendingDelivery);

			var wik = _deliveryInstances.GetInstance(pendingDelivery.WaitingInstanceKey);
			var newname = GetCollectionEntityName(pendingDelivery);
			var newKey = _deliveryInstances.AddInstance(newname, wik.RuntimeLocation, wik.Size);
			SetBobMotion(_deliveryInstances.GetDynamicControl(newKey));
			_deliveryInstances.RemoveInstance(pendingDelivery.WaitingInstanceKey);
			if (pendingDelivery.TimerInstanceKey != null)
			{
				_deliveryInstances.RemoveInstance(pendingDelivery.TimerInstanceKey);
			}
			pendingDelivery.TimerInstanceKey = null;
			pendingDelivery.WaitingInstanceKey = newKey;
            occu.SetState(OccupancyType.AwaitingCollection);
			OnContentCollect(new HouseQueries.SelectedContent { ParentRoom = pendingDelivery.mRoom, Slot = pendingDelivery.mSlot});
		}

		/// <summary>
		/// Matches the first pending delivery for the room whatever its slot, so it is meant for
		/// room unlocks. Slot deliveries use the overload that matches the slot too.
		/// </summary>
		public void CollectDelivery(Room simulationRoom)
		{
			var pendingDelivery = m_PendingDeliveries.Find(x => x.mRoom == simulationRoom);
			GetOccupancy(pendingDelivery);
			RecievePendingDelivery(pendingDelivery);
		}

		public void CollectDelivery(Room simulationRoom, RoomTemplate.ContentSlot contentSlot)
		{
			var pendingDelivery = m_PendingDeliveries.Find(x => x.mRoom == simulationRoom && x.mSlot == contentSlot);
			RecievePendingDelivery(pendingDelivery);
		}

		/// <summary>
		/// Removes the entry and its sprites before applying the result, then saves. If a UI mode
		/// is active, it runs EnableInGameUI again so the selection lists reflect the new room or
		/// content state.
		/// </summary>
		private void RecievePendingDelivery(PendingDelivery pendingDelivery)
		{
		    const string celebEntity = "ui_FireworkVFX";
			m_PendingDeliveries.Remove(pendingDelivery);
			_deliveryInstances.RemoveInstance(pendingDelivery.WaitingInstanceKey);
			if (pendingDelivery.TimerInstanceKey != null)
			{
				_deliveryInstances.RemoveInstance(pendingDelivery.TimerInstanceKey);
			}
			switch (pendingDelivery.Type)
			{
				case PendingDelivery.DeliveryType.content:
					SlotState slotstate = pendingDelivery.mRoom.CurrentState.SlotStates[(int)pendingDelivery.mSlot];
					SetContent(slotstate.SlotOccupancy.PendingContent, pendingDelivery.mRoom, pendingDelivery.mSlot);
					OnContentDeliver(new HouseQueries.SelectedContent { ParentRoom = pendingDelivery.mRoom, Slot = pendingDelivery.mSlot });
					var gei = slotstate.SlotInstance.GraphicalEntityInstance;
                    _temporaryInstances.AddInstance(celebEntity, gei.RuntimeLocation, gei.Size, RuntimeInstanceManager.CreateKey(), 1.0f);
					break;
				case PendingDelivery.DeliveryType.room:
					// The unlock event fires before UnlockRoom, and OnRoomUnlock also resets the
					// runtime UI. The fireworks cover the room's full width and floor height.
					var room = pendingDelivery.mRoom;
					OnRoomUnlock(pendingDelivery.mRoom);
					UnlockRoom(pendingDelivery.mRoom);
					var loc = new Vector2(room.LocationX, room.LocationY);
					var size = new Vector2(room.Width, room.Floor.FloorHeight);
                    _temporaryInstances.AddInstance(celebEntity, loc, size, RuntimeInstanceManager.CreateKey(), 1.0f);

					// Clears every slot of the new room that offers a choice, so the room starts
					// empty apart from slots with at most one option.
					var list = Queries.SelectContents(null, HouseQueries.RoomSelectFilter.None, HouseQueries.ContentSelectFilter.ChoicesAvailable, room);
					foreach (HouseQueries.SelectedContent content in list)
					{
						Simulator.SceneBuilder.ClearRoomSlot(room, content.Slot);
					}
					break;
			}

			SaveUserData();
			if (m_CurrentUIMode != null)
			{
				EnableInGameUI(m_CurrentUIMode);
			}
		}

	    /// <summary>
	    /// Adds a sine channel on rotation with a period argument of 0.25 (half of returnTime) and
	    /// amplitude arguments of 1.0 and 0.5. Parcels, collection icons and padlocks share this
	    /// wobble.
	    /// </summary>
	    private void SetBobMotion(InstanceDynamics dyn)
	    {
	        const float returnTime = 0.5f;
	        const float hitRadius = 1.0f;
		    dyn.AddChannel(new InstanceDynamics.SineMovement(returnTime/2, hitRadius, hitRadius * 0.5f),
		        InstanceDynamics.Channel.Rotation);
	    }

		/// <summary>
		/// The scene builder is updated before the occupancy is marked Occupied.
		/// </summary>
		private void SetContent(string content, Room room, RoomTemplate.ContentSlot slot)
		{
			Utils.Log(String.Concat("Setting room ", room.Name, " [", slot, "] = ", content, "\n"));

			var inst = room.CurrentState.SlotStates[(int)slot];
			Simulator.SceneBuilder.SetContentSlot(room, slot, content);

			inst.SlotOccupancy.SetState(OccupancyType.Occupied);
		}

		private void UnlockRoom(Room room)
		{
			Utils.Log("Unlocking room "+ room.Name + "\n");

			Simulator.SceneBuilder.UnlockRoom(room);
			room.CurrentState.RoomOccupancy.SetState(OccupancyType.Occupied);
		}

		/// <summary>
		/// Counts down RemainingTime by the elapsed time times TimeScale and resizes the timer tab
		/// to match. For example, TimeRequired 24 with RemainingTime 6 gives progress 0.75 and a
		/// tab width of 1.5. It returns true once RemainingTime reaches zero or below, and with
		/// TimeScale 0 it never does.
		/// </summary>
		private bool DoDelivery(double secondsElapsed, PendingDelivery pendingDelivery)
		{
			var occu = GetOccupancy(pendingDelivery);
			
			occu.RemainingTime -= (float)secondsElapsed * pendingDelivery.TimeScale;
			var timerkey = pendingDelivery.TimerInstanceKey;
			if (timerkey != null)
			{
				var rtinst = _deliveryInstances.GetInstance(timerkey);
				float progress = (occu.TimeRequired - occu.RemainingTime) / occu.TimeRequired;
				rtinst.Size = new Vector2(progress * 2, rtinst.Size.Y);
			}
			if (occu.RemainingTime <= 0)
			{
				return true; // enough time has passed - the item is delivered
			}
			return false;
		}

		/// <summary>
		/// Room deliveries use the room's occupancy, and slot deliveries use the occupancy of their
		/// slot. Changes made through the returned object therefore change the room state directly.
		/// </summary>
		private static Occupancy GetOccupancy(PendingDelivery pendingDelivery)
		{
			var occContainer = pendingDelivery.Type == PendingDelivery.DeliveryType.room ?
				pendingDelivery.mRoom.CurrentState.RoomOccupancy : pendingDelivery.mRoom.CurrentState.SlotStates[(int)pendingDelivery.mSlot].SlotOccupancy;
			return occContainer;
		}

		/// <summary>
		/// The icons are built once and kept until ResetRTUI empties the group. Their alpha values
		/// are captured at build time from the house-front alpha, so a front that is fully shown
		/// gives invisible padlocks.
		/// </summary>
		private void BuildLockedIcons(float elapsed)
		{
            _lockInstances.DoInstances(elapsed);

			// After DoInstances, an empty list is the signal to rebuild.
			if (_lockInstances.InstanceList.Any())
			{
				return;
			}
			var lockedrooms = Queries.SelectRooms(HouseQueries.RoomSelectFilter.Locked);
            _lockInstances.Reset();
			foreach (Room simroom in lockedrooms)
			{
				Vector2[] inst = GetRoomRect(simroom);
				if (simroom.CurrentState.Desc.GetFilteredContentList(RoomTemplate.ContentSlot.Wallpaper).AvailableContent.Any())
				{
					var buffer = new Vector2( 0.0f,0.0f);
					var shadowkey = _lockInstances.AddInstance("scenebackgrounds_black_overlay", inst[0] + buffer, inst[1] - inst[0] - buffer - buffer);
					var rtinst = _lockInstances.GetInstance(shadowkey);
					if (rtinst == null)
					{
						return;
					}
					// The shadow reaches at most 0.47 alpha, when the front alpha is 0. Shadows
					// are added only for locked rooms that offer wallpaper choices.
					rtinst.Alpha = (1.0f - CurrentHouseFrontAlpha) * (0.47f);
				}

				Vector2 position = inst[0] + (inst[1] - inst[0]) * SyrirenUtils.V2Half - Vector2.One;
				var key = _lockInstances.AddInstance("ui_padlock", position, new Vector2(2, 2));
				var inst2 = _lockInstances.GetInstance(key);
				if (inst2 == null)
				{
					return;
				}
				inst2.Alpha = (1.0f - CurrentHouseFrontAlpha);
				SetBobMotion(_lockInstances.GetDynamicControl(key));
			}
		}

		// build selection sprites for each selectable content slot
		private void BuildContentSelectInstances()
		{
			if (_contentSelectInstances.InstanceList.Any())
			{
				return;
			}
			foreach (HouseQueries.SelectedContent sc in m_ContentSelectList)
			{
				Vector2[] contrect = GetContentRect(sc.ParentRoom, sc.Slot);
				AddSelectionSprite(contrect, SelectionType.slot, _contentSelectInstances);
			}
		}

		/// <summary>
		/// Lays out nine pieces in rows of three from the rectangle's top-left corner. Corners are
		/// 0.5 square, edges stretch along one axis and the centre fills the rest. For a rectangle
		/// from (0,0) to (4,3), refsize is (3,2), so the rows have widths 0.5, 3 and 0.5 and
		/// heights 0.5, 2 and 0.5, filling exactly 4 by 3.
		/// </summary>
		private void Add9PatchSprite(Vector2[] contentrect, GfxBlendMode blend, Color colour, RuntimeInstanceManager container, string[] entitynames)
		{
			Vector2 one = Vector2.One;
			Vector2 xaxis = new Vector2(1, 0);
			Vector2 yaxis = new Vector2(0, 1);
			Vector2 zero = Vector2.Zero;

			// These are the fixed part of each piece's size: half a unit in each direction the
			// piece does not stretch.
			Vector2[] frame = new[]
			{
				one * 0.5f, yaxis * 0.5f, one * 0.5f,
				xaxis * 0.5f, zero * 0.5f, xaxis * 0.5f,
				one * 0.5f, yaxis * 0.5f, one * 0.5f
			};
				// These choose which parts of refsize each piece stretches by: none for corners, X
				// for the top and bottom edges, Y for the side edges and both for the centre.
				Vector2[] multipliers = new[]
				{
					zero, xaxis, zero,
					yaxis, one, yaxis,
					zero, xaxis, zero
				};

			var current = contentrect[0];
			var refsize = contentrect[1] - contentrect[0] - one * 0.5f * 2;
			for (int j = 0; j < 3; j++)
			{
				int index = j * 3;
				current.X = contentrect[0].X; // reset for the next row
				for (int i = 0; i < 3; i++)
				{
					var size = frame[index + i] + multipliers[index + i] * refsize;
					var key = container.AddInstance(entitynames[index + i], current, size);
					GraphicalEntityInstance rti = container.GetInstance(key);
					rti.BlendMode = blend;
					rti.RuntimeColour = colour;
					current.X += size.X;
				}
				// The row height comes from the row's first piece, a corner or a left edge, since
				// every piece in a row has the same height.
				current.Y += (frame[index] + multipliers[index] * refsize).Y;
			}
		}
		private void AddSelectionSprite(Vector2[] contentrect, SelectionType type, RuntimeInstanceManager container)
		{
			var key = container.AddInstance("ui_room_overlay", contentrect[0], contentrect[1] - contentrect[0]);
			GraphicalEntityInstance rti = container.GetInstance(key);
			// A black overlay at alpha 100 of 255 darkens the whole rectangle under the additive
			// white frame.
			rti.RuntimeColour = new Color((byte)0, (byte)0, (byte)0, (byte)100);
			switch (type)
			{
				case SelectionType.room:
                    Add9PatchSprite(contentrect, GfxBlendMode.Additive, new Color(1f, 1f, 1f, 1.0f), container, _roomentitypieces);
					return;
				case SelectionType.slot:
                    Add9PatchSprite(contentrect, GfxBlendMode.Additive, new Color(1f, 1f, 1f, 1.0f), container, _contententitypieces);
					return;
			}
		}
		
		/// <summary>
		/// Built once per reset, like the other selection sprites. Only rooms with more than one
		/// wallpaper choice get a frame, which matches the rectangles GetContentRect gives for
		/// wallpaper.
		/// </summary>
		private void BuildRoomSelectInstances()
		{
			if (_roomSelectInstances.InstanceList.Any())
			{
				return;
			}
			foreach (Room simroom in m_RoomSelectList)
			{
				var rtedc = simroom.CurrentState.Desc.GetFilteredContentList(RoomTemplate.ContentSlot.Wallpaper);
				if (rtedc.AvailableContent.Count > 1)
				{
					FillRoomRect(simroom, _roomRect);
					AddSelectionSprite(_roomRect, SelectionType.room, _roomSelectInstances);
				}
			}
		}

		/// <summary>
		/// Each selection list is replaced only when its highlight or select flag is set; otherwise
		/// the list from the earlier call stays. The sprites are reset so they rebuild from the new
		/// lists. The mode is stored last, which starts touch handling.
		/// </summary>
		public void EnableInGameUI(InGameUISettings uiparams) 
		{
			uiparams.Validate();

			var showRoomHighlights = ((uiparams.UIType & InGameUISettings.InGameUIType.HighLightRoom) != 0);
			var showRoomSelects = ((uiparams.UIType & InGameUISettings.InGameUIType.SelectRoom) != 0);
			var showContentHighlights = ((uiparams.UIType & InGameUISettings.InGameUIType.HighLightContent) != 0);
			var showContentSelects = ((uiparams.UIType & InGameUISettings.InGameUIType.SelectContent) != 0);

			// Highlight and select share one list, so highlighting rooms also makes them
			// hit-testable whenever the select flag is set.
			if (showRoomHighlights || showRoomSelects)
			{
				m_RoomSelectList = Queries.SelectRooms(uiparams.TargetRoom, uiparams.RoomFilter);
			}

			if (showContentHighlights || showContentSelects)
			{
				m_ContentSelectList = Queries.SelectContents(uiparams.TargetSlots, uiparams.ContentRoomFilter, uiparams.ContentFilter, uiparams.CheckSlots);
			}
			
			ResetRTUI();
			m_CurrentUIMode = uiparams;
		}

		/// <summary>
		/// Reads the slot's permitted content without any filtering. A missing entry gives null,
		/// not an empty list.
		/// </summary>
		public List<string> GetAvailableContent(Room room, RoomTemplate.ContentSlot slot)
		{
			var excMask = room.CurrentState.Desc.PermittedContent[(int)slot];
			return excMask == null ? null : excMask.AvailableContent;
		}

		/// <summary>
		/// Returns one pair of room and slot per slot, from Furniture1 up, whose permitted content
		/// names the given item. A name listed twice in a slot yields two pairs. AddRange runs the
		/// lazy query at once, so each pair captures the current slot index.
		/// </summary>
		public List<HouseQueries.SelectedContent> GetMatchingSlots(string matchmecontent, Room targetroom = null,
			HouseQueries.RoomSelectFilter roomfilter = HouseQueries.RoomSelectFilter.All)
		{
			var res = new List<HouseQueries.SelectedContent>();
			var list = Queries.SelectRooms(targetroom, roomfilter);
			foreach (var room in list)
			{
				for (var i = (int)RoomTemplate.ContentSlot.Furniture1; i < (int)RoomTemplate.ContentSlot.ContentSlotCount; i++)
				{
					var excMask = room.CurrentState.Desc.PermittedContent[i];
					if (excMask != null)
					{
						res.AddRange(excMask.AvailableContent.Where(cont => cont == matchmecontent)
							.Select(cont => new HouseQueries.SelectedContent {ParentRoom = room, Slot = (RoomTemplate.ContentSlot) i}));
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Builds a list of content names from all slots except Shell, in the order first seen.
		/// Because Where is checked lazily while ret grows, repeats inside one slot's list are
		/// skipped as well.
		/// </summary>
		public List<string> GetAvailableContent(Room targetroom = null,
			HouseQueries.RoomSelectFilter roomfilter = HouseQueries.RoomSelectFilter.All)
		{
			var ret = new List<string>();
			var list = Queries.SelectRooms(targetroom, roomfilter);
			foreach (var room in list)
			{
				for (var i = 0; i < (int)RoomTemplate.ContentSlot.ContentSlotCount; i++)
				{
					if (i == (int)RoomTemplate.ContentSlot.Shell)
					{
						continue;
					}
					var excMask = room.CurrentState.Desc.PermittedContent[i];
					if (excMask != null)
					{
						foreach (var cont in excMask.AvailableContent.Where(cont => !ret.Contains(cont)))
						{
							ret.Add(cont);
						}
					}
				}
			}

			return ret;
		}

		/// <summary>
		/// Clearing the mode stops touch handling and hides highlights on the next frame. The
		/// existing sprites are not reset here.
		/// </summary>
		public void EndSelect()
		{
			m_ContentSelectList.Clear();
			m_RoomSelectList.Clear();
			m_CurrentUIMode = null;
		}
		
		/// <summary>
		/// Computes n³ + 500 + 200n and rounds it with Utils.RoundUp to a step of 50. For room 2
		/// the raw value is 8 + 500 + 400 = 908.
		/// </summary>
		private int GetRoomCost(int iRoomNumber)
		{
			float Pw = 3f;
			float Pc2 = 500f;
			float Pc = 200f;
			
			float raw = (float)Math.Pow(iRoomNumber, Pw) + Pc2 + Pc * iRoomNumber;

			return Utils.RoundUp(raw, 50);
		}
		 
		/// <summary>
		/// The room number counts unlocked and in-progress rooms plus one. With three unlocked and
		/// one in progress, room 5 is priced. The time is the fixed currentRoomUnlockTime.
		/// </summary>
		public void GetNextRoomPurchaseData(out int cost, out int time)
		{
			int roomnumber = Queries.SelectRooms(HouseQueries.RoomSelectFilter.Unlocked).Count();
			roomnumber += Queries.SelectRooms(HouseQueries.RoomSelectFilter.InProgress).Count();
			roomnumber += 1;
			cost = GetRoomCost(roomnumber);
			time = currentRoomUnlockTime;
		}

		/// <summary>
		/// Rooms load before the queries are refreshed, so the queries see the restored states. Any
		/// saved activity is then rebuilt and scheduled. It counts as user-driven, and so is
		/// tracked, only when its energy class is not NotApplicable.
		/// </summary>
		public void OnLoadUserData(GameData.GameData gameData)
		{
			CurrentUserDrivenActivity = null;
			HouseData data = gameData.HouseData;
			foreach (var roomkvp in data.RoomData)
			{
				Room room = Simulator.World.FindRoom(roomkvp.Key);
				HouseData.RoomUserData roomdata = roomkvp.Value;
				LoadRoomFromUserData(room, roomdata);
			}

			Queries.RefreshDatabase();

			// Restore character activity
			if (gameData.CharActivity != null)
			{				
				var scheduler = Simulator.GetCharacterScheduler();
				var activity = scheduler.CreateActivity(gameData.CharActivity);
				ScheduleActivity(activity, gameData.CharActivity.EnergyUseClass, gameData.CharActivity.EnergyUseClass != Activity.ActivityClassType.NotApplicable);
			}
		}
				
		/// <summary>
		/// A room that was mid-unlock is recreated with a fresh delivery, which always starts in
		/// AwaitingDelivery. If its saved RemainingTime is zero or less, the first
		/// DoPendingDeliveries call moves it straight to collection. Slots are restored one by one
		/// in the same way, and the runtime UI is then reset.
		/// </summary>
		public void LoadRoomFromUserData(Room room, HouseData.RoomUserData data)
		{
			switch (data.RoomOccupancy.type)
			{
				case OccupancyType.AwaitingCollection:
				case OccupancyType.AwaitingDelivery:
					{
						var occ = data.RoomOccupancy;
						CreateRoomDeliveryInstances(room, occ.PendingContent, occ.RemainingTime, occ.TimeRequired, false);
						break;
					}
				default:
					{
						room.CurrentState.RoomOccupancy = data.RoomOccupancy;
						break;
					}
			}

            // unlock the room
            if (!data.Locked)
            {
                // Runs after the occupancy is set, and UnlockRoom then marks the room Occupied. An
                // unlocked room with a saved pending delivery therefore ends Occupied while its
                // PendingDelivery remains listed.
                UnlockRoom(room);
            }

            // Expects data.SlotStates to have an entry for every slot index below
            // ContentSlotCount.
            for (int j = 0; j < (int)RoomTemplate.ContentSlot.ContentSlotCount; ++j)
            {
				var slotstate = data.SlotStates[j];
				var slot = (RoomTemplate.ContentSlot)j;
				
				switch (slotstate.SlotOccupancy.type)
				{
					case OccupancyType.AwaitingCollection:
					case OccupancyType.AwaitingDelivery:
						{
							var occ = slotstate.SlotOccupancy;
								CreateSlotDeliveryInstances(room, slot, occ.PendingContent, occ.RemainingTime, occ.TimeRequired, false);
							break;
						}
					case OccupancyType.Occupied:
					{
						SetContent(slotstate.CurrentSlotContent, room, slot);
						break;
					}
					case OccupancyType.Empty:
                        Simulator.SceneBuilder.ClearRoomSlot(room, slot);
						break;
				}
			}
			ResetRTUI();
		}

		private void CreateSlotDeliveryInstances(Room room, RoomTemplate.ContentSlot slot, string pendingContent, float remainingTime, float totalTime, bool disableBuildTime)
		{
			// clear the slot
			if (slot != RoomTemplate.ContentSlot.Wallpaper)
			{
				// Wallpaper is left in place while a new one is on its way, and other slots are
				// emptied during the build.
				Simulator.SceneBuilder.ClearRoomSlot(room, slot);
			}
			// set occupancy
			Occupancy occu = room.CurrentState.SlotStates[(int)slot].SlotOccupancy;
			// The delivery rectangle below comes from GetContentRect, so this is only meant for
			// slots with more than one choice.
			SetDeliveryState(pendingContent, remainingTime, totalTime, occu);
			// add slot-sized delivery chit
			Vector2[] deliveryRect = GetContentRect(room, slot);
			AddDelivery(room, deliveryRect, slot, disableBuildTime);
		}

		private string GetDeliveryContentName(Room room, RoomTemplate.ContentSlot slot)
		{
			return "furniture_Flag01_content";
		}

		/// <summary>
		/// Sets the occupancy state first and then the content and timer fields that DoDelivery and
		/// RecievePendingDelivery read.
		/// </summary>
		private static void SetDeliveryState(string pendingContent, float remainingTime, float totalTime, Occupancy slotstate)
		{
            slotstate.SetState(OccupancyType.AwaitingDelivery);
            slotstate.PendingContent = pendingContent;
            slotstate.RemainingTime = remainingTime;
            slotstate.TimeRequired = totalTime;
		}

		/// <summary>
		/// Uses the whole room rectangle and passes ContentSlotCount, so AddDelivery records a
		/// room-type delivery.
		/// </summary>
		private void CreateRoomDeliveryInstances(Room room, string pendingContent, float remainingTime, float totalTime, bool disableDeliveryTime)
		{
			Utils.Log("Starting unlock of " + room.Name + ", " + totalTime + " seconds to recieve " + pendingContent + "\n");
            Vector2[] deliveryRect = GetRoomRect(room);
			AddDelivery(room, deliveryRect, RoomTemplate.ContentSlot.ContentSlotCount, disableDeliveryTime);
            // specify delivery state
            SetDeliveryState(pendingContent, remainingTime, totalTime, room.CurrentState.RoomOccupancy);
		}

		private void SaveUserData()
		{
			Simulator.CurrentGameData.Save();
        }

		
		/// <summary>
		/// The price is the sum of GetSlotCost over the slot indices the chosen room's choice slots
		/// would take after the rentable slots already in use. For example, with 12 slots used and
		/// 3 new ones, indices 12, 13 and 14 are summed. The build time is the fixed
		/// currentRoomUnlockTime.
		/// </summary>
		public void GetRoomPurchaseData(Room roomme, out int cost, out int timeToBuild)
		{
            int lockedroomcount = Queries.SelectRooms(HouseQueries.RoomSelectFilter.Locked).Count();

            var roomsUnlocked = Queries.SelectRooms(HouseQueries.RoomSelectFilter.Unlocked);
            roomsUnlocked.AddRange(Queries.SelectRooms(HouseQueries.RoomSelectFilter.InProgress));
			// Counts rentable slots with choices in unlocked and in-progress rooms, which sets the
			// index the new room's slots start from.
			var usedslots = Queries.SelectContents(null, HouseQueries.RoomSelectFilter.Unlocked, HouseQueries.ContentSelectFilter.ChoicesAvailable, RentalSystem.RentableSlots);
			usedslots.AddRange(Queries.SelectContents(null, HouseQueries.RoomSelectFilter.InProgress, HouseQueries.ContentSelectFilter.ChoicesAvailable, RentalSystem.RentableSlots));
			
            var newroomcontent = Queries.SelectContents(null, HouseQueries.RoomSelectFilter.None, HouseQueries.ContentSelectFilter.ChoicesAvailable, roomme, RentalSystem.RentableSlots);
			int slotsused = usedslots.Count;

		    int roomsTotal = roomsUnlocked.Count;
		    cost = (int)GetRoomCost(roomsTotal, slotsused, newroomcontent.Count);
            timeToBuild = currentRoomUnlockTime;
		}

		/// <summary>
		/// Returns the cost for slot iSlot
		/// </summary>
		private float GetSlotCost(int iSlot)
		{
			int[] Cc = {0, m_db.SimulatorTweaks.StarRentalValue_1, m_db.SimulatorTweaks.StarRentalValue_2, m_db.SimulatorTweaks.StarRentalValue_3};

			int iRoomsWithCurrentStar = iSlot;

			// Splits the index into tiers at the limits 10 and 30. For index 15: iC = 10, C = 5
			// and Complex = 0, so Ci = 10 × StarRentalValue_1 + 5 × StarRentalValue_2.
			int iC = Math.Max(Math.Min(iRoomsWithCurrentStar, itemThreshold2), 0);

			int C = Math.Max(Math.Min(iRoomsWithCurrentStar, itemThreshold3) - itemThreshold2, 0);
			// Complex counts only beyond 10 + 30 = 40. For index 45 it is 5, and C is capped at
			// 20.
			int Complex = Math.Max(iRoomsWithCurrentStar - itemThreshold2 - itemThreshold3, 0);
			int Ci = Cc[1] * iC + Cc[2] * C + Cc[3] * Complex;

			// The scale grows as index^2.025 × 0.001. For index 15 that is about 0.24, and for
			// index 0 it is 0, so the first slot costs nothing.
			float X = GetRoomCostCoef(iRoomsWithCurrentStar);

			return Ci * X;
		}

		/// <summary>
		/// Accepts a room test number and retrieves the room cost
		/// </summary>
		/// <returns>cost of room</returns>
		private float GetRoomCost(int numberofroomsbought, int currentslotcount, int extraslots)
		{
			float fTot = 0;

			// calculate previous room items cost
			for (int i = currentslotcount; i < currentslotcount + extraslots; i++)
			{
				// Adds one GetSlotCost per new slot. With extraslots 0 the total is 0.
				fTot = fTot + GetSlotCost(i);
			}

			return fTot;
		}

		/// <summary>
		/// Y and Z are zero, so the result reduces to count^2.025 × 0.001.
		/// </summary>
		private float GetRoomCostCoef(int count)
		{
			float Y = 0, Z = 0;
			float W = 2.025f;
			float V = 0.001f;
			float P = count;

			return (float)(Y + Z * P + Math.Pow(P, W) * V);
		}

		/// <summary>
		/// Gathers every non-isolated room on every floor and, if the room named "Floor2Room2" is
		/// among them, starts PurchaseScenarios from it with the others still to buy.
		/// </summary>
		void DumpRoomPurchaseScenarios()
		{
			List<Room> rooms = new List<Room>();
			Room startRoom = null;
			foreach (var f in Simulator.World.Floors)
			{
				foreach (var r in f.Rooms)
				{
					var ourroom = Simulator.World.FindRoom(r.Name);
					if(ourroom != null && !ourroom.Isolated)
					{
						if (ourroom.Name == "Floor2Room2")
						{
							startRoom = ourroom;
						}
						rooms.Add(ourroom);
					}
				}
			}
			if (startRoom != null)
			{
				rooms.Remove(startRoom);
				PurchaseScenarios(startRoom, ref rooms, 1, 0, 0);
			}
		}

		/// <summary>
		/// Counts the slots that offer more than one choice. Slots with no list or only one entry
		/// are left out.
		/// </summary>
		private int GetSlotCount(Room room)
		{
			int count = 0;
			for (int i = 0; i < (int)RoomTemplate.ContentSlot.ContentSlotCount; i++)
			{
				var cdl = room.CurrentState.Desc.GetFilteredContentList((RoomTemplate.ContentSlot)i);
				if (cdl != null && cdl.AvailableContent.Count > 1) // ignore "clear" slots
				{
					count++;
				}
			}
			return count;
		}
		/// <summary>
		/// Iterate over the possible purchase orders, accumulating slot numbers and costs for each scenario.
		/// </summary>
		/// <param name="slotsinuse">total number of slots being paid for already</param>
		/// <param name="costsofar">cost of purchases accumulated yo date</param>
		void PurchaseScenarios(Room targetRoom, ref List<Room> rooms, int roomsbought, int slotsinuse, float costsofar)
		{
			// Works out the cost of this room's slots from the running slot total. Each recursive
			// call then buys one of the rooms left, on its own copy of the list, so every purchase
			// order is visited. With n remaining rooms that is n! paths.
			int newslots = GetSlotCount(targetRoom);
			float extracost = GetRoomCost(roomsbought, slotsinuse, newslots);
			if (rooms.Any())
			{
				foreach (var room in rooms)
				{
					// clone the list and remove the roo to be bought
					List<Room> newremainingrooms = new List<Room>(rooms);
					newremainingrooms.Remove(room);
					PurchaseScenarios(room, ref newremainingrooms, roomsbought + 1, slotsinuse + newslots, extracost + costsofar);
				}
			}
		}

		/// <summary>
		/// Only the scheduler's current activity is checked, and only while it is not complete.
		/// </summary>
		public bool IsContentInUse(CellContent existingContent)
		{
			var scheduler = Simulator.GetCharacterScheduler();
			var currentActivity = scheduler.GetCurrentActivity();
			return currentActivity != null && !currentActivity.Complete && currentActivity.IsUsingContent(existingContent);
		}

		/// <summary>
		/// Only the tracked user-driven activity is saved, so activities scheduled internally are
		/// not restored by OnLoadUserData.
		/// </summary>
		public void StoreUserData(GameData.GameData gameData)
		{
			Activity activity = CurrentUserDrivenActivity;
			gameData.CharActivity = activity == null ? null : activity.GetSerializationParameters();
		}

        /// <summary>
        /// Indexed by the MeterEffectShizzle value, so the entries follow the enum order: XP first,
        /// then intellect, creativity and fitness. StartX and StartY set where sparkles spawn, and
        /// Life scales how long each lasts.
        /// </summary>
        private static MeterData[] MeterDatas = new MeterData[]
        {
            new MeterData(-.55f, .8f, 0.25f, .8f, 4),
            new MeterData(-.565f, .555f, 0f, .555f, .7f),
            new MeterData(-0.22f, .555f, 0f, .555f, .7f),
            new MeterData(.125f, .555f, 0f, .555f, .7f)
        };

        public enum MeterEffectShizzle
        {
            XPBar,
            IntellectBar,
            CreativityBar,
            FitnessBar
        };



        // in game hud region
        public void DoHUDMeterIncreasingEffects()
        {
		}

		

		public void TriggerMeterIncreaseEffects(MeterEffectShizzle bar, float curMeterValue)
		{
            System.Random rand = new System.Random();
			// rand.Next() is never negative, so the remainder lies in 0..19 and a sparkle spawns
			// on about one call in ten.
			if (rand.Next() % 20 < 2)
			{
				Vector2 loc = new Vector2(MeterDatas[(int)bar].StartX, MeterDatas[(int)bar].StartY + (float)rand.NextDouble() * 0.02f);
				float scale = 0.02f + (float)rand.NextDouble() * 0.01f;
				Vector2 scaleV = new Vector2(scale, scale);
				
				var instancekey = RuntimeInstanceManager.CreateKey();
				// The lifetime scales with the meter value. For the XP bar (Life 4) at 0.5 it is 2
				// seconds, and the alpha slope below becomes −0.5.
				float instancelife = MeterDatas[(int)bar].Life * curMeterValue;
				string instancename = "ui__0014_star";
				_screenspaceInstances.AddInstance(instancename, loc, scaleV, instancekey, instancelife);
                var dyn = _screenspaceInstances.GetDynamicControl(instancekey);

                // The rotation rate has a magnitude of 1 to 2 and a random sign, so sparkles spin
                // either way.
                float endDurationSpins = (1.0f + (float)rand.NextDouble() * 1.0f) * (float)Math.Sign(rand.NextDouble() - 0.5);
                dyn.AddChannel(new InstanceDynamics.LinearMovement(endDurationSpins),
                    InstanceDynamics.Channel.Rotation);

                float endDurationHorizontal = (0.1f + (float)rand.NextDouble() * 0.1f);
                dyn.AddChannel(new InstanceDynamics.LinearMovement(endDurationHorizontal),
                    InstanceDynamics.Channel.PositionX);

                // The alpha falls at 1 / lifetime per unit time, so it reaches zero as the
                // instance's life ends.
                var endDurationAlpha = -1.0f / instancelife;
                dyn.AddChannel(new InstanceDynamics.LinearMovement(endDurationAlpha),
                    InstanceDynamics.Channel.Alpha);
			}
		}

	    /// <summary>
	    /// Holds one meter's spawn point and lifetime factor. EndX and EndY are stored but not read
	    /// by this class.
	    /// </summary>
	    private struct MeterData
	    {
	        public float StartX;
	        public float StartY;
	        public float EndX;
	        public float EndY;
	        public float Life;
	        public MeterData(float fStartX, float fStartY, float fEndX, float fEndY, float fLife)
	        {
	            StartX = fStartX;
	            StartY = fStartY;
	            EndX = fEndX;
	            EndY = fEndY;
	            Life = fLife;
	        }
	    }
	}
}
