/*
 * Keeps a small set of floating sprites above the character that show what the current activity
 * would earn, plus a separate icon that flashes each time FlashEarningIcon is called. Update is
 * the per-frame entry point: it rebuilds or repositions the bubble stack through
 * BuildEarningsIndicator, adds the manager's instance list to the caller's render list, then
 * advances every instance's animation channels by the elapsed time. All sprites live in one
 * RuntimeInstanceManager, and the keys in _earningIndicatorKeys are the only record of which of
 * them make up the bubble stack. Initialise must run first, because both the manager and Database
 * go through the Simulator it stores.
 */
using System.Collections.Generic;
using System.Linq;
using Syriren.Renderer;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Databases;
using Microsoft.Xna.Framework;
using OpenTK.Graphics.ES11;
using Syriren.Simulation.Activities;

namespace Syriren.Simulation.HouseManagement
{
    //Displays indication to player of impending satisfaction variable increase that will happen if current activity is completed.
    class UserActivityUI
    {
        /// <summary>
        /// Selects the icon at the top of the bubble stack; GetEarnEntity maps XP, and any value it
        /// doesn't list, to the XP image.
        /// </summary>
        internal enum EarningLevelType
        {
            XP,
            Creativity,
            Intellect,
            Fitness
        }

        public void OnEarnings(Activity arg1, float xp, float cash)
        {
        }

        private Simulator Simulator { get; set; }
        /// <summary>
        /// Read through Simulator on every access, so this is unusable until Initialise has set
        /// Simulator.
        /// </summary>
        private Database Database { get { return Simulator.Database; } }

        /// <summary>
        /// Owns every sprite this class creates, both the bubble stack and any flashed icons; its
        /// InstanceList is what Update hands out for rendering.
        /// </summary>
        private readonly RuntimeInstanceManager _earningInstances = new RuntimeInstanceManager();

        ///Holds key for simulation runtime instance manager

        private List<object> _earningIndicatorKeys = new List<object>();

        /// Control variables associated with earnings bubble icon
        private Vector2 _vEarningIconSize = Vector2.One*2f;

        /// <summary>
        /// X is the horizontal centre the bubbles are placed on relative to the character, and Y is
        /// the height at which the vertical stacking starts.
        /// </summary>
        private Vector2 _vEarningIconOffset = new Vector2(3.5f,
                                 4f);

        /// <summary>
        /// Name of the icon currently shown at the top of the stack; BuildEarningsIndicator
        /// compares it with the requested one each frame, so a change of earning type forces a
        /// rebuild.
        /// </summary>
        private string _EarningEntity; //The image to use in the indicator based on the activity

        internal void Initialise(Simulator simulator)
        {
            Simulator = simulator;
            _earningInstances.Initialise(Database);
        }

        #region Activity earnings indication

        /// <summary>
        /// Removing the instances and clearing the key list leaves the list empty, which is what
        /// makes the next BuildEarningsIndicator call create the stack again.
        /// </summary>
        private void EmptyIndictatorSprites()
        {
            foreach (var eik in _earningIndicatorKeys)
                _earningInstances.RemoveInstance(eik); //initialise sprites with none

            _earningIndicatorKeys.Clear();
        }

        private void BuildEarningsIndicator(List<GraphicalEntityInstanceContainer> rtinstances,
                                            EarningLevelType earntype)
        {
            // A character content state of "off" hides the indicator entirely.
            var activityvisible = Simulator.Character.CharacterInstance.ContentState != "off";
            var curEarnEntity = GetEarnEntity(earntype);

            // Tears the stack down when it must be hidden or when it shows the wrong icon; a
            // hidden indicator returns before anything is rebuilt or added to rtinstances.
            if ((!activityvisible) || _EarningEntity != curEarnEntity) //Get rid of current indicator if there is one
            {
                if (_earningIndicatorKeys.Any())
                    EmptyIndictatorSprites();

                if (!activityvisible) //If we have a null entity (like in the menu, remove the indicators and return
                    return;

                _EarningEntity = curEarnEntity; //The image to use in the indicator based on the activity
            }

            // The sprites are created only when no keys exist; on every other frame only their
            // reference position is updated below.
            if (!_earningIndicatorKeys.Any())
            {
                // Drawn bottom to top: the two bubble images first, then the activity icon, each
                // placed higher than the one before.
                var eiNames = new[] {"ui_bubble2_high", "ui_bubble1_high", _EarningEntity};
                var accumInstanceYOffset = _vEarningIconOffset.Y;

                for (var i = 0; i < 3; i++)
                {
                    // The key is stored before the instance is created, so index i of the key list
                    // lines up with eiNames[i].
                    _earningIndicatorKeys.Add(RuntimeInstanceManager.CreateKey());

                    var currIndicatorEntity = Simulator.Database.GetGraphicalEntityByName(eiNames[i]);
                    // Each sprite's size comes from its own sequence's texel size, not from the
                    // fixed _vEarningIconSize.
                    var eiSize = SyrirenUtils.GetTexelSize(Simulator.Database,
                                               currIndicatorEntity.Sequence, 24);

                    var earningIndicatorKey = _earningIndicatorKeys[i];
                    var graphicalEntityInstance = _earningInstances.AddInstance(eiNames[i],
                                                                                Vector2.Zero, eiSize, earningIndicatorKey);

                    // Adds half the current sprite's height before placing it. Example: starting
                    // at 4 with heights 1, 1 and 2, the three sprites get Y offsets 4.5, 5 and 6.
                    accumInstanceYOffset += eiSize.Y*0.5f;
                    if (graphicalEntityInstance != null)
                    {
                        var instanceDynamics = _earningInstances.GetDynamicControl(earningIndicatorKey);
                        // Subtracting half the width centres each sprite on the X offset: a sprite
                        // 2 wide sits at 3.5 - 1 = 2.5 from the character.
                        instanceDynamics.AddChannel(new InstanceDynamics.OffsetMovement(_vEarningIconOffset.X - eiSize.X * 0.5f),
                                                    InstanceDynamics.Channel.PositionX);
                        instanceDynamics.AddChannel(new InstanceDynamics.OffsetMovement(accumInstanceYOffset),
                                                    InstanceDynamics.Channel.PositionY);

                        // The sine arguments grow with the index (the first by 0.125 per sprite,
                        // the third by 0.3), so the three sprites wobble out of step; at i = 2
                        // they are 0.5 and 0.6.
                        instanceDynamics.AddChannel(
                            new InstanceDynamics.SineMovement(0.25f+(i*0.125f), 6f, i*0.3f),
                            InstanceDynamics.Channel.PositionX);

                        instanceDynamics.AddChannel(new InstanceDynamics.SineMovement(0.25f, 4f, i * 0.2f),
                                                    InstanceDynamics.Channel.PositionY);
                    }
                    else
                        return;
                }
            }

            // Every frame the character's location becomes the reference value that the offset and
            // sine channels add to, so the whole stack follows the character.
            var eiLocation = Simulator.Character.Location;

            foreach (var eik in _earningIndicatorKeys)
            {
                var instanceDynamics = _earningInstances.GetDynamicControl(eik);
                instanceDynamics.SetChannelRefValue(eiLocation.X,
                                                    InstanceDynamics.Channel.PositionX);

                instanceDynamics.SetChannelRefValue(eiLocation.Y,
                                                    InstanceDynamics.Channel.PositionY);
            }

            // Adds the manager's whole list, so any flashed no-entry icons are rendered together
            // with the bubbles.
            rtinstances.Add(_earningInstances.InstanceList);
        }

        private static string GetEarnEntity(EarningLevelType earntype)
        {
            string earnEntity;
            switch (earntype)
            {
                case EarningLevelType.Creativity:
                    earnEntity = "ui_art_mid";
                    break;
                case EarningLevelType.Fitness:
                    earnEntity = "ui_fit_mid";
                    break;
                case EarningLevelType.Intellect:
                    earnEntity = "ui_intel_mid";
                    break;
                default:
                    earnEntity = "ui_XP_mid";
                    break;
            }
            return earnEntity;
        }

        /// <summary>
        /// Creates a new no-entry icon at the character's location plus the bubble offset, sized at
        /// three quarters of _vEarningIconSize (1.5 by 1.5). Its key isn't kept in
        /// _earningIndicatorKeys, so rebuilds of the bubble stack don't touch it.
        /// </summary>
        internal void FlashEarningIcon()
        {
            int earningeffectmultiplier = 1;

            var noentrykey = RuntimeInstanceManager.CreateKey();
            var noentryIconLocation = Simulator.Character.Location + _vEarningIconOffset;
            var noentryIconSize = _vEarningIconSize;
            _earningInstances.AddInstance("ui_NoEntry_mid", noentryIconLocation, noentryIconSize*0.75f, noentrykey,
                                          earningeffectmultiplier);

            var noentryControl = _earningInstances.GetDynamicControl(noentrykey);

            // With the multiplier at 1, the icon grows by 5 on each axis.
            var incAmount = 5f/earningeffectmultiplier;

            // Shifting X and Y by minus half the size growth keeps the icon centred while it
            // expands: a growth of 5 moves its corner by -2.5.
            noentryControl.AddChannel(new InstanceDynamics.LinearMovement(-incAmount*0.5f),
                                      InstanceDynamics.Channel.PositionX);

            noentryControl.AddChannel(new InstanceDynamics.LinearMovement(-incAmount*0.5f),
                                      InstanceDynamics.Channel.PositionY);

            noentryControl.AddChannel(new InstanceDynamics.LinearMovement(incAmount),
                                      InstanceDynamics.Channel.SizeX);
            noentryControl.AddChannel(new InstanceDynamics.LinearMovement(incAmount),
                                      InstanceDynamics.Channel.SizeY);

            // Drives the alpha channel with a sine, so the icon pulses in opacity while it grows.
            noentryControl.AddChannel(
                new InstanceDynamics.SineMovement(1f, earningeffectmultiplier*4, earningeffectmultiplier),
                      InstanceDynamics.Channel.Alpha);
        }

        ///<summary>
        ///Build sprites that indicate current earnings
        ///</summary>
        ///<remarks>
        ///Removes sprites that are showng a previous earnings indication
        ///</remarks>
        #endregion

        internal void Update(float elapsedTime, List<GraphicalEntityInstanceContainer> rtinstances, EarningLevelType earntype)
        {
            // The indicator is built first, so instances created this frame already have their
            // channels advanced by DoInstances.
            BuildEarningsIndicator(rtinstances, earntype);
            _earningInstances.DoInstances(elapsedTime);
        }
    }
}
