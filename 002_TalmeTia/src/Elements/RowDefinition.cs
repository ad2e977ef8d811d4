/*
 * Describes how one grid row is sized: either Auto, a proportional Balanced share, or a fixed
 * Height. The setting is parsed from XAML-style strings such as "3*", "Auto" or "40", in the same
 * way as for columns.
 */
using System;
using TalmeTia.Loaders;
using TalmeTia.Management;

namespace TalmeTia.Elements
{
	[Serializable]
	public class RowDefinition : Node
	{
		public enum SizeModeType { Auto, Balanced, Fixed }
		
		#region Properties
		public SizeModeType SizeMode { get; set; }
        	public float BalancedProportion { get; set; }
		public float Height { get; set; }
		#endregion
		
		public RowDefinition()
			: base()
		{
			SetDefaults();
		}
		
		public override void SetDefaults()
		{
			base.SetDefaults();
			
			// Unlike the column defaults, these also reset Height to zero.
			Height = 0.0f;
			SizeMode = SizeModeType.Balanced;
			BalancedProportion = 1.0f;
		}

		public void SetHeightFromString(string str)
		{
			// A null string throws a NullReferenceException here. A bare "*" gives Balanced with
			// proportion 1, and "3*" gives proportion 3.
			if (str.EndsWith("*")) {
				SizeMode = SizeModeType.Balanced;
				BalancedProportion = 1.0f;
				
				string proportionStr = str.Trim(new char[]{'*'}).Trim();
				if (proportionStr.Length > 0) {
					BalancedProportion = XamlStringParseHelpers.ParseFloat(proportionStr, BalancedProportion);
				}
			}
			else {
				// The comparison ignores case, so "Auto" matches; Auto mode leaves Height at its
				// previous value.
				if (String.Compare(str, "auto", true) == 0) {
					SizeMode = SizeModeType.Auto;
				}
				else {
					SizeMode = SizeModeType.Fixed;
					Height = XamlStringParseHelpers.ParseFloat(str, Height);
				}
			}
		}
	}	
}
