namespace Syriren.Simulation.Worlds.WorldContentCategories
{
	using System;

	using Syriren.Simulation.Characters;
	using Syriren.Simulation.Databases;
	using Syriren.Simulation.Worlds;

	public static class DisplayNames
	{
	    #region Public Methods

	    /// <summary>
		/// Returns the human readable name for the supplied category
		/// </summary>
		/// <param name="category">The category.</param>
		/// <returns>A human readable name for the category</returns>
		public static string GetCategoryDisplayName(ContentCategory category)
		{
			switch (category)
			{
				case ContentCategory.Wallpaper_Plain:
					return "Plain";
				case ContentCategory.Wallpaper_TwoTone:
					return "TwoTone";
				case ContentCategory.Wallpaper_Tiles:
					return "Tiles";
				case ContentCategory.Wallpaper_Patterned:
					return "Patterned";
				case ContentCategory.Wallpaper_Luxury:
					return "Luxury";
				case ContentCategory.Wallpaper_Misc:
					return "Misc";
				case ContentCategory.Items_Bathroom:
					return "Bathroom";
				case ContentCategory.Items_Electronics:
					return "Electronics";
				case ContentCategory.Items_Bedroom:
					return "Bedroom";
				case ContentCategory.Items_Kitchen:
					return "Kitchen";
				case ContentCategory.Items_LivingRoom:
					return "Living Room";
				case ContentCategory.Items_DiningRoom:
					return "Dining Room";
				case ContentCategory.Items_Fitness:
					return "Fitness";
				case ContentCategory.Items_Musical:
					return "Musical";
				case ContentCategory.Items_Garden:
					return "Garden";
				case ContentCategory.Items_Decorations:
					return "Decorations";
				case ContentCategory.Items_Seasonal:
					return "Seasonal";
				default:
					return "UNKNOWN";
			}
		}

		/// <summary>
		/// Returns the human readable name for the supplied subcategory
		/// </summary>
		/// <param name="subcategory">The subcategory.</param>
		/// <returns>A human readable name for the subcategory</returns>
		public static string GetSubCategoryDisplayName(ContentSubCategory subcategory)
		{
			string str = subcategory.ToString();
			str = str.Substring(str.IndexOf('_') + 1);
			str = str.Substring(str.IndexOf('_') + 1);
			return str;
		}
		#endregion

	}

}
