using System;
using TalmeTia.Common;
using TalmeTia.Utilities;
using TalmeTia.Loaders;

namespace TalmeTia.Elements
{
	[Serializable]
	public class TemplatedElement
		: UIElement
	{
		[NonSerialized]
		internal Pool TemplateObjectCache;

		public static readonly DependencyProperty MaxItemsProperty
			= DependencyProperty.Register("MaxItems", typeof(int), typeof(ScrollingList));

		/// <summary>
		/// Gets or sets the maximum number of items to show.
		/// </summary>
		/// <value>The maximum number of items to show.</value>
		public int MaxItems
		{
			get { return (int)GetValue(MaxItemsProperty); }
			set { SetValue(MaxItemsProperty, value); }
		}

		private DataTemplate itemTemplate
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the item template.
		/// </summary>
		/// <value>The item template.</value>
		public DataTemplate ItemTemplate
		{
			get
			{
				return itemTemplate;
			}
			set
			{
				SetItemDataTemplate(value);
			}
		}

		/// <summary>Sets this element's values to defaults.</summary>
		public override void SetDefaults()
		{
			base.SetDefaults();

			MaxItems = 32;
			ItemTemplate = null;
            TemplateObjectCache = new Pool();

		}

		public override void AfterClone()
		{
			base.AfterClone();

			SetItemDataTemplate(itemTemplate);
		}

		/// <summary>
		/// Sets the maximum items from string.
		/// </summary>
		/// <param name='str'>
		/// The string.
		/// </param>
		public void SetMaxItemsFromString(string str)
		{
			MaxItems = XamlStringParseHelpers.ParseInt(str, MaxItems);
		}

		public void SetItemDataTemplate(DataTemplate template)
		{
			itemTemplate = template;
		}

	}
}
