/*
 * Carries one touch input: its kind and where it happened, both on the device screen and in world
 * space, with all values fixed at construction.
 */
using Microsoft.Xna.Framework;

namespace Syriren
{
	public class TouchEvent
	{
		public enum eventtype
		{
			none,
			down,
			move,
			up,
			zoomdown,
			zoomup,
			zoom,
			scrollzoom,
		}

		public TouchEvent(eventtype type, Vector2 devicepos, Vector2 worldpos)
		{
			EventType = type;
			vDevicePosition = devicepos;
			vWorldPosition = worldpos;
		}

		public eventtype EventType
		{
			get; private set;
		}

		public Vector2 vDevicePosition
		{
			get;
			private set;
		}

		public Vector2 vWorldPosition
		{
			get;
			private set;
		}
	}
}
