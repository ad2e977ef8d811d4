// Stand-in for the analytics service (Playtomic) the game reports its metrics to. No server exists
// here, so each metric is written to the log, one line per metric.
namespace Playtomic
{
	public static class Logger
	{
		public static void CustomMetric(string name, string group, bool unique)
		{
			Android.Util.Log.Info("Analytics", "metric " + name + Describe(group, unique));
		}

		public static void RangedMetric(string name, string group, int value, bool unique)
		{
			Android.Util.Log.Info("Analytics", "metric " + name + " = " + value + Describe(group, unique));
		}

		static string Describe(string group, bool unique)
		{
			return (group == null ? "" : " [" + group + "]") + (unique ? " (unique)" : "");
		}
	}
}
