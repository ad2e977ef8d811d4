/*
 * The GUI library's jobs on a small test solution in Data: loading a solution through FileSystem,
 * parsing and laying out pages, touches, bindings, text, lists, and states with their transitions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using TalmeTia.Common;
using TalmeTia.Elements;
using TalmeTia.Loaders;
using TalmeTia.Management;
using TalmeTia.TypeConverters;
using TalmeTia.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalmeTia.Tests
{
	/// <summary>
	/// Holds the values the Menu page binds to. Its setters raise no change notice, so a test that
	/// changes a property after binding calls OnPropertyChanged with that property's name itself.
	/// </summary>
	public class MenuContext : DataContextBase
	{
		public bool ShowLogo { get; set; }
		public string LogoSource { get; set; }
		public string Title { get; set; }
		/// <summary>
		/// Run when the page's play button is touched, with that button's element as argument.
		/// </summary>
		public Action<UIElement> PlayCommand { get; set; }
		/// <summary>
		/// Each item becomes one entry in the page's lists, through their item template.
		/// </summary>
		public ObservableCollection<ItemContext> Items { get; set; }
	}

	/// <summary>
	/// Context of one list entry; the list tests clone entries past the template pool and bind each
	/// clone to its own ItemContext.
	/// </summary>
	public class ItemContext : DataContextBase
	{
		public string Name { get; set; }
		public Action<UIElement> SelectCommand { get; set; }
	}

	/// <summary>
	/// A state that shows one screen for as long as the state is active, and writes its enter and
	/// leave events to a log the tests compare against.
	/// </summary>
	class ScreenState : GuiState
	{
		/// <summary>
		/// Static, so every manager in every test writes to the same list. NewManager clears it,
		/// and the assembly attribute above runs tests one at a time, so runs cannot mix their
		/// entries.
		/// </summary>
		public static List<string> Log = new List<string>();
		public string Screen;
		public DataContextBase Context;
		/// <summary>
		/// Set through an object initializer after construction, so the dialog test can make a
		/// screen modal; the default is non-modal.
		/// </summary>
		public GuiManager.ScreenModality Modality = GuiManager.ScreenModality.NonModal;

		public ScreenState(GuiManager manager, string name, string screen, DataContextBase context) : base(manager, name)
		{
			Screen = screen;
			Context = context;
		}

		/// <summary>
		/// Called when entering begins, so the screen is active throughout its transition in.
		/// Passing this ties the screen to its state.
		/// </summary>
		public override void OnBeginEnterState()
		{
			Log.Add("enter " + Name);
			GuiManager.ActivateScreen(Screen, Context, Modality, this);
		}

		/// <summary>
		/// Called only once leaving has finished; after MoveToState a leave is logged only when a
		/// later update ends the fade-out.
		/// </summary>
		public override void OnEndLeaveState()
		{
			Log.Add("leave " + Name);
			GuiManager.DeactivateScreen(Screen);
		}
	}

	public class TalmeTiaTests
	{
		/// <summary>
		/// The Data folder next to the test assembly, which holds the test solutions and their
		/// markup files.
		/// </summary>
		static string DataDir { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

		static Solution LoadSolution()
		{
			Solution solution = SolutionLoader.Load(Path.Combine(DataDir, "GameUI.sln"));
			solution.LoadAllProjects();
			return solution;
		}

		static UIElement LoadMenu()
		{
			return LoadSolution().GetProject("Screens").FindFile("Menu").Root;
		}

		static void Layout(UIElement root)
		{
			// The stack's top rectangle is the space the root is laid out in, here a 480 by 800
			// portrait screen, matching the size NewManager gives the manager.
			var context = new GuiLayoutContext { PlatformRenderer = new TestRenderer(), RectangleStack = new Stack<Rectangle>() };
			context.RectangleStack.Push(new Rectangle(0, 0, 480, 800));
			GuiUtils.UpdateLayout(context, root);
		}

		static GuiManager NewManager(Solution solution)
		{
			var manager = new GuiManager(new Vector(480, 800));
			manager.PlatformRenderer = new TestRenderer();
			manager.SetSolution(solution);
			manager.OnViewportChanged(480, 800);
			// The log is static, so it is cleared here to start each test with no entries from an
			// earlier one.
			ScreenState.Log.Clear();
			return manager;
		}

		/// <summary>
		/// Presses and releases at one point with the same Touch object. The result is whether the
		/// release was handled: true for a button, false over an element that handles nothing.
		/// </summary>
		static bool Tap(GuiManager manager, float x, float y)
		{
			var touch = new Touch { Position = new Vector(x, y), CurrentState = Touch.State.Started };
			manager.SendInputEvent(touch);
			touch.Position = new Vector(x, y);
			touch.CurrentState = Touch.State.Finished;
			return manager.SendInputEvent(touch);
		}

		/// <summary>
		/// Passes reads on to the real disk and records each opened file's name in order, so a test
		/// can check which files a load read and in what sequence.
		/// </summary>
		class RecordingFileSystem : FileSystem.IInterface
		{
			public List<string> Opened = new List<string>();
			public Stream OpenReadStream(string filename) { Opened.Add(Path.GetFileName(filename)); return File.OpenRead(filename); }
			public bool FileExists(string filename) { return File.Exists(filename); }
		}

		[Fact]
		public void LoadsSolutionAndProjectThroughFileSystem()
		{
			// The file system hook is set through the type and shared by all code, so the old one
			// is kept and put back in the finally block even if an assert fails.
			var previous = FileSystem.Interface;
			var files = new RecordingFileSystem();
			FileSystem.Interface = files;
			try
			{
				Solution solution = LoadSolution();

				Assert.Equal("Screens", Assert.Single(solution.Projects).Name);
				// The solution comes first, then the project, then its pages; App.xaml is read
				// before the pages it parents.
				Assert.Equal(new[] { "GameUI.sln", "Screens.csproj", "App.xaml", "Menu.xaml", "Popup.xaml" }, files.Opened);
				Project project = solution.GetProject("Screens");
				// The file is asked for as "menu" and found as Menu, so the lookup ignores case.
				UIElement menu = project.FindFile("menu").Root;
				Assert.IsType<Page>(menu);
				// A page's parent is the root of App.xaml, which is how resources declared there
				// reach the page.
				Assert.Same(project.FindFile("App").Root, menu.Parent);
			}
			finally
			{
				FileSystem.Interface = previous;
			}
		}

		[Fact]
		public void ParsesNestedPageWithStylesResourcesTemplateAndConverter()
		{
			UIElement root = LoadMenu();

			var title = (TextBlock)GuiUtils.FindElement(root, "Title");
			Assert.IsType<Button>(title.Parent);
			Assert.Equal(24.0f, title.FontSize);
			Assert.Equal(new Colour(0, 1, 0, 1), title.Foreground);       // implicit style from GameRoot's resources
			Assert.Equal(3, ((Grid)GuiUtils.FindElement(root, "ScreenRoot")).RowDefinitions.Count);

			UIElement logo = GuiUtils.FindElement(root, "Logo");
			Assert.IsType<BoolToVisibilityConverter>(GuiUtils.FindResource(logo, "BoolToVis"));   // from App.xaml
			// The transform's centre comes from the markup; the Logo's render transform must be a
			// CompositeTransform or the cast throws.
			var transform = (CompositeTransform)logo.RenderTransform;
			Assert.Equal(5.0f, transform.CenterX);
			Assert.Equal(7.0f, transform.CenterY);

			var list = (ScrollingList)GuiUtils.FindElement(root, "List");
			Assert.NotNull(list.ItemTemplate);
			Assert.Equal(2, list.MaxItems);
		}

		[Fact]
		public void LaysOutPageForScreenSize()
		{
			UIElement root = LoadMenu();

			Layout(root);

			// The Logo row takes 100 of the 800 pixels of height, leaving 700 for the two star
			// rows.
			Assert.Equal(new Rectangle(0, 0, 480, 100), GuiUtils.FindElement(root, "Logo").LayoutRectangle);
			// With weights 1 and 3 the 700 splits into quarters: 700 / 4 = 175 for PlayButton at y
			// 100, and 3 × 175 = 525 for the List at y 275.
			Assert.Equal(new Rectangle(0, 100, 480, 175), GuiUtils.FindElement(root, "PlayButton").LayoutRectangle);   // '*' and '3*' share 700
			Assert.Equal(new Rectangle(0, 275, 480, 525), GuiUtils.FindElement(root, "List").LayoutRectangle);
		}

		[Fact]
		public void TouchOnButtonRunsItsCommand()
		{
			var manager = NewManager(LoadSolution());
			int played = 0;
			var context = new MenuContext { Title = "Play", PlayCommand = e => played++ };
			manager.AddState(new ScreenState(manager, "Menu", "Menu", context));
			manager.PushState("Menu");
			// One update runs the push, so the Menu screen is active before the first tap.
			manager.Update(GuiManager.Orientation.Portrait, 1.0f);

			// At y 150 the point lies inside PlayButton's rows from 100 to 275; at y 50 it lies
			// inside the Logo's rows from 0 to 100.
			Assert.True(Tap(manager, 240, 150));
			Assert.Equal(1, played);
			Assert.False(Tap(manager, 240, 50));                          // the logo handles nothing
			Assert.Equal(1, played);
		}

		[Fact]
		public void ChangedBoundPropertyUpdatesElements()
		{
			Solution solution = LoadSolution();
			var manager = NewManager(solution);
			// The manager draws through the renderer set in NewManager, whose Drawn list records
			// image names.
			var renderer = (TestRenderer)manager.PlatformRenderer;
			var context = new MenuContext { Title = "One", ShowLogo = false, LogoSource = "one.png" };
			manager.AddState(new ScreenState(manager, "Menu", "Menu", context));
			manager.PushState("Menu");
			manager.Update(GuiManager.Orientation.Portrait, 1.0f);
			manager.Draw();
			Assert.DoesNotContain("one.png", renderer.Drawn);               // the logo is collapsed
			renderer.Drawn.Clear();

			context.Title = "Two";
			context.ShowLogo = true;
			context.LogoSource = "two.png";
			// A notice for each changed property; without these the bound elements would keep the
			// old values after the next update.
			context.OnPropertyChanged("Title");
			context.OnPropertyChanged("ShowLogo");
			context.OnPropertyChanged("LogoSource");
			manager.Update(GuiManager.Orientation.Portrait, 0.1f);
			manager.Draw();

			// The logo is the first image drawn once it becomes visible.
			Assert.Equal("two.png", renderer.Drawn[0]);
			// The screen shown is the page root held by the loaded project, so the new title can
			// be read there.
			var title = (TextBlock)GuiUtils.FindElement(solution.GetProject("Screens").FindFile("Menu").Root, "Title");
			Assert.Equal("Two", title.Text);
		}

		[Fact]
		public void TextIsDrawnGlyphByGlyphWithMissingGlyphsAsSpaces()
		{
			var manager = NewManager(LoadSolution());
			var renderer = (TestRenderer)manager.PlatformRenderer;
			manager.AddState(new ScreenState(manager, "Menu", "Menu", new MenuContext { Title = "HH!" }));
			manager.PushState("Menu");
			manager.Update(GuiManager.Orientation.Portrait, 1.0f);
			manager.Draw();

			// Each character of the title is drawn as its own image named by font and character
			// code: 72 for each 'H', and 32, a space, for the '!' that the font lacks.
			Assert.Equal(new[] { "Arial24Bold/72.png", "Arial24Bold/72.png", "Arial24Bold/32.png" }, renderer.Drawn);
		}

		[Fact]
		public void ListItemsBeyondTemplatePoolAreIndependentClones()
		{
			UIElement root = LoadMenu();
			var selected = new List<string>();
			var items = new ObservableCollection<ItemContext>();
			foreach (string name in new[] { "a", "b", "c", "d" })
				items.Add(new ItemContext { Name = name, SelectCommand = e => selected.Add(((ItemContext)e.DataContext).Name) });
			root.DataContext = new MenuContext { Title = "T", Items = items };   // MaxItems is 2: the last two items are cloned

			var list = (ScrollingList)GuiUtils.FindElement(root, "List");
			// Collected once and read again later, so the same TextBlock objects must follow the
			// items' changes.
			List<TextBlock> texts = GuiUtils.FindAllElementsOfType<TextBlock>(GuiUtils.FindElement(list, "ItemContainer"));
			Assert.Equal(new[] { "a", "b", "c", "d" }, texts.ConvertAll(t => t.Text));

			// Item 2 sits past the template pool of 2, so it is shown by a clone; only its text
			// may change.
			items[2].Name = "changed";
			items[2].OnPropertyChanged("Name");
			Assert.Equal(new[] { "a", "b", "changed", "d" }, texts.ConvertAll(t => t.Text));

			// The buttons are laid out before one is touched.
			Layout(root);
			List<Button> buttons = GuiUtils.FindAllElementsOfType<Button>(GuiUtils.FindElement(list, "ItemContainer"));
			// Touching the third button calls the SelectCommand with that button, whose
			// DataContext is items[2], so the clone carries its own item and the name recorded is
			// "changed".
			buttons[2].OnTouchUp(new Touch(), true);
			Assert.Equal(new[] { "changed" }, selected);

			// Traced: replacing items[1] gives a, e, changed, d; moving index 3 to 0 gives d, a,
			// e, changed; inserting f at 1 gives d, f, a, e, changed.
			items[1] = new ItemContext { Name = "e" };                      // replaced, moved and inserted items keep the collection's order
			items.Move(3, 0);
			items.Insert(1, new ItemContext { Name = "f" });
			// Both lists on the page are bound to the same Items and must show that one order.
			foreach (string name in new[] { "List", "Tiles" })
			{
				texts = GuiUtils.FindAllElementsOfType<TextBlock>(GuiUtils.FindElement(GuiUtils.FindElement(root, name), "ItemContainer"));
				Assert.Equal(new[] { "d", "f", "a", "e", "changed" }, texts.ConvertAll(t => t.Text));
			}
		}

		[Fact]
		public void PageUsesControlOfProjectInNestedFoldersWithAutoRowAndKeyedBindings()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("fr-FR");          // comma decimals: markup numbers keep their point
			try
			{
				Solution solution = SolutionLoader.Load(Path.Combine(DataDir, "Shared.sln"));
				solution.LoadAllProjects();
				Assert.Equal(new[] { "Controls", "Pages" }, solution.Projects.ConvertAll(p => p.Name));

				UIElement root = solution.GetProject("Pages").FindFile("Home").Root;   // its binding to the Badge's Width, no dependency property, stays unbound
				// An origin of 0.5 read under a culture with comma decimals shows markup numbers
				// are parsed with no regard to the current culture.
				Assert.Equal(new Vector(0, 0.5f), GuiUtils.FindElement(root, "GameRoot").RenderTransformOrigin);
				root.DataContext = new MenuContext { Title = "Hi" };
				Assert.Equal("Hi", ((TextBlock)GuiUtils.FindElement(root, "BadgeText")).Text);   // {Binding Path=Title}
				Assert.Equal("Hi", ((TextBlock)GuiUtils.FindElement(root, "Copy")).Text);        // {Binding ElementName=BadgeText, Path=Text}
				Layout(root);
				// Badge starts at y 700 with height 100, filling what is left of the 800-high
				// screen.
				Assert.Equal(new Rectangle(0, 700, 480, 100), GuiUtils.FindElement(root, "Badge").LayoutRectangle);   // the auto row shares what the fixed one leaves
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void StatesEnterAndLeaveThroughTransitionsInOrder()
		{
			var manager = NewManager(LoadSolution());
			manager.AddState(new ScreenState(manager, "Menu", "Menu", new MenuContext()));
			manager.AddState(new ScreenState(manager, "Popup", "Popup", new MenuContext()));
			manager.PushState("Menu");
			manager.Update(GuiManager.Orientation.Portrait, 1.0f);

			manager.MoveToState("Menu", "Popup");
			// After 0.25 the Menu has not finished leaving, so only its enter is logged and Popup
			// has not begun entering.
			manager.Update(GuiManager.Orientation.Portrait, 0.25f);       // Menu is still fading out
			Assert.Equal(new[] { "enter Menu" }, ScreenState.Log);
			Assert.True(Tap(manager, 240, 400));                          // touches are ignored meanwhile

			// These two updates finish the Menu's leaving and the Popup's entering; the update
			// after PopState finishes the Popup's leaving.
			manager.Update(GuiManager.Orientation.Portrait, 1.0f);
			manager.Update(GuiManager.Orientation.Portrait, 1.0f);
			manager.PopState("Popup");
			manager.Update(GuiManager.Orientation.Portrait, 1.0f);
			Assert.Equal(new[] { "enter Menu", "leave Menu", "enter Popup", "leave Popup" }, ScreenState.Log);

			// Both unknown names throw a plain Exception whose message ends with the name asked
			// for.
			Assert.Equal("Unknown state requested: Nowhere", Assert.Throws<Exception>(() => manager.PushState("Nowhere")).Message);
			Assert.Equal("Unknown screen requested: Nowhere", Assert.Throws<Exception>(() => manager.ActivateScreen("Nowhere", null, null)).Message);
		}

		[Fact]
		public void DialogScreenKeepsTouchesFromScreensBeneath()
		{
			var manager = NewManager(LoadSolution());
			int played = 0, closed = 0;
			manager.AddState(new ScreenState(manager, "Menu", "Menu", new MenuContext { PlayCommand = e => played++ }));
			// The Popup screen is opened as a dialog, which keeps touches from the Menu beneath
			// it.
			manager.AddState(new ScreenState(manager, "Popup", "Popup", new PopupContext { CloseCommand = e => closed++ }) { Modality = GuiManager.ScreenModality.Dialog });
			manager.PushState("Menu");
			manager.PushState("Popup");
			// Two updates, one for each pushed state, so both screens are active before the taps.
			manager.Update(GuiManager.Orientation.Portrait, 1.0f);
			manager.Update(GuiManager.Orientation.Portrait, 1.0f);

			Assert.False(Tap(manager, 240, 150));                         // over the Menu's button, outside the dialog's
			Assert.True(Tap(manager, 240, 400));
			// The Menu's command never ran while the dialog's close command ran once.
			Assert.Equal(new[] { 0, 1 }, new[] { played, closed });
		}
	}

	/// <summary>
	/// Context of the Popup page; its close command runs when the page's button is touched.
	/// </summary>
	public class PopupContext : DataContextBase
	{
		public Action<UIElement> CloseCommand { get; set; }
	}
}
