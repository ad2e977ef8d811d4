/*
 * Sells three energy boosts for coins. Each of the three buttons passes an index 0, 1 or 2 into
 * TopupEnergy, which reads the cost and energy multiplier from two parallel arrays. On success it
 * adds energy, removes coins, saves the game data, tells the tutorial manager and records a
 * metric. When coins are short it opens a yes/no dialog that can push the currency shop. While a
 * tutorial stage is active the back command does nothing, and a successful purchase pops the state
 * instead.
 */
using System;
using TalmeTia.Management;
using TalmeTia.Elements;
using TalmeTia.Common;
using Syriren.Simulation;
using Syriren.GUI.Tutorials;
using Syriren.Simulation.Databases;
using Syriren.Simulation.Worlds.WorldContentCategories;
using Syriren.Analytics;
using Syriren.Renderer;
using OpenTK.Graphics;

namespace Syriren.GUI.States
{
    class GuiState_TopupEnergy : GuiState
    {
        public class DataContext : DataContextBase
        {
            public Action<UIElement> BackCommand { get; set; }
            public Action<UIElement> Topup1Command { get; set; }
            public Action<UIElement> Topup2Command { get; set; }
            public Action<UIElement> Topup3Command { get; set; }
        }

        DataContext DC { get; set; }
        HouseManager HouseManager { get; set; }

        /// <summary>
        /// Costs and Scalers are indexed by the same level: level 1 costs 9 coins and grants 100 *
        /// 1 = 100 energy.
        /// </summary>
        int[] Costs = new int[] { 3, 9, 18 };
        float[] Scalers = new float[] { 0.25f, 1f, 2.5f };

        public GuiState_TopupEnergy(GuiManager guiManager, HouseManager houseManager)
            : base(guiManager, "TopupEnergy")
        {
            HouseManager = houseManager;
            
            // Create Datacontext
            DC = new DataContext();
            DC.BackCommand = (UIElement sender) =>
            {
                if (TutorialManager.Instance.CurrentStage == null)
                    GuiManager.PopState(this);
            };
            DC.Topup1Command = (UIElement sender) =>
            {
                TopupEnergy(0);
            };
            DC.Topup2Command = (UIElement sender) =>
            {
                TopupEnergy(1);
            };
            DC.Topup3Command = (UIElement sender) =>
            {
                TopupEnergy(2);
            };
        }

        void TopupEnergy(int level)
        {
            // A balance equal to the cost is enough; level must be 0 to 2 or the array lookups
            // throw.
            if (Costs[level] <= HouseManager.Simulator.CurrentGameData.FinanceData.NumCoins)
            {
                float energyAmount = 100 * Scalers[level];

                HouseManager.Simulator.CurrentGameData.PersonalityData.Energy += energyAmount;
                HouseManager.Simulator.CurrentGameData.FinanceData.NumCoins -= Costs[level];
                HouseManager.Simulator.CurrentGameData.Save();

                // Tutorial_EnergyReplenished completes on this event, so the tutorial can advance
                // after any of the three boosts.
                TutorialManager.Instance.SendEvent(TutorialEvent.EnergyToppedUp);

                if (TutorialManager.Instance.CurrentStage != null)
                    GuiManager.PopState(this);

                // energyAmount becomes part of the metric name, e.g. "EnergyTopup25" for level 0.
                Analytics.Analytics.SendMetric("EnergyTopup" + energyAmount, "Energy`", false);
            }
            else
            {
                GuiState_DialogBox.ShowDialogBox(GuiManager, "NO ENERGY", "You don't have enough coins for this energy boost. Would you like to visit the shop to purchase more?", GuiState_DialogBox.Buttons.YesNo, (GuiState_DialogBox.Result r) =>
                {
                    if (r == GuiState_DialogBox.Result.Yes)
                    {
                        // Stores the reason as a context variable before the shop state is pushed.
                        GuiManager.SetContextVariable("ReasonToBeInCurrencyShop", SyrirenAnalytics.Currency.ReasonForShop.InsufficientEnergy);
                        GuiManager.PushState("CurrencyShop");
                    }
                }, null);
            }
        }

        public override void OnBeginEnterState()
        {
            GuiManager.ActivateScreen("TopupEnergy", DC, this);
        }

        public override void OnEndLeaveState()
        {
            GuiManager.DeactivateScreen("TopupEnergy");
        }

        public override void Update()
        {
        }
    }
}
