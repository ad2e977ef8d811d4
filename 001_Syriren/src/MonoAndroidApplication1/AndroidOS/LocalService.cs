using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.OS;
using Syriren;
using MonoAndroidApplication1.House;


namespace MonoAndroidApplication1.AndroidOS
{
    [Service(Label = "@string/local_service_started")]
    class LocalService : Service
    {
        private NotificationManager mNM;
        private int NOTIFICATION = Resource.String.local_service_started;

        /**
         * Class for clients to access.  Because we know this service always
         * runs in the same process as its clients, we don't need to deal with
         * IPC.
         */
        public class LocalBinder : Binder
        {
            LocalService _outer;
            public LocalBinder(LocalService outer)
            {
                Utils.Log("LocalBinder ctor\n");
                _outer = outer;
            }
            public LocalService GetService()
            {
                return _outer;
            }
        }

        HouseImpl mHimpl;
        IBinder mBinder;

        public override void OnCreate()
        {
            Utils.Log("LocalService oncreate\n");
            mBinder = new LocalBinder(this);

            mHimpl = new HouseImpl(this);


            mNM = (NotificationManager)GetSystemService(NotificationService);
        }

        public override void OnDestroy()
        {
            // Cancel the persistent notification.
            mNM.Cancel(NOTIFICATION);

            if(mHimpl != null)
            {
            mHimpl.Shutdown();
            }
            
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
                Utils.Info("LocalService", "Recieved start id " + startId + ": " + intent);
            // We want this service to continue running until it is explicitly
                // stopped, so return sticky.
    
            return StartCommandResult.Sticky;
        }

        public override IBinder OnBind(Intent arg0)
        {
            return mBinder;
        }

        public HouseImpl LockSimulation()
        {
            mHimpl.Lock();
            return mHimpl;
        }

        public void UnlockSimulation()
        {
            mHimpl.Unlock();
        }
    }
}
