/*
 * Builds a fixed, ordered list of credit lines and hands it to a screen named "Credits" as that
 * screen's data context. The constructor fills the list once, so the same items are reused on
 * every visit. Entering the state activates the screen and sends a "ViewCredits" metric. Leaving
 * the state deactivates the screen. The back command returns to the "Settings" state.
 */
using System;
using System.Collections.Generic;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Management;
using OpenTK;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using TalmeTia;
using Syriren.Analytics;
using Syriren.Simulation;
namespace Syriren.GUI.States
{
    public class GuiState_Credits : GuiState
	{
		/// <summary>
		/// One credits row: its text, its colour and a flag the bound screen can read; the
		/// subclasses below only fix the colour and flag values.
		/// </summary>
		class CreditsItem : TalmeTia.Common.DataContextBase
		{
			public string Text { get; set; }
			public Colour Colour { get; set; }
			public bool HasHeader { get; set; }
			
			public CreditsItem( string text, Colour colour, bool hasHeader )
			{
				Text = text;
				Colour = colour;
				HasHeader = hasHeader;
			}
		}
		
		class NameItem : CreditsItem
		{
			public NameItem( string text ) : base( text, Colour.White, false )
			{				
			}
		}
		
		class HeaderItem : CreditsItem
		{
			public HeaderItem( string text ) : base( text, Colour.Orange, false )
			{				
			}
		}
		
		/// <summary>
		/// Separator rows carry empty text, and they are the only item kind here constructed with
		/// HasHeader set to true.
		/// </summary>
		class SeperatorItem : CreditsItem
		{
			public SeperatorItem() : base( "", Colour.White, true )
			{				
			}
		}
		
		/// <summary>
		/// Bound to the "Credits" screen: BackCommand is the action for the back control and Items
		/// is the row list in display order.
		/// </summary>
		class DataContext : DataContextBase
		{			
			public Action<UIElement> BackCommand { get; set; }
			
			public List<CreditsItem> Items { get; set; }
		}	
		
        DataContext DC { get; set; }		
		HouseManager HouseManager { get; set; }
		          
		public GuiState_Credits( GuiManager guiManager, HouseManager houseManager )
            : base( guiManager, "Credits" )
        {
			HouseManager = houseManager;
		
			DC = new DataContext();
			
			// The lambda captures this state, so MoveToState receives this instance as the state
			// being left.
			DC.BackCommand = ( o ) => { GuiManager.MoveToState( this, "Settings" ); };
			
            SetupTransition( 0.5f, false, true );
			
			// Empty NameItems act as blank spacer rows. Each section is a header, a separator, the
			// names, then two blanks.
			DC.Items = new List<CreditsItem>();			
			DC.Items.Add( new NameItem( "A Northgate production" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new HeaderItem( "Design" ) );
			DC.Items.Add( new SeperatorItem() );
			DC.Items.Add( new NameItem( "Avery Marsh" ) );
			DC.Items.Add( new NameItem( "Sam Porter" ) );	
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new HeaderItem( "Programming" ) );	
			DC.Items.Add( new SeperatorItem() );	
			DC.Items.Add( new NameItem( "Chris Dalton" ) );
			DC.Items.Add( new NameItem( "Jamie Fletcher" ) );
			DC.Items.Add( new NameItem( "" ) );	
			DC.Items.Add( new NameItem( "" ) );			
			DC.Items.Add( new HeaderItem( "Art" ) );
			DC.Items.Add( new SeperatorItem() );			
			DC.Items.Add( new NameItem( "Robin Hale" ) );
			DC.Items.Add( new NameItem( "Morgan Price" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new NameItem( "" ) );	
			DC.Items.Add( new HeaderItem( "Sound" ) );
			DC.Items.Add( new SeperatorItem() );
			DC.Items.Add( new NameItem( "Taylor Quinn" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new HeaderItem( "Quality Control" ) );
			DC.Items.Add( new SeperatorItem() );
			DC.Items.Add( new NameItem( "Casey Rowe" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new HeaderItem( "Production" ) );
			DC.Items.Add( new SeperatorItem() );
			DC.Items.Add( new NameItem( "Jordan Ellis" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new HeaderItem( "Studio Head" ) );
			DC.Items.Add( new SeperatorItem() );
			DC.Items.Add( new NameItem( "Drew Harper" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new HeaderItem( "Special Thanks" ) );
			DC.Items.Add( new SeperatorItem() );
			DC.Items.Add( new NameItem( "Jesse Lambert" ) );
			DC.Items.Add( new NameItem( "Kim Webster" ) );
			DC.Items.Add( new NameItem( "All our friends, family" ) );
			DC.Items.Add( new NameItem( "and co-workers" ) );
			DC.Items.Add( new NameItem( "And you!" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new NameItem( "" ) );
			DC.Items.Add( new NameItem( "©Northgate Games 2012" ) );
        }
		
		public override void OnBeginEnterState ()
		{
			base.OnBeginEnterState ();
			
			// The screen is given the DC built in the constructor, so no rows are rebuilt on
			// entry.
			GuiManager.ActivateScreen( "Credits", DC, this );
			Analytics.Analytics.SendMetric("ViewCredits", null, false);
		}
		
		public override void OnEndLeaveState ()
		{
			// Only the screen is deactivated on leave; the item list stays for the next visit.
			GuiManager.DeactivateScreen( "Credits" );
		}
		
		public override void Update ()
		{
			base.Update ();
		}
    }
}
