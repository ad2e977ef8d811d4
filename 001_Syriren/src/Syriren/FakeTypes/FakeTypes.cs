/*
 * Type names with no behaviour; SetListProvider accepts its arguments and does nothing.
 */
namespace Syriren.FakeTypes
{
	interface IListProvider
	{
	}

	class FileSelectTypeEditor
	{
	}

	class BehaviourInstanceTypeConverter
	{
	}

	// names of the editor's pick lists
	static class DatabaseLists
	{
		public const string GraphicalEntityInstances = "GraphicalEntityInstances";
		public const string AtlasSprites = "AtlasSprites";
		public const string AtlasNames = "AtlasNames";
	}

	// the editor's message box: here the message goes to the log
	static class MessageBox
	{
		public static void Show(string message)
		{
			Utils.Log(message);
		}
	}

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
