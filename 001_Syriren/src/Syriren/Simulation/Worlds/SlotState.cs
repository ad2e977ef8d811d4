/*
 * Pairs a slot's content instance with its occupancy, both created fresh in the constructor so
 * neither starts out null.
 */
namespace Syriren.Simulation.Worlds
{
    public class SlotState
    {
        public SlotState()
        {
            SlotOccupancy = new Occupancy();
            SlotInstance = new WorldLayoutDescription.ContentInstance();
        }

        public WorldLayoutDescription.ContentInstance SlotInstance { get; set; }

        public Occupancy SlotOccupancy { get; set; }

        /// <summary>
        /// A null instance prints as ~null~ rather than throwing.
        /// </summary>
        public override string ToString()
        {
            string result = "instance [" +
                (SlotInstance == null ? "~null~" : SlotInstance.ToString()) +
                "] occupied state [" +
                SlotOccupancy + "]";

            return result;
        }
    }
}
