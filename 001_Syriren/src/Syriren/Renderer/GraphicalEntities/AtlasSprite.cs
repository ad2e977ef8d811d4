/*
 * Names one sprite in a texture atlas, picked in the editor; new instances start with an empty
 * name and copies get their own string.
 */
using System.ComponentModel;
using Syriren.FakeAttributes;
using Syriren.FakeTypes;


namespace Syriren.Renderer.GraphicalEntities
{
	public class AtlasSprite
	{
		public AtlasSprite()
		{
			sprite = "";
		}

		public AtlasSprite(AtlasSprite srcsprite)
		{
			sprite = string.Copy(srcsprite.sprite);
		}

		[Editor(typeof(ListTypeEditor), typeof(UITypeEditor))]
		[ListName(DatabaseLists.AtlasSprites)]
		public string sprite { get; set; }
	}
}
