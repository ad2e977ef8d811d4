/*
 * Shared helpers: logging to the platform log, a deep copy, and small maths.
 */
using System.IO;
using System.Runtime.Serialization;
using Microsoft.Xna.Framework;

namespace Syriren
{
    public static class Utils
    {
        const string Tag = "Syriren";

        public static void Log(string msg)
        {
            Log(Tag, msg);
        }

        public static void Log(string tag, string msg)
        {
            Android.Util.Log.Debug(tag, (msg ?? "").TrimEnd('\n'));
        }

        public static void Info(string tag, string msg)
        {
            Android.Util.Log.Info(tag, (msg ?? "").TrimEnd('\n'));
        }

        /// <summary>
        /// Deep copy through a serializer round trip of the object's own type, so a derived
        /// object passed as its base type keeps its type.
        /// </summary>
        public static T Clone<T>(T source)
        {
            if (source == null)
                return source;

            var serializer = new DataContractSerializer(source.GetType(), new DataContractSerializerSettings { PreserveObjectReferences = true });
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, source);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        public static bool IsWithinRect(Vector2 p, Vector2 min, Vector2 max)
        {
            return p.X >= min.X && p.X <= max.X && p.Y >= min.Y && p.Y <= max.Y;
        }

        /// <summary>
        /// Rounds up to the next multiple, e.g. RoundUp(501, 50) is 550.
        /// </summary>
        public static int RoundUp(float value, int multiple)
        {
            return (int)System.Math.Ceiling(value / multiple) * multiple;
        }

        public static void Swap<T>(ref T a, ref T b)
        {
            T temp = a;
            a = b;
            b = temp;
        }
    }
}
