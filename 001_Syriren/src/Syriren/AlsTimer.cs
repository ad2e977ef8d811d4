/*
 * Pairs a Stopwatch field with a Start call and a Stop call that takes a text label.
 */
using System.Diagnostics;

namespace Syriren
{
	public class AlsTimer
	{
		private Stopwatch stopwatch = new Stopwatch();

		public void Start()
		{
		}

		public void Stop(string strlabel)
		{
		}
	}
}
