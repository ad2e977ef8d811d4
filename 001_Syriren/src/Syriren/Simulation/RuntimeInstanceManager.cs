/*
 * Tracks temporary graphical entity instances under arbitrary keys. Each entry pairs an instance
 * with an optional lifetime and optional dynamics, and the same instance is also added to
 * InstanceList. Initialise must supply the Database before any AddInstance call, because instances
 * are built from it. DoInstances, called with the elapsed time, counts lifetimes down, updates
 * dynamics and removes expired entries. Removal always goes through both collections so they stay
 * in step.
 */
using System.Collections.Generic;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Databases;
using Microsoft.Xna.Framework;
using System;

namespace Syriren.Simulation
{
    internal class RuntimeInstanceManager
    {
        private Database m_db;
        /// <summary>
        /// Maps each key to its tracker. _temporaryInstances holds the same instances, exposed
        /// through InstanceList.
        /// </summary>
        private Dictionary<object, InstanceTracker> temporaryinstances = new Dictionary<object, InstanceTracker>();
        private readonly GraphicalEntityInstanceContainer _temporaryInstances = new GraphicalEntityInstanceContainer();

        public GraphicalEntityInstanceContainer InstanceList {get{return _temporaryInstances;}}

        public void Initialise(Database db)
        {
            m_db = db;
        }

        private class InstanceTracker
        {
            /// <summary>
            /// Null means the instance stays until it is removed explicitly.
            /// </summary>
            public float? LifeTime;
            public GraphicalEntityInstance gei;
            internal InstanceDynamics dynamics;
        }

        /// <summary>
        /// Creates a graphical entity instance that should end up in some way else within the UI system
        /// Will NOT be rendered by the main loop, though
        /// </summary>
        public static GraphicalEntityInstance CreateDynamicInstance(Database db, string entityname, Vector2 pos, Vector2 size)
        {
            // Returns null if the database has no entity with that name.
            var ge = db.GetGraphicalEntityByName(entityname);
            if (ge != null)
            {
                var gei = new GraphicalEntityInstance();
                gei.Name = "Runtime nonsense";
                gei.GraphicalEntityName = entityname;
                gei.RuntimeLocation = pos;
                gei.Size = size;
                gei.Alpha = 1.0f;

                SyrirenUtils.InitEntityInstance(db, gei, ge);
                
                return gei;
            }
            else
            {
                return null;
            }
        }

        internal GraphicalEntityInstance GetInstance(object key)
        {
            return temporaryinstances[key].gei;
        }

        /// <summary>
        /// A fresh boxed Guid, so every key differs from every other.
        /// </summary>
        internal static object CreateKey()
        {            
            return Guid.NewGuid();
            
        }

        /// <summary>
        /// Returns the key, not the instance. If the name is unknown, nothing is stored but the key
        /// is still returned, and DoesInstanceExist reports false for it.
        /// </summary>
        internal object AddInstance(string entityname, Vector2 pos, Vector2 size)
        {
            var key = CreateKey();
            AddInstance(entityname, pos, size, key);
            return key;
        }

        /// <summary>
        /// Reusing a key drops the old entry first. If the new name is unknown, the old entry is
        /// already gone and null is returned.
        /// </summary>
        internal GraphicalEntityInstance AddInstance(string entityname, Vector2 pos, Vector2 size, object spritekey)
        {
            if (temporaryinstances.ContainsKey(spritekey))
            {
                RemoveInstance(spritekey);
            }
            var gei = CreateDynamicInstance(m_db, entityname, pos, size);
            if (gei == null)
            {
                return null;
            }

            var inst = new InstanceTracker();
            inst.LifeTime = null;
            inst.gei = gei;
            temporaryinstances[spritekey] = inst;
            _temporaryInstances.Add(gei);
            return gei;
        }

        internal GraphicalEntityInstance AddInstance(string entityname, Vector2 pos, Vector2 size, object spritekey, float timetodisplay)
        {
            if(spritekey != null && temporaryinstances.ContainsKey(spritekey)) 
            {
                RemoveInstance(spritekey);
            }
            var gei = CreateDynamicInstance(m_db, entityname, pos, size);
            if (gei == null)
            {
                return null;
            }

            // A null key is replaced by a new Guid that the caller never sees. Such an instance
            // can still be removed through RemoveInstance(gei) or by its lifetime running out.
            if (spritekey == null)
            {
                spritekey = Guid.NewGuid();
            }

            var inst = new InstanceTracker();
            inst.LifeTime = timetodisplay;
            inst.gei = gei;
            temporaryinstances[spritekey] = inst;
            _temporaryInstances.Add(gei);
            return gei;
        }

        /// <summary>
        /// Linear search by reference. An instance that is not tracked is ignored.
        /// </summary>
        public void RemoveInstance(GraphicalEntityInstance gei)
        {
            object key = null;
            foreach(var kvp in temporaryinstances)
            {
                if(kvp.Value.gei == gei)
                {
                    key = kvp.Key;
                    break;
                }
            }
            if (key != null)
            {
                RemoveInstance(key);
            }
        }

        public void RemoveInstance(object tempkey)
        {
            // An unknown key throws KeyNotFoundException from the dictionary indexer.
            var di = temporaryinstances[tempkey];
            _temporaryInstances.Remove(di.gei);
            temporaryinstances.Remove(tempkey);
        }

        internal bool DoesInstanceExist(object key)
        {
            return temporaryinstances.ContainsKey(key);
        }

        public void DoInstances(float elapsed)
        {
            // Expired keys are collected first because removing from the dictionary while
            // enumerating it would throw.
            List<object> keystodelete = new List<object>();

            foreach(var kvp in temporaryinstances)
            {
                var val = kvp.Value;
                if(val.LifeTime.HasValue)
                {
                    // For example, a lifetime of 0.5 with elapsed 0.3 drops to 0.2 and then -0.1,
                    // so the entry goes on the second call. A lifetime that reaches exactly 0
                    // waits one more call.
                    val.LifeTime -= elapsed; 
                    if(val.LifeTime < 0.0f)
                    {
                        keystodelete.Add(kvp.Key);
                    }
                }
                // Dynamics are still updated on the call in which the entry expires.
                if (val.dynamics != null)
                {
                    val.dynamics.Update(elapsed);
                }
            }

            foreach(var key in keystodelete)
            {
                RemoveInstance(key);
            }
        }

        /// <summary>
        /// Drops every entry, including ones with no lifetime, along with their dynamics.
        /// </summary>
        public void Reset()
        {
            temporaryinstances.Clear();
            _temporaryInstances.Clear();
        }

        /// <summary>
        /// Creates the dynamics on first request and returns the same object afterwards. An unknown
        /// key throws.
        /// </summary>
        public InstanceDynamics GetDynamicControl(object key)
        {
            var inf = temporaryinstances[key];
            inf.dynamics = inf.dynamics ?? new InstanceDynamics(inf.gei);
            return inf.dynamics;
        }
    }
}
