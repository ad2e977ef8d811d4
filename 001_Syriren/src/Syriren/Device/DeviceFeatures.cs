/*
 * Reads a device location once. Init asks the LocationManager for the last known fix from the
 * passive provider, then from the network provider, and keeps the first non-null result. A
 * provider that throws is logged and the next one is tried. LocationValid is false when neither
 * provider gives a fix, and Latitude and Longitude are set only when one does.
 */
using System;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Java.Lang;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Microsoft.Xna.Framework;


namespace Syriren.Device
{
	public static class DeviceFeatures
	{
		private static MyLocation mhc_LocationListener;
		
		public static void Init (Context ctx) 
		{            
			Location loc = null;
			
			mhc_LocationListener = new MyLocation();
			LocationManager lm = ctx.GetSystemService (Context.LocationService).JavaCast<LocationManager>();

			// The array order sets the preference: network is asked only when passive returns null
			// or throws.
			string[] matching_providers = {"passive", "network"};
			foreach (string provider in matching_providers)
			{
				try
				{
					loc = lm.GetLastKnownLocation(provider);
					if (loc != null)
					{
						Utils.Log("Found provider " + provider);
						break;
					}
					else
					{
						Utils.Log("Provider " + provider + " FAIL.");
					}
				}
				catch (System.Exception e)
				{
					Utils.Log(e.Message);
				}
			}
			if (loc == null)
			{
				LocationValid = false;
			}
			else
			{
				Latitude = loc.Latitude;
				Longitude = loc.Longitude;
				LocationValid = true;
			}
			
		}
		
        public static bool LocationValid
		{
			private set;
			get;
		}
        
		public static double Latitude
		{
			private set;
			get;
		}
        
		public static double Longitude
		{
			private set;
			get;
		}
		
		/// <summary>
		/// Overwrites Latitude and Longitude on each update, without changing LocationValid.
		/// </summary>
		class MyLocation : Java.Lang.Object, ILocationListener
		{
			#region ILocationListener Members
			
			public void OnLocationChanged(Location location)
			{
				Latitude = location.Latitude;
				Longitude = location.Longitude;
			}
			
			public void OnProviderDisabled(string provider)
			{
			}
			
			public void OnProviderEnabled(string provider)
			{
			}
			
			public void OnStatusChanged(string provider, Availability status,
			                            Bundle extras)
			{
			}
			
			#endregion
		}
	}
}
