/*
 * A UI element type whose BlocksDraw property always returns true.
 */
namespace TalmeTia.Elements
{
	using System;
	using TalmeTia.Rendering;
	using TalmeTia.Common;

	[Serializable]
	public class DataTemplate : UIElement
	{
		public override bool BlocksDraw
		{
			get
			{
				return true;
			}
		}

	}
}
