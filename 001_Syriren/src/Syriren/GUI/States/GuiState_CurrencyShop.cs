/*
 * Runs the in-app currency shop as a GUI state that also observes purchase results. The
 * constructor fills two fixed lists of six packs each, for coins and for dollars, and binds every
 * pack to PurchaseItem. A selection turns the pack's amount into a product id such as
 * "coins.pack35", pushes a "Waiting" state and asks the billing service to buy it. When the result
 * arrives, OnPurchaseStateChange pops "Waiting". On success it reads the amount back from the id,
 * credits and saves the game data, closes the shop and shows a confirmation. The reason for
 * entering the shop is read at entry and reused in every analytics call.
 */
using System;
using TalmeTia.Management;
using TalmeTia.Common;
using TalmeTia.Elements;
using Syriren.InAppBilling;
using static Syriren.InAppBilling.Constants;
using Syriren.Simulation;

namespace Syriren.GUI.States
{
	class GuiState_CurrencyShop : GuiState, IPurchaseObserver
	{
		#region Private Classes

		class CurrencyItemDataContext : DataContextBase
		{
			public CurrencyItemDataContext() : base() 
			{ 
				// Red is only the default; every pack built in the constructor replaces it with a
				// grey shade.
				TintColour = Colour.Red;
			}

			public string Price
			{
				get;
				set;
			}

			public int NumDollars
			{
				get;
				set;
			}

			public int NumCoins
			{
				get;
				set;
			}

			public Action<UIElement> SelectCommand
			{
				get;
				set;
			}

			public Colour TintColour
			{
				get;
				set;
			}
		}

		class DataContext : DataContextBase
		{
			public DataContext() : base()
			{
			}

			public Action<UIElement> BackCommand
			{
				get;
				set;
			}

			public System.Collections.ObjectModel.ObservableCollection<CurrencyItemDataContext> CoinPacks
			{
				get;
				set;
			}

			public System.Collections.ObjectModel.ObservableCollection<CurrencyItemDataContext> DollarPacks
			{
				get;
				set;
			}
		}

		#endregion

		#region Private Types

		DataContext DC { get; set; }

		Simulation.HouseManager HouseManager { get; set; }

		Simulation.Simulator Simulator { get; set; }

		/// <summary>
		/// Read once in OnBeginEnterState and kept so the purchase analytics sent later carry the
		/// same reason.
		/// </summary>
		Analytics.SyrirenAnalytics.Currency.ReasonForShop ReasonToBeHere { get; set; }

		#endregion

		#region Constructor

		public GuiState_CurrencyShop(GuiManager guiManager, Simulation.HouseManager houseManager, Simulation.Simulator simulator)
			: base(guiManager, "CurrencyShop")
		{
			this.HouseManager = houseManager;
			this.Simulator = simulator;

			DC = new DataContext();
			// Leaving with the back button pops this state first, then logs the shop as cancelled.
			DC.BackCommand = (e) => 
			{
				GuiManager.PopState(this);
				Syriren.Analytics.SyrirenAnalytics.Currency.CancelShop();
			};
			DC.CoinPacks = new System.Collections.ObjectModel.ObservableCollection<CurrencyItemDataContext>();
			DC.DollarPacks = new System.Collections.ObjectModel.ObservableCollection<CurrencyItemDataContext>();

			// Packs get darker as they get more expensive: the two cheapest use full brightness,
			// the middle two 0.925 and the dearest two 0.8.
			const float MAX_SHADE = 1f;
			const float MID_SHADE = 0.925f;
			const float LOW_SHADE = 0.8f;

			var full = new Colour(MAX_SHADE, MAX_SHADE, MAX_SHADE);
			var medium = new Colour(MID_SHADE, MID_SHADE, MID_SHADE);
			var low = new Colour(LOW_SHADE, LOW_SHADE, LOW_SHADE);
			
			DC.CoinPacks.Add(new CurrencyItemDataContext() { Price = "$0.99", NumCoins = 6, SelectCommand = PurchaseItem, TintColour = full });
			DC.CoinPacks.Add(new CurrencyItemDataContext() { Price = "$2.99", NumCoins = 20, SelectCommand = PurchaseItem, TintColour = full });
			DC.CoinPacks.Add(new CurrencyItemDataContext() { Price = "$4.99", NumCoins = 35, SelectCommand = PurchaseItem, TintColour = medium });
			DC.CoinPacks.Add(new CurrencyItemDataContext() { Price = "$9.99", NumCoins = 80, SelectCommand = PurchaseItem, TintColour = medium });
			DC.CoinPacks.Add(new CurrencyItemDataContext() { Price = "$19.99", NumCoins = 175, SelectCommand = PurchaseItem, TintColour = low });
			DC.CoinPacks.Add(new CurrencyItemDataContext() { Price = "$34.99", NumCoins = 350, SelectCommand = PurchaseItem, TintColour = low });

			DC.DollarPacks.Add(new CurrencyItemDataContext() { Price = "$0.99", NumDollars = 750, SelectCommand = PurchaseItem, TintColour = full });
			DC.DollarPacks.Add(new CurrencyItemDataContext() { Price = "$2.99", NumDollars = 2500, SelectCommand = PurchaseItem, TintColour = full });
			DC.DollarPacks.Add(new CurrencyItemDataContext() { Price = "$4.99", NumDollars = 4500, SelectCommand = PurchaseItem, TintColour = medium });
			DC.DollarPacks.Add(new CurrencyItemDataContext() { Price = "$9.99", NumDollars = 10000, SelectCommand = PurchaseItem, TintColour = medium });
			DC.DollarPacks.Add(new CurrencyItemDataContext() { Price = "$19.99", NumDollars = 25000, SelectCommand = PurchaseItem, TintColour = low });
			DC.DollarPacks.Add(new CurrencyItemDataContext() { Price = "$34.99", NumDollars = 50000, SelectCommand = PurchaseItem, TintColour = low });
		}
		
		#endregion

		#region Public Methods

		public override void OnBeginEnterState()
		{
			GuiManager.ActivateScreen("CurrencyShop", DC, this);

			// The code that opens the shop must set "ReasonToBeInCurrencyShop" to a ReasonForShop
			// value first, because it is cast straight to that type.
			ReasonToBeHere = (Analytics.SyrirenAnalytics.Currency.ReasonForShop)GuiManager.GetContextVariable("ReasonToBeInCurrencyShop");
			Analytics.SyrirenAnalytics.Currency.EnterShop(ReasonToBeHere);
		}

		public override void OnEndLeaveState()
		{
			GuiManager.DeactivateScreen("CurrencyShop");
		}

		private void PurchaseItem(UIElement element)
		{
			var item = element.DataContext as CurrencyItemDataContext;
			// Dollar packs never set NumCoins, which stays 0, so any pack with no coins is treated
			// as a dollar pack.
			bool isCoins = item.NumCoins > 0;
			if (isCoins)
				PurchaseCoins(item.NumCoins);
			else
				PurchaseDollars(item.NumDollars);
		}

		private void PurchaseCoins(int num)
		{
			// The pack size becomes part of the product id, for example 35 coins gives
			// "coins.pack35"; OnPurchaseStateChange parses this number back out, so the id format
			// must match the prefixes there.
			var id = "coins.pack" + num;
			GuiManager.PushState("Waiting");
			BillingService.RequestPurchase(id, this);
		}

		private void PurchaseDollars(int num)
		{
			var id = "dollars.pack" + num;
			GuiManager.PushState("Waiting");
			BillingService.RequestPurchase(id, this);
		}

		public override void Update()
		{
		}

		#endregion

		#region IPurchaseObserver Members

		public void OnRequestPurchaseResponse()
		{
		}
		
		public void OnRestoreTransactionsResponse()
		{
		}

		public void OnPurchaseStateChange(PurchaseResponse response, string itemID)
		{
			// "Waiting" is popped for every response, including ones the switch below does not
			// handle.
			GuiManager.PopState("Waiting");

			const string coinString = "coins.pack";
			const string dollarString = "dollars.pack";

			switch (response)
			{
				case PurchaseResponse.Purchased:
					if (itemID.StartsWith(coinString))
					{
						// "coins.pack" is 10 characters long, so "coins.pack35" yields Substring
						// "35", and 35 coins are added.
						var num = int.Parse(itemID.Substring(coinString.Length));
						Simulator.CurrentGameData.FinanceData.NumCoins += num;
						// The save comes straight after the credit, so the bought currency is kept
						// even if the later UI steps fail.
						Simulator.CurrentGameData.Save();

						// The shop closes before the confirmation dialog is pushed.
						GuiManager.PopState(this);

						GuiState_DialogBox.ShowDialogBox(GuiManager, "In-App Purchase", "Your purchase succeeded!", GuiState_DialogBox.Buttons.OK);

						Syriren.Analytics.SyrirenAnalytics.Currency.Purchase(ReasonToBeHere, Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Tokens, num);
					}
					else if (itemID.StartsWith(dollarString))
					{
						// "dollars.pack" is 12 characters long, so "dollars.pack2500" yields 2500
						// dollars.
						var num = int.Parse(itemID.Substring(dollarString.Length));
						Simulator.CurrentGameData.FinanceData.NumDollars += num;
						Simulator.CurrentGameData.Save();

						GuiManager.PopState(this);

						GuiState_DialogBox.ShowDialogBox(GuiManager, "In-App Purchase", "Your purchase succeeded!", GuiState_DialogBox.Buttons.OK);

						Syriren.Analytics.SyrirenAnalytics.Currency.Purchase(ReasonToBeHere, Simulation.Worlds.WorldContentDescription.TypeOfCurrency.Cash, num);
					}
					break;
				// On cancellation the shop stays open, so the player sees the failure dialog and
				// can pick a pack again.
				case PurchaseResponse.Cancelled:
					Syriren.Analytics.SyrirenAnalytics.Currency.CancelStorePayment();
					GuiState_DialogBox.ShowDialogBox(GuiManager, "In-App Purchase", "Your purchase failed. Please try again later.", GuiState_DialogBox.Buttons.OK);
					break;
			}
		}
		#endregion
	}
}
