/*
 * A UI element holding a target type name, which the XAML loader compares against element names
 * without regard to case.
 */
namespace TalmeTia.Elements
{
	using System;
	using TalmeTia.Utilities;
	using TalmeTia.Loaders;
	using TalmeTia.Rendering;

	[Serializable]
	public class Style : UIElement
	{
		public string TargetType { get; set; }

		public override void SetDefaults()
		{
			base.SetDefaults();
			TargetType = null;
		}

		public void SetTargetTypeFromString(string str)
		{
			TargetType = str;
		}
	}
}
