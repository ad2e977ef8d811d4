/*
 * Declares an internal converter class with no base type and no members.
 */
namespace Syriren.FakeTypes
{
	using Syriren.Simulation.Characters;
	using Microsoft.Xna.Framework;


	internal class GraphicalEntityInstanceTypeConverter
    {
    }
}
