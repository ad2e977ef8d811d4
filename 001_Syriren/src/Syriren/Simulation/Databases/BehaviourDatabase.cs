/*
 * Holds a list of behaviours and a list of named behaviour collections, and looks either up by
 * name. Both lookups scan in list order and return the first item whose Name matches exactly, or
 * null when none does. A duplicate name therefore hides any later entry with the same name.
 */
using System.Collections.Generic;
using Syriren.Simulation.Behaviours;

namespace Syriren.Simulation.Databases
{
    public class BehaviourDatabase
    {
        #region Properties

        public List<Behaviour> Behaviours { get; set; }
        
        public List<BehaviourCollection> BehaviourCollections { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Searches BehaviourCollections, matching on each collection's Name.
        /// </summary>
        public BehaviourCollection GetAssociation(string name)
        {
            foreach(BehaviourCollection assoc in BehaviourCollections)
            {
                if(assoc.Name == name)
                {
                    return assoc;
                }
            }
            return null;
        }


        public Behaviour GetBehaviour(string name)
        {
            foreach (Behaviour beh in Behaviours)
            {
                if (beh.Name == name)
                {
                    return beh;
                }
            }
            return null;
        }

        #endregion

        #region ctor

        public BehaviourDatabase()
        {
            Behaviours = new List<Behaviour>();
            BehaviourCollections = new List<BehaviourCollection>();
        }


        #endregion

    }
}
