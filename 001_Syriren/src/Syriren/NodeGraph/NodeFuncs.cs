/*
 * Supplies the functions and shared values that node graphs can call: arithmetic helpers, frame
 * timing and sun position, entity lookup by name, and a table of entity instances by context name.
 * The timing, sun and database values can be set from anywhere but read only inside this class, so
 * graphs see them only through the accessor methods. The host sets them before graphs evaluate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syriren.Renderer.GraphicalEntities;
using Syriren.Simulation.Activities;
using Microsoft.Xna.Framework;
using Syriren.Simulation.Databases;


namespace Syriren.NodeGraph
{
    /// <summary>
    /// Available to all nodes created
    /// </summary>
    static class NodeFuncs
    {
        public static float Add(float A, float B)                                                           { return A + B; }
        public static float Subtract(float A, float B)                                                      { return A - B; }
        public static float Multiply(float A, float B)                                                      { return A * B; }
        public static float Divide(float A, float B)                                                        { return A / B; }
        /// <summary>
        /// Applies Max first, then Min as a floor: Clamp(5, 0, 3) gives 3, and when Min exceeds Max
        /// the result is Min.
        /// </summary>
        public static float Clamp(float Value, float Min, float Max)                                        { return Math.Max(Math.Min(Max, Value), Min); }

        public static float Cos(float A)                                                                    { return (float)Math.Cos(A); }
        public static float Sin(float A)                                                                    { return (float)Math.Sin(A); }

        public static float Max(float A, float B)                                                          { return Math.Max(A, B); }
        public static float Min(float A, float B)                                                          { return Math.Min(A, B); }
        public static float Abs(float A)                                                                    { return Math.Abs(A); }
        /// <summary>
        /// Uses the IEEE remainder, which rounds the quotient to the nearest integer, so the result
        /// can be negative: Mod(5, 3) is 5 - 3*2 = -1, where the % operator gives 2.
        /// </summary>
        public static float Mod(float A, float B)                                                           { return (float)Math.IEEERemainder(A, B); }

        /// <summary>
        /// Graph variables that are used interally
        /// </summary>
        public static float FrameTime()                                                                     { return ElapsedFrameTime; }
        public static float TotalFrameTime()                                                                { return TotalTime; }

        public static float SunPosition()                                                                   { return SunPos; }
        public static Database Database { private get; set; }
        /// <summary>
        /// Set by the host each frame; graphs read it only through FrameTime.
        /// </summary>
        public static float ElapsedFrameTime { private get; set; }
        public static float TotalTime { private get; set; }
        public static float SunPos  { private get; set; }

        /// <summary>
        /// Returns the named instance's runtime location, or Vector2.Zero when no instance has that
        /// name; Database must be set first.
        /// </summary>
        internal static Vector2 GetPosition(string instancename)
        {
            GraphicalEntityInstance gei = Database.GetGraphicalEntityInstanceByName(instancename);

            if (gei == null)
            {
                return Vector2.Zero;
            }

            return gei.RuntimeLocation;
        }


        /// <summary>
        /// Keyed by context name. SineWaveAccumulator reads the "this" entry, so that entry must
        /// hold the entity being evaluated.
        /// </summary>
        public static Dictionary<string, GraphicalEntityInstance> Contexts = new Dictionary<string, GraphicalEntityInstance>();
    }
}
