namespace Syriren.Simulation.Worlds.WorldContentCategories
{
	public enum ContentCategory
	{
		NoCategory = 0,
		Wallpaper_Plain = 1,
		Wallpaper_TwoTone = 2,
		Wallpaper_Tiles = 3,
		Wallpaper_Patterned = 4,
		Wallpaper_Luxury = 5,
        Wallpaper_Misc = 6,
		Items_LivingRoom = 7,
		Items_DiningRoom = 8,
		Items_Kitchen = 9,
		Items_Bedroom = 10,
		Items_Bathroom = 11,
		Items_Electronics = 12,
		Items_Fitness = 13,
		Items_Musical = 14,
		Items_Decorations = 15,
		Items_Garden = 16,
		Items_Seasonal = 17,
		Specials_Items = 18,
		Specials_Abilities = 19,
		/* All tgeh way down here, an easily modidifable
		 * enumeration which will in turn corrupt save files.
		 * If it bugs the hell out of you, comment on the function name below
		 * and use the sub category integer values instead
		 */ 
		NumberOf = 20,
	};

	public enum ContentSubCategory
	{
        NoSubCategory = 0,
        Items_Seasonal_Christmas = 1,
		Items_Furniture_Beds = 2,
		Items_Furniture_Seating = 3,
		Items_Furniture_Tables = 4,
		Items_Furniture_Storage = 5,
		Items_Furniture_Bathroom = 6,
		Items_Furniture_Kitchen = 7,
		Items_Furniture_Misc = 8,
		Items_Electrical_TVs = 9,
		Items_Electrical_Arcade = 10,
		Items_Electrical_LargeAppliances = 11,
		Items_Electrical_Misc = 12,
		Items_Equipment_Exercise = 13,
		Items_Equipment_Machinery = 14,
		Items_Equipment_Musical = 15,
		Items_Equipment_Misc = 16,
		Items_Decor_Clocks = 17,
		Items_Decor_Lamps = 18,
		Items_Decor_Fireplaces = 19,
		Items_Decor_Sculptures = 20,
		Items_Decor_Misc = 21,
		Items_WallHanging_Artwork = 22,
		Items_WallHanging_Posters = 23,
		Items_WallHanging_Cupboards = 24,
		Items_WallHanging_Clocks = 25,
		Items_WallHanging_Mirrors = 26,
		Items_WallHanging_Shelves = 27,
		Items_WallHanging_Lighting = 28,
		Items_WallHanging_Misc = 29,
		Items_Garden_Seating = 30,
		Items_Garden_Birdhouses = 31,
		Items_Garden_TreesAndPlants = 32,
		Items_Garden_Fences = 33,
		Items_Garden_BBQs = 34,
		Items_Garden_Sculptures = 35,
		Items_Garden_Structures = 36,
		Items_Garden_Misc = 37,
		/* All tgeh way down here, an easily modidifable
		 * enumeration which will in turn corrupt save files.
		 * If it bugs the hell out of you, comment on the function name below
		 * and use the sub category integer values instead
		 */ 
		NumberOf = 38,
	};
}
