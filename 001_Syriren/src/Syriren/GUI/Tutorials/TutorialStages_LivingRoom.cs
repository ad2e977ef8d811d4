/*
 * Defines the living-room tutorial as a chain of TutorialBase subclasses whose constructors only
 * set configuration. Each sets the TutorialEvent that completes the stage, an optional dialog
 * title, message and image, the ControllableButton involved, an optional TimeDelay, and NextStage,
 * the type of the stage that follows. The chain starts at Tutorial_EnterDecorateMenu and walks
 * through buying, placing, delivering and unwrapping a sofa and a TV, wallpapering a room,
 * starting an activity, topping up energy, unlocking a room and collecting rent. It ends at
 * Tutorial_Congratulations, whose NextStage is null. Stages given TutorialEvent.Invalid name no
 * completion event.
 */
using System;
using Syriren.Simulation.Worlds.WorldContentCategories;

namespace Syriren.GUI.Tutorials
{
    /// <summary>
    /// First stage of the chain: the decorate-house button completes it through
    /// EnteringDecorateMenu, and it is one of the stages marked IsRestartableFromHere.
    /// </summary>
    public class Tutorial_EnterDecorateMenu : TutorialBase
    {
        public Tutorial_EnterDecorateMenu()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.EnteringDecorateMenu;
            DialogMessage = "That old box doesn't look comfy to sit on - place a new sofa in the room.";
            DialogTitle = "BUY A NEW SOFA";
            DialogImage = "box";
            // NextStage holds a Type rather than an instance, so each stage only names the class
            // that follows it.
            NextStage = typeof(Tutorial_ChooseChairMenu);

            this.ControllableButton = ControllableButton.DecorateHouseButton;

            // A 4 second TimeDelay, the second longest in the file after the 37 seconds of
            // Tutorial_KKP.
            TimeDelay = TimeSpan.FromSeconds(4.0);
        }
    }

    /// <summary>
    /// Sets no dialog fields; it only names the items-category button and completes on
    /// EnterItemsCategoryMenu before the sofa is chosen.
    /// </summary>
    public class Tutorial_ChooseChairMenu : TutorialBase
    {
        public Tutorial_ChooseChairMenu()
        {
            CompletionEvent = TutorialEvent.EnterItemsCategoryMenu;
            NextStage = typeof(Tutorial_ChooseChair);

            this.ControllableButton = ControllableButton.DecorateItemsButton;
        }
    }

    /// <summary>
    /// Uses the HighlightedItem button with TargetCategory and TargetItemName together naming the
    /// sofa in the living-room items category, and completes on ChooseItem.
    /// </summary>
    public class Tutorial_ChooseChair : TutorialBase
    {
        public Tutorial_ChooseChair()
        {
            CompletionEvent = TutorialEvent.ChooseItem;
            NextStage = typeof(Tutorial_ChooseSlotForLeChair);


            this.ControllableButton = ControllableButton.HighlightedItem;
            TargetCategory = ContentCategory.Items_LivingRoom;
            // The name carries the same sofa ID as the DialogImage of the next stage.
            TargetItemName = "furniture_sofa_ID0087_content";

            TimeDelay = TimeSpan.FromSeconds(2.0);
        }
    }

    /// <summary>
    /// Completes on ChooseSlot once the sofa chosen in the previous stage is given a slot.
    /// </summary>
    public class Tutorial_ChooseSlotForLeChair : TutorialBase
    {
        public Tutorial_ChooseSlotForLeChair()
        {
            CompletionEvent = TutorialEvent.ChooseSlot;
            DialogMessage = "Select a slot in the room to place the Sofa";
            DialogTitle = "PLACE ITEM";
            DialogImage = "sofa_ID0087";
            NextStage = typeof(Tutorial_Inventory);

            this.ControllableButton = ControllableButton.ChooseSlot;
        }
    }

    /// <summary>
    /// An information stage with an Invalid completion event and no ControllableButton set, marked
    /// IsRestartableFromHere.
    /// </summary>
    public class Tutorial_Inventory : TutorialBase
    {
        public Tutorial_Inventory()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "You've successfully swapped out the old seat with a new one. Items that are replaced are stored in the INVENTORY tab in the Decorate menu.";
            DialogTitle = "ITEM INVENTORY";
            NextStage = typeof(Tutorial_Timeskip_LeChair);

        }
    }

    /// <summary>
    /// Starts the three delivery steps: choose the delivering content, complete delivery with
    /// ItemFastDelivered, then choose the collecting content. The TV repeats them, and the new room
    /// uses the room variants of the first and last events.
    /// </summary>
    public class Tutorial_Timeskip_LeChair : TutorialBase
    {
        public Tutorial_Timeskip_LeChair()
        {
            CompletionEvent = TutorialEvent.ChooseDeliveringContent;
            DialogMessage = "Items take a while to be delivered. You can shorten this process by tapping on the delivery truck in your room and pressing 'Instant Delivery'";
            DialogTitle = "INSTANT DELIVERY";
            DialogImage = "delivery";
            NextStage = typeof(Tutorial_Deliver);

            this.ControllableButton = ControllableButton.ChooseDeliveringContent;
        }
    }

    /// <summary>
    /// Completes on ItemFastDelivered from the complete-delivery button, with a 0.9 second
    /// TimeDelay.
    /// </summary>
    public class Tutorial_Deliver : TutorialBase
    {
        public Tutorial_Deliver()
        {
            CompletionEvent = TutorialEvent.ItemFastDelivered;
            NextStage = typeof(Tutorial_AcceptLeChair);

            this.ControllableButton = ControllableButton.CompleteDeliveryButton;

            TimeDelay = TimeSpan.FromSeconds(0.9);
        }
    }

    /// <summary>
    /// Completes on ChooseCollectingContent and leads into the TV half of the tutorial through
    /// Tutorial_Activity7.
    /// </summary>
    public class Tutorial_AcceptLeChair : TutorialBase
    {
        public Tutorial_AcceptLeChair()
        {
            CompletionEvent = TutorialEvent.ChooseCollectingContent;
            DialogMessage = "Your item has been delivered, tap the box to unwrap it!";
            DialogTitle = "UNWRAP ITEM";
            DialogImage = "Parcell64_-(16)";
            NextStage = typeof(Tutorial_Activity7);

            this.ControllableButton = ControllableButton.ChooseCollectingContent;

            TimeDelay = TimeSpan.FromSeconds(3.0);
        }
    }

    /// <summary>
    /// An information stage with an Invalid completion event that bridges from the sofa to
    /// Tutorial_EnterDecorateMenuTV.
    /// </summary>
    public class Tutorial_Activity7 : TutorialBase
    {
        public Tutorial_Activity7()
        {
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "The sofa is ready to use!";
            DialogTitle = "ITEM DELIVERED";
            DialogImage = "sofa_ID0087";
            NextStage = typeof(Tutorial_EnterDecorateMenuTV);


            TimeDelay = TimeSpan.FromSeconds(2.0);
        }
    }

    /// <summary>
    /// Restarts the purchase sequence for the TV with the same events as the sofa:
    /// EnteringDecorateMenu, EnterItemsCategoryMenu, ChooseItem, ChooseSlot.
    /// </summary>
    public class Tutorial_EnterDecorateMenuTV : TutorialBase
    {
        public Tutorial_EnterDecorateMenuTV()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.EnteringDecorateMenu;
            DialogMessage = "The old TV in the living room is broken - buy a new one!";
            DialogTitle = "BUY A NEW TV";
            DialogImage = "shittv";
            NextStage = typeof(Tutorial_ChooseTVMenu);

            this.ControllableButton = ControllableButton.DecorateHouseButton;
        }
    }

    /// <summary>
    /// Same as Tutorial_ChooseChairMenu, leading to the TV choice.
    /// </summary>
    public class Tutorial_ChooseTVMenu : TutorialBase
    {
        public Tutorial_ChooseTVMenu()
        {
            CompletionEvent = TutorialEvent.EnterItemsCategoryMenu;
            NextStage = typeof(Tutorial_ChooseTV);

            this.ControllableButton = ControllableButton.DecorateItemsButton;
        }
    }

    /// <summary>
    /// Same as Tutorial_ChooseChair, but the target is the entertainment system in the electronics
    /// category and there is no TimeDelay.
    /// </summary>
    public class Tutorial_ChooseTV : TutorialBase
    {
        public Tutorial_ChooseTV()
        {
            CompletionEvent = TutorialEvent.ChooseItem;
            NextStage = typeof(Tutorial_ChooseSlotForTV);

            this.ControllableButton = ControllableButton.HighlightedItem;
            TargetCategory = ContentCategory.Items_Electronics;
            TargetItemName = "furniture_entertainment-system1_content";
        }
    }

    /// <summary>
    /// Completes on ChooseSlot with a 2 second TimeDelay, leading into the delivery stages for the
    /// TV.
    /// </summary>
    public class Tutorial_ChooseSlotForTV : TutorialBase
    {
        public Tutorial_ChooseSlotForTV()
        {
            CompletionEvent = TutorialEvent.ChooseSlot;
            DialogMessage = "Select a slot in the room to place the TV";
            DialogTitle = "PLACE ITEM";
            DialogImage = "_0011_bench03";
            NextStage = typeof(Tutorial_Timeskip_TV);

            this.ControllableButton = ControllableButton.ChooseSlot;

            TimeDelay = TimeSpan.FromSeconds(2.0);
        }
    }

    /// <summary>
    /// Same event and button as Tutorial_Timeskip_LeChair with a shorter message.
    /// </summary>
    public class Tutorial_Timeskip_TV : TutorialBase
    {
        public Tutorial_Timeskip_TV()
        {
            CompletionEvent = TutorialEvent.ChooseDeliveringContent;
            DialogMessage = "Tap on the delivery truck in your room and press 'Instant Delivery'";
            DialogTitle = "INSTANT DELIVERY";
            DialogImage = "delivery";
            NextStage = typeof(Tutorial_Skipping_TV);

            this.ControllableButton = ControllableButton.ChooseDeliveringContent;
        }
    }

    /// <summary>
    /// Mirrors Tutorial_Deliver: ItemFastDelivered from the complete-delivery button with the same
    /// 0.9 second TimeDelay.
    /// </summary>
    public class Tutorial_Skipping_TV : TutorialBase
    {
        public Tutorial_Skipping_TV()
        {
            CompletionEvent = TutorialEvent.ItemFastDelivered;
            NextStage = typeof(Tutorial_AcceptTV);

            this.ControllableButton = ControllableButton.CompleteDeliveryButton;

            TimeDelay = TimeSpan.FromSeconds(0.9);
        }
    }

    /// <summary>
    /// Mirrors Tutorial_AcceptLeChair, including its dialog text and image, but without a
    /// TimeDelay, and hands over to the wallpaper stages.
    /// </summary>
    public class Tutorial_AcceptTV : TutorialBase
    {
        public Tutorial_AcceptTV()
        {
            CompletionEvent = TutorialEvent.ChooseCollectingContent;
            DialogMessage = "Your item has been delivered, tap the box to unwrap it!";
            DialogTitle = "UNWRAP ITEM";
            DialogImage = "Parcell64_-(16)";
            NextStage = typeof(Tutorial_WallP);

            this.ControllableButton = ControllableButton.ChooseCollectingContent;
        }
    }

    /// <summary>
    /// Sets no dialog, an Invalid completion event and ControllableButton.None; only its 2 second
    /// TimeDelay is set.
    /// </summary>
    public class Tutorial_WallP : TutorialBase
    {
        public Tutorial_WallP()
        {
            CompletionEvent = TutorialEvent.Invalid;
            NextStage = typeof(Tutorial_HappinessAndXP);
            this.ControllableButton = ControllableButton.None;

            TimeDelay = TimeSpan.FromSeconds(2.0);
        }
    }

    /// <summary>
    /// Information stage explaining XP, marked IsRestartableFromHere, with a 0.9 second TimeDelay.
    /// </summary>
    public class Tutorial_HappinessAndXP : TutorialBase
    {
        public Tutorial_HappinessAndXP()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "Adding items into the house awards XP.";
            DialogTitle = "EARNING XP";
            DialogImage = "XP_mid";
            NextStage = typeof(Tutorial_Wallz);

            TimeDelay = TimeSpan.FromSeconds(0.9);
        }
    }

    /// <summary>
    /// Begins the wallpaper sequence with EnteringDecorateMenu; the next stage then uses the
    /// wallpaper button rather than the items button.
    /// </summary>
    public class Tutorial_Wallz : TutorialBase
    {
        public Tutorial_Wallz()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.EnteringDecorateMenu;
            DialogMessage = "The room is in some desperate need of colour.";
            DialogTitle = "DECORATING A ROOM";
            DialogImage = "_0011_bench03";
            NextStage = typeof(Tutorial_ChooseWall);

            this.ControllableButton = ControllableButton.DecorateHouseButton;
        }
    }

    /// <summary>
    /// Completes on EnterWallpaperCategoryMenu via DecorateWallpaperButton.
    /// </summary>
    public class Tutorial_ChooseWall : TutorialBase
    {
        public Tutorial_ChooseWall()
        {
            CompletionEvent = TutorialEvent.EnterWallpaperCategoryMenu;
            NextStage = typeof(Tutorial_ChooseWallpaperCategory);

            this.ControllableButton = ControllableButton.DecorateWallpaperButton;
        }
    }

    /// <summary>
    /// Picks one plain wallpaper through TargetCategory and TargetItemName with the HighlightedItem
    /// button, completing on ChooseWallpaper instead of ChooseItem.
    /// </summary>
    public class Tutorial_ChooseWallpaperCategory : TutorialBase
    {
        public Tutorial_ChooseWallpaperCategory()
        {
            CompletionEvent = TutorialEvent.ChooseWallpaper;
            NextStage = typeof(Tutorial_ChooseRoomForWallpaper);
            TargetCategory = ContentCategory.Wallpaper_Plain;
            TargetItemName = "roombackgrounds15x5_Wallpaper_5x15__0043_Plain_(15)_content";

            this.ControllableButton = ControllableButton.HighlightedItem;
        }
    }

    /// <summary>
    /// Wallpaper goes on a room, so this stage completes on ChooseRoom where the item stages use
    /// ChooseSlot.
    /// </summary>
    public class Tutorial_ChooseRoomForWallpaper : TutorialBase
    {
        public Tutorial_ChooseRoomForWallpaper()
        {
            CompletionEvent = TutorialEvent.ChooseRoom;
            DialogMessage = "Now tap the highlighted room.";
            DialogTitle = "HIGHLIGHT ROOM";
            DialogImage = "_0011_bench03";
            NextStage = typeof(Tutorial_AcceptWallpaper);

            this.ControllableButton = ControllableButton.ChooseRoom;

            TimeDelay = TimeSpan.FromSeconds(1.5);
        }
    }

    /// <summary>
    /// Completes on ChooseCollectingContent, the same event used to unwrap delivered items, here
    /// shown with the paint can image.
    /// </summary>
    public class Tutorial_AcceptWallpaper : TutorialBase
    {
        public Tutorial_AcceptWallpaper()
        {
            CompletionEvent = TutorialEvent.ChooseCollectingContent;
            DialogMessage = "Click on the paint can icon to decorate.";
            DialogTitle = "DECORATE";
            DialogImage = "PaintPot128_-(6)";
            NextStage = typeof(Tutorial_Activity3);
            
            this.ControllableButton = ControllableButton.ChooseCollectingContent;

            TimeDelay = TimeSpan.FromSeconds(3.0);
        }
    }

    /// <summary>
    /// Information stage leading into the TV activity.
    /// </summary>
    public class Tutorial_Activity3 : TutorialBase
    {
        public Tutorial_Activity3()
        {
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "The room is looking real cosy - let's watch some TV!";
            DialogTitle = "ACTIVITIES";
            NextStage = typeof(Tutorial_ActivityWatch);

            TimeDelay = TimeSpan.FromSeconds(1.5);
        }
    }

    /// <summary>
    /// Completes on ChooseOccupiedContent from tapping the TV; the next stage then expects the
    /// short-duration button.
    /// </summary>
    public class Tutorial_ActivityWatch : TutorialBase
    {
        public Tutorial_ActivityWatch()
        {
            CompletionEvent = TutorialEvent.ChooseOccupiedContent;
            DialogMessage = "Tap on the TV and select 'Short' duration. Interacting with objects boosts your CREATIVE, INTELLECT and FITNESS levels!";
            DialogTitle = "PERFORMING AN ACTIVITY";
            DialogImage = "entertainment-system1";
            NextStage = typeof(Tutorial_EarningC);

            this.ControllableButton = ControllableButton.ChooseOccupiedContent;
        }
    }

    /// <summary>
    /// Sets no dialog and completes on ActivityDurationSelected via StartShortActivityButton,
    /// matching the 'Short' choice asked for in the previous message.
    /// </summary>
    public class Tutorial_EarningC : TutorialBase
    {
        public Tutorial_EarningC()
        {
            CompletionEvent = TutorialEvent.ActivityDurationSelected;
            NextStage = typeof(Tutorial_KKP);

            this.ControllableButton = ControllableButton.StartShortActivityButton;
        }
    }

    /// <summary>
    /// Has ControllableButton.None and an Invalid event; its 37 second TimeDelay is by far the
    /// longest in the chain and comes right after the short activity is started.
    /// </summary>
    public class Tutorial_KKP : TutorialBase
    {
        public Tutorial_KKP()
        {
            CompletionEvent = TutorialEvent.Invalid;
            NextStage = typeof(Tutorial_EnterDecorateMenuForItemTutorialEnd);

            this.ControllableButton = ControllableButton.None;

            TimeDelay = TimeSpan.FromSeconds(37.0);
        }
    }

    /// <summary>
    /// Information stage about energy; its DialogImage is an asset path rather than a bare image
    /// name, as are the bolt and piggy images later.
    /// </summary>
    public class Tutorial_EnterDecorateMenuForItemTutorialEnd : TutorialBase
    {
        public Tutorial_EnterDecorateMenuForItemTutorialEnd()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "Our Intellect level has been boosted but performing activities lowers the character's energy.";
            DialogTitle = "ENERGY";
            DialogImage = "Assets/Atlases/Small/NewHUD/_0032_intel.png";
            NextStage = typeof(Tutorial_EnterDecorateMenuForItemTutorialEnd2);

            TimeDelay = TimeSpan.FromSeconds(1.5);
        }
    }

    /// <summary>
    /// Sets no DialogImage and has a 0.5 second TimeDelay, the shortest in the file.
    /// </summary>
    public class Tutorial_EnterDecorateMenuForItemTutorialEnd2 : TutorialBase
    {
        public Tutorial_EnterDecorateMenuForItemTutorialEnd2()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "Energy replenishes slowly over time but can be topped up instantly by pressing the energy counter - let's try it!";
            DialogTitle = "ENERGY";
            NextStage = typeof(Tutorial_EnergyReplenishment);

            TimeDelay = TimeSpan.FromSeconds(0.5);
        }
    }

    /// <summary>
    /// Completes on EnteringEnergyMenu from TopupEnergyButton and is marked IsRestartableFromHere.
    /// </summary>
    public class Tutorial_EnergyReplenishment : TutorialBase
    {
        public Tutorial_EnergyReplenishment()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.EnteringEnergyMenu;
            NextStage = typeof(Tutorial_EnergyReplenished);
            this.ControllableButton = ControllableButton.TopupEnergyButton;

            TimeDelay = TimeSpan.FromSeconds(1.5);
        }
    }

    /// <summary>
    /// Completes on EnergyToppedUp, which GuiState_TopupEnergy sends after any successful purchase.
    /// That state also pops itself when a tutorial stage is active, since its back command is
    /// blocked then.
    /// </summary>
    public class Tutorial_EnergyReplenished : TutorialBase
    {
        public Tutorial_EnergyReplenished()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.EnergyToppedUp;
            NextStage = typeof(Tutorial_RoomUnlock);
            this.ControllableButton = ControllableButton.TopEnergyMediumButton;

            TimeDelay = TimeSpan.FromSeconds(0.9);
        }
    }

    /// <summary>
    /// Information stage after the top-up, with ControllableButton.None and the bolt image.
    /// </summary>
    public class Tutorial_RoomUnlock : TutorialBase
    {
        public Tutorial_RoomUnlock()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "Energy boosted! You have now unlocked the ability to perform short, medium or long activites!";
            DialogTitle = "ENERGY BOOST";
            DialogImage = "Assets/Atlases/Small/NewHUD/bolt.png";
            NextStage = typeof(Tutorial_NewRoom);
            this.ControllableButton = ControllableButton.None;

            TimeDelay = TimeSpan.FromSeconds(1.5);
        }
    }

    /// <summary>
    /// Information stage that opens the room-unlock sequence; it has no TimeDelay.
    /// </summary>
    public class Tutorial_NewRoom : TutorialBase
    {
        public Tutorial_NewRoom()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "The house is looking great - Let's open another room.";
            DialogTitle = "UNLOCKING ROOMS";
            DialogImage = "padlock_-(3)";
            NextStage = typeof(Tutorial_RoomUnlock2);
            this.ControllableButton = ControllableButton.None;
        }
    }

    /// <summary>
    /// Reuses ChooseRoom, as in the wallpaper sequence, but here the chosen room is then purchased
    /// in the next stage.
    /// </summary>
    public class Tutorial_RoomUnlock2 : TutorialBase
    {
        public Tutorial_RoomUnlock2()
        {
            CompletionEvent = TutorialEvent.ChooseRoom;
            NextStage = typeof(Tutorial_RoomUnlockConfirm);
            this.ControllableButton = ControllableButton.ChooseRoom;
        }
    }

    /// <summary>
    /// Completes on RoomPurchased from the purchase-room yes button.
    /// </summary>
    public class Tutorial_RoomUnlockConfirm : TutorialBase
    {
        public Tutorial_RoomUnlockConfirm()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.RoomPurchased;
            NextStage = typeof(Tutorial_TimeskipRoom);
            this.ControllableButton = ControllableButton.PurchaseRoomYesButton;
        }
    }

    /// <summary>
    /// Starts the room delivery, which uses ChooseDeliveringRoom and ChooseCollectingRoom but the
    /// same ItemFastDelivered event as items.
    /// </summary>
    public class Tutorial_TimeskipRoom : TutorialBase
    {
        public Tutorial_TimeskipRoom()
        {
            CompletionEvent = TutorialEvent.ChooseDeliveringRoom;
            DialogMessage = "Rooms take time to clean and make habitable. We can speed this process up by tapping on the construction icon and pressing 'Instant Delivery'";
            DialogTitle = "INSTANT DELIVERY";
            DialogImage = "delivery";
            NextStage = typeof(Tutorial_UnlockFast);

            this.ControllableButton = ControllableButton.ChooseDeliveringRoom;
        }
    }

    /// <summary>
    /// Same completion event, button and 0.9 second TimeDelay as the item delivery stages.
    /// </summary>
    public class Tutorial_UnlockFast : TutorialBase
    {
        public Tutorial_UnlockFast()
        {
            CompletionEvent = TutorialEvent.ItemFastDelivered;
            NextStage = typeof(Tutorial_AcceptR);
            this.ControllableButton = ControllableButton.CompleteDeliveryButton;
            TimeDelay = TimeSpan.FromSeconds(0.9);
        }
    }

    /// <summary>
    /// Completes on ChooseCollectingRoom from the collecting-room button.
    /// </summary>
    public class Tutorial_AcceptR : TutorialBase
    {
        public Tutorial_AcceptR()
        {
            CompletionEvent = TutorialEvent.ChooseCollectingRoom;
            DialogMessage = "The room is ready to use - tap the key!";
            DialogTitle = "NEW ROOM READY";
            DialogImage = "Key64_-(1)";
            NextStage = typeof(Tutorial_POP);
            this.ControllableButton = ControllableButton.ChooseCollectingRoom;
        }
    }

    /// <summary>
    /// Information stage with ControllableButton.None that points to decorating the new room.
    /// </summary>
    public class Tutorial_POP : TutorialBase
    {
        public Tutorial_POP()
        {
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "Why not decorate this room as a kitchen!";
            DialogTitle = "DECORATE";
            DialogImage = "kitchen_ID0406";
            NextStage = typeof(Tutorial_CollectRent);
            this.ControllableButton = ControllableButton.None;
        }
    }

    /// <summary>
    /// Completes on CollectRent from the collect-rent button.
    /// </summary>
    public class Tutorial_CollectRent : TutorialBase
    {
        public Tutorial_CollectRent()
        {
            IsRestartableFromHere = true;
            CompletionEvent = TutorialEvent.CollectRent;
            DialogMessage = "Every item placed in the house adds to the rent your character will pay you. When the piggybank turns gold it's time to collect!";
            DialogTitle = "COLLECTING RENT";
            DialogImage = "Assets/Atlases/Small/NewHUD/gold_pig.png";
            NextStage = typeof(Tutorial_Congratulations);

            this.ControllableButton = ControllableButton.CollectRentButton;
            // SpecialFunctions holds an int, so the SpecialFunction.EnablePiggy enum value is
            // cast.
            SpecialFunctions = (int)SpecialFunction.EnablePiggy;
            TimeDelay = TimeSpan.FromSeconds(2.0);
        }
    }

    public class Tutorial_Congratulations : TutorialBase
    {
        public Tutorial_Congratulations()
        {
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "You've learned the basics of buying and placing items, earning XP and unlocking new rooms - time to add your own artistic touches - good luck!";
            DialogTitle = "CONGRATULATIONS!";
            DialogImage = "LevelUp_-(10)";
            // A null NextStage ends the chain here.
            NextStage = null;
        }
    }

    /// <summary>
    /// Sets DialogButtons to Blank, the only stage in this file that sets buttons, and has a null
    /// NextStage.
    /// </summary>
    public class Tutorial_Complete : TutorialBase
    {
        public Tutorial_Complete()
        {
            CompletionEvent = TutorialEvent.Invalid;
            DialogMessage = "Tutorial Complete!";
            DialogTitle = "CONGRATULATIONS!";
            DialogButtons = States.GuiState_DialogBox.Buttons.Blank;
            NextStage = null;
        }
    }

}
