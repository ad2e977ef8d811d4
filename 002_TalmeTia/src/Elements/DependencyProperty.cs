/*
 * Describes a property by name, value type and owner type; Register builds a new descriptor on
 * each call and keeps no registry.
 */
using System;


namespace TalmeTia.Elements
{
	[System.Serializable]
	public class DependencyProperty
	{

		public string Name { get; set; }

		public Type OwnerType { get; set; }

		public Type PropertyType { get; set; }

		public static DependencyProperty Register(string name, Type propertyType, Type ownerType)
		{
			return new DependencyProperty() { Name = name, PropertyType = propertyType, OwnerType = ownerType };
		}

	}

}
