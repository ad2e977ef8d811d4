/*
 * Holds the named variables, simulator reference and remaining time shared by the components of
 * one activity. It also expands $(name) references in strings from those variables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syriren.Simulation.Activities.Scheduling;

namespace Syriren.Simulation.Activities
{
    [Serializable]
    public class ComponentContext
    {
        public Dictionary<string, object> Variables { get; private set; }
        public Simulator Simulator { get; set; }

        /// <summary>
        /// Holds the time remainng until activity is finished - i.e. the activity length minus the time done.
        /// Components may override this value for the remainder of this activity. This is global for all context.
        /// </summary>
        public TimeSpan RemainingActivityTime { get; set; }


        public Activity CurrentActivity { get; private set; }  //the activity this context belongs to

        public ComponentContext(Activity activ)
        {
            Variables = new Dictionary<string, object>();
            CurrentActivity = activ;
        }

        /// <summary>
        /// Starts with the other context's variables. The same value objects are added, not cloned,
        /// and any key already present is kept.
        /// </summary>
        public ComponentContext(Activity activ, ComponentContext copyme)
            : this(activ)
        {
            CopyVariables(copyme);
        }

        void CopyVariables(ComponentContext context)
        {
            foreach(KeyValuePair<string, object> v in context.Variables)
            {
                if(Variables.ContainsKey(v.Key) == false)
                {
                    Variables.Add(v.Key, v.Value);
                }
            }
        }

        /// <summary>
        /// Replaces each $(name) with the variable's ToString, leftmost first. For example, "go
        /// $(room)" with room set to "hall" gives "go hall". Returns null if a reference has no
        /// closing parenthesis or names an unknown variable, and returns null for null input.
        /// </summary>
        public string ExpandVariables(string sourceString)
        {
            string mySourceString = sourceString;
            while (mySourceString != null && mySourceString.Contains("$("))
            {
                int startIndex = mySourceString.IndexOf("$(") + 2;
                int endIndex = mySourceString.IndexOf(")", startIndex);
                if (endIndex < 0)
                {
                    mySourceString = null;
                    break;
                }

                string varName = mySourceString.Substring(startIndex, endIndex - startIndex);
                if (Variables.ContainsKey(varName))
                {
                    // Replace swaps every occurrence of that reference at once.
                    mySourceString = mySourceString.Replace("$(" + varName + ")", Variables[varName].ToString());
                }
                else
                {
                    mySourceString = null;
                }
            }
            return mySourceString;
        }
    }
}
