/*
 * Internal holder for one compile-time name constant used to label the room template list.
 */
namespace Syriren.FakeTypes
{
    using Syriren.Simulation;
    using Syriren.GUI.Tutorials;

    internal static class RoomTemplateBuilder
    {
        public const string RoomTemplateListName = "RoomTemplates";
    }
}
