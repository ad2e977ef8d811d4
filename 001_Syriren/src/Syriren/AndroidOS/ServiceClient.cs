/*
 * Wraps one HouseImpl built from the Android context at construction; LockSimulation hands it out,
 * disconnect shuts it down, and connect and UnlockSimulation do nothing.
 */
namespace Syriren.AndroidOS
{
	using Android.Content;

	using MonoAndroidApplication1.House;


	internal class ServiceClient
	{
		#region Constructors and Destructors

		public ServiceClient(Context ctx)
		{
			mCtx = ctx;
			mHimpl = new HouseImpl(mCtx);
		}
		#endregion

		#region Public Methods

		public void connect()
		{

		}

		public void disconnect()
		{
			mHimpl.Shutdown();
		}

		public HouseImpl LockSimulation()
		{
			return mHimpl;
		}

		public void UnlockSimulation()
		{
		}
		#endregion

		#region Fields

		private HouseImpl mHimpl;
		private Context mCtx;
		#endregion

	}

}
