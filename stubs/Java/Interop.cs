// Stand-in for Java.Interop.ExportAttribute: names a method that Java code (here a layout's
// onClick, see Android.App.Activity.PerformClick) calls.
using System;

namespace Java.Interop
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ExportAttribute : Attribute
	{
		public ExportAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}
}
