/*
 * Type names with no behaviour; SetListProvider accepts its arguments and does nothing.
 */
using Syriren.LibToLower.Utilities;

namespace Syriren.FakeTypes
{
	class ListTypeEditor
	{	
		public static void SetListProvider(string name, IListProvider listProvider) 
		{
		}
	}

	class CheckedListBoxUITypeEditor
	{
	}
}
