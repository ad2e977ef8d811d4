/*
 * Lays out one templated element per entry of a bound collection as a grid of equal cells. Setting
 * ItemsSource moves the collection-change subscription to the new source and triggers a Reset, so
 * Items is rebuilt from TemplateObjectCache with each element's DataContext set to its source
 * item. Later Add, Remove, Replace and Move notifications patch or rebuild Items. Every change,
 * and each SetLayout, ends in UpdateControls, which puts Items inside a child grid named
 * ItemContainer and positions each one through its margins and size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using TalmeTia.Common;
using TalmeTia.Loaders;
using TalmeTia.Rendering;
using TalmeTia.Utilities;


namespace TalmeTia.Elements
{
	[Serializable()]
	class ItemGrid : TemplatedElement
	{
		#region properties

		/// <summary>
		/// The number of rows of contained items.
		/// </summary>
		public static readonly DependencyProperty NumRowsProperty =
		DependencyProperty.Register("NumRows", typeof(int), typeof(ItemGrid));

		public int NumRows
		{
			get
			{
				return (int)GetValue(NumRowsProperty);
			}
			set
			{
				SetValue(NumRowsProperty, value);
			}
		}

		/// <summary>
		/// The number of columns of contents
		/// </summary>
		public static readonly DependencyProperty NumColumnsProperty =
		DependencyProperty.Register("NumColumns", typeof(int), typeof(ItemGrid));

		/// <summary>
		/// Sets both the cell width and the wrapping: item i goes to row i / NumColumns and column
		/// i % NumColumns, so it must be positive whenever items are laid out. NumRows only sizes
		/// the cells and does not limit how many rows are filled.
		/// </summary>
		public int NumColumns
		{
			get
			{
				return (int)GetValue(NumColumnsProperty);
			}
			set
			{
				SetValue(NumColumnsProperty, value);
			}
		}




		#endregion

		#region Depedency properties

		public static readonly DependencyProperty ItemsSourceDependency =
		DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable), typeof(ItemGrid));

		/// <summary>
		/// Defines a data source for the grid's dependency properties.
		/// </summary>
		public IEnumerable ItemsSource
		{
			get
			{
				return GetValue(ItemsSourceDependency) as IEnumerable;
			}
			// Detaching from the old source first stops its events from rebuilding this grid. The
			// forced Reset at the end fills Items even for a source that raises no change
			// notifications.
			set
			{
				var current = ItemsSource;
				if (current != null)
				{
					var notifier = current as INotifyCollectionChanged;
					if (notifier != null)
					{
						notifier.CollectionChanged -= new NotifyCollectionChangedEventHandler(HandleItemsSourceChanged);
					}
				}

				SetValue(ItemsSourceDependency, value);

				var n = value as INotifyCollectionChanged;
				if (n != null)
				{
					n.CollectionChanged += new NotifyCollectionChangedEventHandler(HandleItemsSourceChanged);
				}

				HandleItemsSourceChanged(value, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
		}




		#endregion

		/// <summary>
		/// The UI elements that contain the items
		/// </summary>
		private List<Node> Items
		{
			get;
			set;
		}


		private UIElement ItemsContainer
		{
			get;
			set;
		}

		public override void SetDefaults()
		{
			base.SetDefaults();
			ItemsSource = null;
			MaxItems = 6;
			NumRows = 3;
			NumColumns = 2;
		}

		#region xaml loading and serialization

		public void SetItemsSourceFromString(string str)
		{
			XamlStringParseHelpers.ParseBinding(str, this, ItemsSourceDependency);
		}

		public void SetNumRowsFromString(string str)
		{
			NumRows = XamlStringParseHelpers.ParseInt(str, NumRows);
		}

		public void SetNumColumnsFromString(string str)
		{
			NumColumns = XamlStringParseHelpers.ParseInt(str, NumColumns);
		}
		#endregion

		public override void SetLayout(Rectangle rectangle)
		{
			base.SetLayout(rectangle);

			// Cell sizes come from LayoutRectangle, so the items are placed again on every layout
			// pass.
			UpdateControls();
		}

		//templated item source governs how the items are created
		public void HandleItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (Items == null)
			{
				Items = new List<Node>();
			}

			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Replace://items replaced or moved: the list is built again in its new order.
				case NotifyCollectionChangedAction.Move:
				case NotifyCollectionChangedAction.Reset://list cleared.
					{
						// Items and the cache are both reset, then one element is allocated per
						// source item in source order. Allocations that are not UIElements are
						// skipped.
						Items.Clear();
						if (TemplateObjectCache != null)
						{
							TemplateObjectCache.Reset();
						}

						if (ItemsSource != null)
						{

							//add items to list
							foreach (var item in ItemsSource)
							{
								var allocated = TemplateObjectCache.Allocate() as UIElement;
								if (allocated != null)
								{
									allocated.DataContext = item;
									Items.Add(allocated as Node);
								}
							}
						}
						break;
					}
				case NotifyCollectionChangedAction.Add://items added to list
					{
						// A negative NewStartingIndex appends the new items; otherwise they are
						// inserted in order from that index, e.g. two items x and y at index 1 of
						// [a,b] give [a,x,y,b].
						int index = (e.NewStartingIndex < 0) ? Items.Count : e.NewStartingIndex;
						foreach (object item in e.NewItems)
						{
							var t = TemplateObjectCache.Allocate() as UIElement;
							if (t != null)
							{
								t.DataContext = item;
								Items.Insert(index++, t);
							}
						}
						break;
					}
				case NotifyCollectionChangedAction.Remove://items removed from list
					{
						List<Node> unwantedItems = new List<Node>();
						foreach (var item in e.OldItems)
						{
							//brute force approach - works but may not perforn. 
							foreach (var n in Items)
							{
								var u = n as UIElement;
								// Matches by reference on DataContext and takes only the first
								// element for each removed item.
								if (u != null && u.DataContext == item)
								{
									unwantedItems.Add(n);
									break;
								}
							}
						}

						foreach (var unwanted in unwantedItems)
						{
							Items.Remove(unwanted);
							TemplateObjectCache.Free(unwanted);
						}
						break;
					}
			}

			UpdateControls();
			GuiUtils.SetLayoutTreeDirty(this);
			// The render transform tree is only marked dirty when this element has a transform.
			if (this.RenderTransform != null)
			{
				GuiUtils.SetRenderTransformTreeDirty(this);
			}
		}

		private void UpdateControls()
		{
			//Set items to be contained by a grid, then render that.
			if (ItemsContainer == null)
			{
				// The container is looked up once by name and created as a default Grid only if
				// none is found. The result is kept in ItemsContainer for later calls.
				ItemsContainer = GuiUtils.FindElement(this, "ItemContainer");
				if (ItemsContainer == null)
				{
					var c = new Grid();
					c.SetDefaults();
					c.Name = "ItemContainer";
					Children.Add(c);
					c.Parent = this;
					ItemsContainer = c;
				}
			}
			// Children are cleared and re-added on each call, so the container mirrors Items in
			// list order.
			ItemsContainer.Children.Clear();

			if (Items != null && Items.Count > 0)
			{
				//Count of items per row
				float deltaX = LayoutRectangle.Width / NumColumns;
				// Example: a 200 by 300 rectangle with 2 columns and 3 rows gives 100 by 100
				// cells, and item 3 lands at row 1, column 1 with Margin[0] and Margin[1] of 100.
				float deltaY = LayoutRectangle.Height / NumRows;

				for (int i = 0; i < Items.Count; i++)
				{
					int row = (i / NumColumns);
					int column = i % NumColumns;

					var item = Items[i] as UIElement;
					item.VerticalAlignment = VerticalAlignmentType.Top;
					item.HorizontalAlignment = HorizontalAlignmentType.Left;
					item.Margin[1] = (row * deltaY);
					item.Margin[0] = (column * deltaX);
					item.Width = deltaX;
					item.Height = deltaY;

					ItemsContainer.Children.Add(Items[i]);
					Items[i].Parent = ItemsContainer;
				}


				GuiUtils.SetLayoutTreeDirty(ItemsContainer);
			}
		}
	}

}
