/*
 * Hands the game's metrics to the analytics service: a named event, optionally in a group and
 * counted once per player, or a named value within a group.
 */
namespace Syriren.Analytics
{
    public static class Analytics
    {
        public static void SendMetric(string name, string group = null, bool unique = false)
        {
            global::Playtomic.Logger.CustomMetric(name, group, unique);
        }

        public static void SendRangedMetric(string name, string group, int value, bool unique)
        {
            global::Playtomic.Logger.RangedMetric(name, group, value, unique);
        }
    }
}
