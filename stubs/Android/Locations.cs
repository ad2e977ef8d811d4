// Stand-in for Android.Locations: the location manager answers the last known location that the
// host set in HostEnvironment.LastKnownLocation (none by default), as a phone without a fix would.
using Android.OS;

namespace Android.Locations
{
	public class Location : Java.Lang.Object
	{
		public Location(string provider)
		{
		}

		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public enum Availability
	{
	}

	public interface ILocationListener : Android.Runtime.IJavaObject
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Bundle extras);
	}

	public class LocationManager : Java.Lang.Object
	{
		public Location GetLastKnownLocation(string provider)
		{
			return HostEnvironment.LastKnownLocation;
		}
	}
}
