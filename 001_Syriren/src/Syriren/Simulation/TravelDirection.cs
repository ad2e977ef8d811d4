/*
 * Four movement directions plus None, which is 0 and the default.
 */
namespace Syriren.Simulation
{
    public enum TravelDirection
    {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 3,
        Down = 4,
    }
}
