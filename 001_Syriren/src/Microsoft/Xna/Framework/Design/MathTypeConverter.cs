/*
 * Base of the design-time converters beside it; all its behaviour comes from
 * ExpandableObjectConverter.
 */
using System.ComponentModel;

namespace Microsoft.Xna.Framework.Design
{
	public class MathTypeConverter : ExpandableObjectConverter
	{
	}
}
