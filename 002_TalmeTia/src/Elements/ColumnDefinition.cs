/*
 * Describes how one grid column is sized: either an automatic size, a proportional Balanced share,
 * or a fixed Width. The setting is taken from XAML-style width strings such as "2*", "auto" or a
 * plain number.
 */
using System;
using TalmeTia.Loaders;

namespace TalmeTia.Elements
{
	[Serializable]
	public class ColumnDefinition : Node
	{
		public enum SizeModeType { Auto, Balanced, Fixed }
		
		#region Properties
		public SizeModeType SizeMode { get; set; }
        public float BalancedProportion { get; set; }
		public float Width { get; set; }
		#endregion
		
		public ColumnDefinition()
			: base()
		{
			SetDefaults();
		}
		
		public override void SetDefaults()
		{
			base.SetDefaults();
			
			SizeMode = SizeModeType.Balanced;
			BalancedProportion = 1.0f;
		}

		public void SetWidthFromString(string str)
		{
			if (str.EndsWith("*")) {
				SizeMode = SizeModeType.Balanced;
				BalancedProportion = 1.0f;
				
				// Strips the leading and trailing stars, then whitespace, so "2.5*" leaves "2.5".
				// A bare "*" leaves an empty string, which keeps the proportion at 1.
				string proportionStr = str.Trim(new char[]{'*'}).Trim();
				if (proportionStr.Length > 0) {
					BalancedProportion = XamlStringParseHelpers.ParseFloat(proportionStr, BalancedProportion);
				}
			}
			else {
				// The match ignores case; Auto leaves Width untouched, and any other unstarred
				// string is read as a fixed width.
				if (String.Compare(str, "auto", true) == 0) {
					SizeMode = SizeModeType.Auto;
				}
				else {
					SizeMode = SizeModeType.Fixed;
					Width = XamlStringParseHelpers.ParseFloat(str, Width);
				}
			}
		}
	}	
}
