/*
 * Shows the items of a bindable collection as vertically stacked template instances that can be
 * scrolled with momentum. HandleItemsSourceChanged turns collection changes into Items, drawing
 * instances from the inherited TemplateObjectCache pool. UpdateControls then places them in an
 * "ItemContainer" child, setting each item's top margin from ScrollOffset in steps of item height
 * plus ItemSpacing. While scrolling, only the TranslateY of a transform shared by all items moves,
 * equal to ScrollOffset minus LastBakedScrollOffset. BakeItemsOffset later writes the offset into
 * the margins and zeroes that translation. ApplyReleaseMotions drives a per-frame updater that
 * decays velocity, eases back from the edges and bakes when it settles.
 */
using TalmeTia.Utilities;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Collections.Specialized;

namespace TalmeTia.Elements
{
    [Serializable]
    public class ScrollingList
        : TemplatedElement
    {
        /// <summary>
        /// UpdateHighlight compares this value by reference against the DataContext of the first
        /// Button found in each item.
        /// </summary>
        public static readonly DependencyProperty HighlightedItemProperty
            = DependencyProperty.Register("HighlightedItem", typeof(object), typeof(ScrollingList));

        public static readonly DependencyProperty ItemSpacingProperty
            = DependencyProperty.Register("ItemSpacing", typeof(float), typeof(ScrollingList));

        public static readonly DependencyProperty ItemsSourceDependency
            = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ScrollingList));

        /// <summary>
        /// Resets put the scroll offset here, and release motion eases the offset back toward this
        /// value once it moves past it.
        /// </summary>
        [NonSerialized]
        private const float ItemMargin = 15.0f;
		/// <summary>
		/// One instance is assigned as every item's RenderTransform, so a single TranslateY change
		/// shifts all items at once without touching their margins.
		/// </summary>
		private CompositeTransform ScrollTransform;
        /// <summary>
        /// Set by ResetMovements so that the running release-motion updater bakes and finishes on
        /// its next tick, even while still moving.
        /// </summary>
        [NonSerialized]
        private bool ForceReleaseMotionReset;

        /// <summary>
        /// Gets or sets whatever item is currently highlighted.
        /// </summary>
        /// <value>The highlighted object.</value>
        public object HighlightedItem
        {
            get { return GetValue(HighlightedItemProperty); }
            set
            {
                SetValue(HighlightedItemProperty, value);
                // Re-runs the Button naming at once, so the new highlight shows without waiting
                // for a layout pass.
                UpdateHighlight();
            }
        }

        /// <summary>
        /// Gets or sets the item spacing.
        /// </summary>
        /// <value>The space between items.</value>
        public float ItemSpacing
        {
			get { return (float)GetValue(ItemSpacingProperty); }
            set
            {
                SetValue(ItemSpacingProperty, value);
                // Lays the items out again so the new spacing reaches every margin.
                UpdateControls();
            }
        }

        public IEnumerable ItemsSource
        {
            get { return GetValue(ItemsSourceDependency) as IEnumerable; }
            set
            {
                // clean up the old event
                var source = ItemsSource;
                // The handler is detached from the previous collection first; otherwise that
                // collection would keep rebuilding this list after it has been replaced.
                if (source != null)
                {
                    var notify = source as INotifyCollectionChanged;
                    if (notify != null)
                    {
                        notify.CollectionChanged -= HandleItemsSourceChanged;
                    }
                }

                SetValue(ItemsSourceDependency, value);

                // setup the new event
                var sourceNotify = value as INotifyCollectionChanged;
                if (sourceNotify != null)
                {
                    sourceNotify.CollectionChanged += HandleItemsSourceChanged;
                }

                // A synthetic Reset rebuilds Items from the new value. This also runs when the
                // value is null or raises no change events.
                HandleItemsSourceChanged(value, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Holds one template instance per source item, in source order. UpdateControls rebuilds
        /// the container's children from this list.
        /// </summary>
        private List<Node> Items { get; set; }

        private UIElement ItemsContainer { get; set; }

		/// <summary>
		/// Current top margin of the first item. The part not yet written to margins (ScrollOffset
		/// minus LastBakedScrollOffset) is shown through ScrollTransform.
		/// </summary>
		private float ScrollOffset { get; set; }
		private float LastBakedScrollOffset { get; set; }
		/// <summary>
		/// Negative end position of the laid-out content, set by UpdateControls;
		/// ApplyReleaseMotions uses it for the bottom limit.
		/// </summary>
		private float MaxScrollOffset { get; set; }
        /// <summary>
        /// Offset change per updater tick during release motion; it is not scaled by timeDelta.
        /// </summary>
        private float CurrentVelocity { get; set; }

        public override void SetDefaults()
        {
            base.SetDefaults();

            // Runs the setter's Reset path, which creates Items and, through UpdateControls, the
            // item container and scroll controller; the next line then drops the empty Items list
            // again.
            ItemsSource = null;
            Items = null;
            HighlightedItem = null;
            ItemSpacing = 10;
            MaxItems = 32;
            CurrentVelocity = 0.0f;
			ClipToBounds = true;
            ForceReleaseMotionReset = false;

            // The shared transform is created after the setters above, so only items allocated
            // from later rebuilds receive this instance.
            ScrollTransform = new CompositeTransform();
            ScrollTransform.SetDefaults();
        }

        public void SetItemsSourceFromString(string str)
        {
            Loaders.XamlStringParseHelpers.ParseBinding(str, this, ItemsSourceDependency);
        }

        /// <summary>
        /// Sets the item spacing from string.
        /// </summary>
        /// <param name='str'>
        /// The string.
        /// </param>
        public void SetItemSpacingFromString(string str)
        {
            ItemSpacing = Loaders.XamlStringParseHelpers.ParseFloat(str, ItemSpacing);
        }

		public void SetHighlightedItemFromString(string str)
		{
            TalmeTia.Loaders.XamlStringParseHelpers.ParseBinding(str, this, HighlightedItemProperty);
		}

        /// <summary>
        /// Replace, Move and Reset rebuild every item from ItemsSource. Add and Remove patch Items
        /// in place. Every action then scrolls back to the top and re-lays out.
        /// </summary>
        public void HandleItemsSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {

            // Items can still be null here because SetDefaults sets it to null after the first
            // rebuild.
            if (Items == null)
            {
                Items = new List<Node>();
            }

            switch (e.Action)
            {
                // the list has been reset, or items replaced or moved: it is built again in its new order
                case (NotifyCollectionChangedAction.Replace):
                case (NotifyCollectionChangedAction.Move):
                case (NotifyCollectionChangedAction.Reset):
                    Items.Clear();
                    if (TemplateObjectCache != null)
                    {
                        TemplateObjectCache.Reset();
                    }
					if (ItemsSource != null)
					{
						foreach (object i in ItemsSource)
	                    {
	                        // Allocations that are not UIElements are skipped, so Items can end up
	                        // shorter than the source.
	                        var elem = TemplateObjectCache.Allocate() as UIElement;
	                        if (elem != null)
	                        {
								elem.RenderTransform = ScrollTransform;
	                            elem.DataContext = i;
	                            Items.Add(elem);
	                        }
	                    }
					}
                    break;

                // objects have been added to the list
                case (NotifyCollectionChangedAction.Add):
                    // A negative NewStartingIndex appends: with 4 items, new items go to 4, 5 and
                    // so on. An index of 1 with two new items puts them at 1 and 2, shifting the
                    // later items down.
                    int index = (e.NewStartingIndex < 0) ? Items.Count : e.NewStartingIndex;
                    foreach (object i in e.NewItems)
                    {
                        var elem = TemplateObjectCache.Allocate() as UIElement;
                        if (elem != null)
                        {
							elem.RenderTransform = ScrollTransform;
							elem.DataContext = i;
                            Items.Insert(index++, elem);
                        }
                    }
                    break;

                // objects have been removed from the list
                case (NotifyCollectionChangedAction.Remove):
                    // Matches are gathered before anything is removed, because removing from Items
                    // while enumerating it would throw. Each old item selects the first child
                    // whose DataContext is the same reference.
                    var removeList = new List<Node>();
                    foreach (var remove in e.OldItems)
                    {
                        foreach (var child in Items)
                        {
                            if (child is UIElement)
                            {
                                var element = child as UIElement;
                                if (element.DataContext == remove)
                                {
                                    removeList.Add(child);
                                    break;
                                }
                            }
                        }
                    }
                    foreach (var remove in removeList)
                    {
                        Items.Remove(remove);
                        // Removed instances are handed back to the pool.
                        TemplateObjectCache.Free(remove);
                    }
                    break;
            }
			
			// Both offsets are set equal, so the shared transform shift is zero and the rebuilt
			// list starts at the top margin.
			ScrollOffset = ItemMargin;
			LastBakedScrollOffset = ItemMargin;
			UpdateControls();

			GuiUtils.SetLayoutTreeDirty(this);

			if (RenderTransform != null) GuiUtils.SetRenderTransformTreeDirty(this);

        }

		/// <summary>
		/// Example: with ScrollOffset 15, an offset of -4 gives 11, and TranslateY becomes 11 minus
		/// the last baked offset.
		/// </summary>
		public void IncrementItemsOffset(float offset)
		{
			ScrollOffset += offset;
			SetItemsOffset(ScrollOffset);
		}
		
		public void SetItemsOffset(float offset)
		{
			ScrollOffset = offset;
			// Only the transform moves; the margins keep the last baked layout. Example: baked 15
			// and offset 5 give a TranslateY of -10.
			ScrollTransform.TranslateY = ScrollOffset - LastBakedScrollOffset;
		}

		/// <summary>
		/// Writes the current offset into the container children's margins: child j gets
		/// ScrollOffset plus j times (first child height plus ItemSpacing). The translation is then
		/// zeroed so the picture does not jump. Example: offset -20, height 40 and spacing 10 give
		/// margins -20, 30, 80. Nothing happens when the container is empty.
		/// </summary>
		public void BakeItemsOffset()
		{
			if (ItemsContainer != null && ItemsContainer.Children.Count > 0)
			{
				float itemHeight = ((ItemsContainer.Children[0]) as UIElement).Height;
				float spacing = itemHeight + ItemSpacing;
				float scrollingOffset = ScrollOffset;
				
				LastBakedScrollOffset = ScrollOffset;
				ScrollTransform.TranslateY = 0.0f;
				
				for (int i = ItemsContainer.Children.Count, j = 0; j < i; j++)
				{
					var item = ItemsContainer.Children[j] as UIElement;
					item.Margin[1] = scrollingOffset;
					scrollingOffset += spacing;
				}
				
				GuiUtils.SetLayoutTreeDirty(ItemsContainer);
			}
		}
		
		public void ResetMovements()
		{
			CurrentVelocity = 0.0f;
			ForceReleaseMotionReset = true;
		}
		
		public void ApplyReleaseMotions(float velocity)
		{
			// The bottom limit is computed once, when the release starts. Example: layout height
			// 300, MaxScrollOffset -515 and ItemMargin 15 give -230.
			var maxOffset = (LayoutRectangle.Height + MaxScrollOffset - ItemMargin);
			
			CurrentVelocity = velocity;
			ForceReleaseMotionReset = false;
			
			// The lambda returns true once it has settled and baked, and false while the list is
			// still moving.
			RegisterUpdater((float timeDelta, object context) => {
				
				var targetOffset = ScrollOffset;
				var isMoving = System.Math.Abs(CurrentVelocity) > 0.1f;
				var isPastTopEdge = targetOffset > (ItemMargin + 0.1f);
				var isPastBottomEdge = targetOffset < (maxOffset - 0.1f);
				// All three flags are read from the state before this tick's changes, so the tick
				// that first drops below the thresholds still applies one more step.
				bool shouldMove = isMoving || isPastTopEdge || isPastBottomEdge;
				
				if (isMoving)
				{
					// Velocity loses 10% before each application: 20, then 18, then 16.2. Once it
					// is below 0.1 in size, it is set to zero.
					CurrentVelocity *= 0.9f;
					targetOffset += CurrentVelocity;
				}
				else
				{
					CurrentVelocity = 0.0f;
				}
				
				// The top check wins when both edges test true; each case blends the offset with
				// that edge's value through GuiUtils.Lerp.
				if (isPastTopEdge)
				{
					targetOffset = GuiUtils.Lerp(ItemMargin, targetOffset, 0.9f);
				}
				else if (isPastBottomEdge)
				{
                    targetOffset = GuiUtils.Lerp(maxOffset, targetOffset, 0.9f);
				}
				
				SetItemsOffset(targetOffset);

				// if max velocity and movement is pretty negligible, shutoff
				if (ForceReleaseMotionReset || !shouldMove)
				{
					CurrentVelocity = 0.0f;
					BakeItemsOffset();
					return true;
				}
				
				return false;
				
			}, null);
		}

        /// <summary>
        /// Updates the highlighting on the current list.
        /// </summary>
        private void UpdateHighlight()
        {
            if (Items != null)
            {
                foreach (var item in Items)
                {
					// Items without a Button keep their names; otherwise exactly the buttons whose
					// DataContext is the same reference as HighlightedItem are named
					// "HighlightedItem", and all others get a null name.
					var button = GuiUtils.FindFirstElementOfType<Button>(item as UIElement);
					if (button != null)
					{
						if (button.DataContext == HighlightedItem)
						{
							button.Name = "HighlightedItem";
						}
						else
						{
							button.Name = null;
						}
					}
                }
            }
        }

        /// <summary>
        /// Updates the layout of the child controls in this UIElement
        /// </summary>
        private void UpdateControls()
        {
            // A template-provided "ItemContainer" is reused. Only when none is found are a Grid
            // container and a scroll controller created, and they are added once.
            if (ItemsContainer == null)
            {
                ItemsContainer = TalmeTia.Utilities.GuiUtils.FindElement(this, "ItemContainer");

                if (ItemsContainer == null)
                {
                    var cnt = new Grid();
                    cnt.SetDefaults();
                    cnt.Name = "ItemContainer";

                    Children.Add(cnt);
                    cnt.Parent = this;

                    ItemsContainer = cnt;
					
					var scroller = new ScrollingListScrollController(this);
					scroller.SetDefaults();
					
					Children.Add(scroller);
					scroller.Parent = this;
                }
            }

            // The container is emptied even when there are no items; in that case MaxScrollOffset
            // keeps its previous value.
            ItemsContainer.Children.Clear();
            if (Items != null && Items.Count > 0)
            {
				// The first item's height is used for every item. Example: offset 15, height 40
				// and spacing 10 give margins 15, 65 and 115 for three items.
				float itemHeight = ((Items[0]) as UIElement).Height;
				float spacing = itemHeight + ItemSpacing;
				float scrollingOffset = ScrollOffset;
				
				for (int i = Items.Count, j = 0; j < i; j++)
				{
					var item = Items[j] as UIElement;
						item.VerticalAlignment = VerticalAlignmentType.Top;
						item.HorizontalAlignment = HorizontalAlignmentType.Center;
						item.Margin[1] = scrollingOffset;
					
                    ItemsContainer.Children.Add(Items[j]);
                    Items[j].Parent = ItemsContainer;
					
					scrollingOffset += spacing;
				}
				
				// In the example above, the end position is 165, so MaxScrollOffset becomes -165.
				MaxScrollOffset = -scrollingOffset;
				// The margins now include ScrollOffset, so no extra transform shift is applied.
				ScrollTransform.TranslateY = 0.0f;

                UpdateHighlight();
                
                TalmeTia.Utilities.GuiUtils.SetLayoutTreeDirty(ItemsContainer);
            }
        }
    }
}
