/*
 * One property assignment of a Style: the loader applies Value to the property named Property
 * of every element the style targets.
 */
using System;

namespace TalmeTia.Elements
{
	[Serializable]
	public class Setter : Node
	{
		public string Property { get; set; }
		public string Value { get; set; }

		public void SetPropertyFromString(string str)
		{
			Property = str;
		}

		public void SetValueFromString(string str)
		{
			Value = str;
		}
	}
}
