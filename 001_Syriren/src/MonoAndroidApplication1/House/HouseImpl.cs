/*
 * Wraps the simulation app for an Android host. The object is created first with a context. When
 * the rendering surface appears, it starts the app's initialisation on a background task. After
 * that it forwards frame work, sprite-list building, drawing, touch, surface, wallpaper-offset and
 * focus calls to the app. The instance itself is the monitor: most calls that reach the app take
 * lock (this), so those calls are serialised with one another. Work and IsReady act only once the
 * init task has run to completion, and Work also retries location setup at intervals until a
 * location is valid.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DigitalDudeEditor;
using Google.Android.Vending.Licensing;
using Syriren;
using Syriren.Device;
using Syriren.Renderer.GraphicalEntities;
using Syriren.House;
using Syriren.OSSpecific;
using Syriren.Renderer;
using Syriren.Renderer.TexureAtlas;
using Syriren.Simulation;
using Syriren.Simulation.Databases;
using MonoAndroidApplication1.Renderer.Android;
using Playtomic;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalmeTia.Rendering;
using Logger = Playtomic.Logger;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using Vector4 = Microsoft.Xna.Framework.Vector4;
using MonoAndroidApplication1.Renderer;

namespace MonoAndroidApplication1.House
{
    class HouseImpl
    {
        private static String PREFS_NAME = "digiprefs";
        private static String PREFS_DBMODIFICATIONTIME = "modtime";
        
        static String DATA_PATH = "";

        /// <summary>
        /// Android context from the constructor; InitApp reads display metrics through it, and
        /// CheckLocation passes it to DeviceFeatures.Init.
        /// </summary>
        Context mCtx;
        
        /// <summary>
        /// Replaced by each UpdateEntities call and null until the first one, which is what
        /// GetSpriteLists then reports.
        /// </summary>
        RenderListFactory mSpriteFactory = null;

        private App mMyApp = null;

        /// <summary>
        /// Holds the last value passed to Work; it is assigned, not summed.
        /// </summary>
        private double mTotalTime = 0;

        public MonoAndroidApplication1.Renderer.Android.HouseRendererImpl Renderer
        {
            get;
            private set;
        }


        /// <summary>
        /// Counter that Lock and Unlock adjust under the monitor; Lock does not keep the monitor
        /// held between calls.
        /// </summary>
        private int mLockCount;

        /// <summary>
        /// Fed every motion event in ConvertTouch; its IsInProgress flag decides between pinch
        /// events and single-pointer events.
        /// </summary>
        private ScaleGestureDetector mScaleDetector;

        public DudeCamera Camera
        {
            get;
            private set;
        }


        /// <summary>
        /// Location retry state used by CheckLocation: attempts made so far, seconds since the last
        /// attempt, a cap on attempts, and the gap in seconds between attempts.
        /// </summary>
        int LocationInitAttempts;
        float CurrentLocationSeekTime;
        int LocationSeekCount = 10;
        float LocationSeekDelay = 30.0f;
        /// <summary>
        /// Background task running InitApp; null until the first OnSurfaceCreated, and the app
        /// counts as usable only once its status is RanToCompletion.
        /// </summary>
        private Task AppInit;
        /// <summary>
        /// True while a pinch continues across events, so only the first event of a pinch is
        /// reported as zoom.
        /// </summary>
        private bool zoominprogress;

        /// <summary>
        /// Retries DeviceFeatures.Init until a location is valid. With zero attempts it tries at
        /// once; later tries need more than LocationSeekDelay seconds of accumulated time, and it
        /// stops after LocationSeekCount tries. With the defaults and 0.5 s per call, the second
        /// try happens 61 calls after the first, when the total reaches 30.5 s.
        /// </summary>
        private void CheckLocation(float elapsedSeconds)
        {
            if(DeviceFeatures.LocationValid)
            {
                return;
            }
            if(this.LocationInitAttempts >= this.LocationSeekCount)
            {
                return;
            }
            this.CurrentLocationSeekTime += elapsedSeconds;
            if (this.CurrentLocationSeekTime > this.LocationSeekDelay || this.LocationInitAttempts == 0 )
            {
                DeviceFeatures.Init(this.mCtx);
                this.CurrentLocationSeekTime = 0.0f;
                this.LocationInitAttempts ++;
            }
        }

        /// <summary>
        /// Sets up only FileWrapper and the scale detector; the app itself is built later by
        /// InitApp. The FileWrapper settings are static, so they apply to every FileWrapper user in
        /// the process.
        /// </summary>
        public HouseImpl( Context ctx)
        {
            Utils.Log("HouseImpl ctor\n");

            this.mCtx = ctx;
            FileWrapper.UseSDCard(false);
            FileWrapper.WorkingDirectory = DATA_PATH;
            FileWrapper.Context = ctx;

            this.mScaleDetector = new ScaleGestureDetector(ctx, new ScaleGestureDetector.SimpleOnScaleGestureListener());
           
        }

        /// <summary>
        /// Runs on the AppInit task, outside the monitor. It builds the app around the renderer and
        /// sizes the virtual screen from the default display's pixel metrics, so a 1080×1920
        /// display gives Vector2(1080, 1920). It then initialises the app, builds the camera from
        /// the simulator's world properties and hands the camera back to the app.
        /// </summary>
        private void InitApp(IHouseRenderer renderer, bool isScreenSaver)
        {
            Utils.Log("HouseImpl InitApp\n");
            // The as-cast leaves Renderer null if the renderer is some other IHouseRenderer
            // implementation.
            this.Renderer = renderer as MonoAndroidApplication1.Renderer.Android.HouseRendererImpl;

            mMyApp = new Syriren.App(renderer);

            DisplayMetrics metrics = new DisplayMetrics();
            IWindowManager wm = this.mCtx.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            wm.DefaultDisplay.GetMetrics(metrics);
            Vector2 mVirtualScreenSize = new Vector2((metrics.WidthPixels), metrics.HeightPixels);
            
            mMyApp.Initialise( DATA_PATH, mVirtualScreenSize, isScreenSaver );

            Camera = new DudeCamera(mVirtualScreenSize, mMyApp.Simulator.Database.WorldProperties, false);
            this.mMyApp.Camera = Camera;
        }

        public void LoadData()
        {
        }

        /// <summary>
        /// Returns early until the init task has completed; if that task faults or is cancelled,
        /// its status never becomes RanToCompletion and Work keeps returning early.
        /// </summary>
        public void Work( double secondsElapsed )
        {
            if(this.AppInit == null || this.AppInit.Status != TaskStatus.RanToCompletion)
            {
                return;
            }
            // Location retries run outside the monitor; only the app's frame work is serialised
            // with the touch, surface and focus calls.
            this.CheckLocation((float) secondsElapsed);
            lock (this)
            {
                mTotalTime = secondsElapsed;
                mMyApp.Work(mTotalTime);
            }

        }

        public BmpImage GetTexture(string tx)
        {
            return this.mMyApp.Simulator.Database.GetTexture(tx);
        }
        /// <summary>
        /// Resolves the texture for an instance's current animation sequence. It returns the atlas
        /// image when the sequence uses an atlas, otherwise the sequence's own texture. It returns
        /// null when there is no sequence, the atlas is not found or no texture is named.
        /// </summary>
        private BmpImage GetTexture(GraphicalEntityInstance gei)
        {
            Database db = this.mMyApp.Simulator.Database;
            GraphicalEntity ge = db.GetGraphicalEntityByName(gei.GraphicalEntityName);
            GraphicalSequence gs = gei.Animator.Sequence;
            if(gs == null)
            {
                return null;
            }
            if(gs.IsUsingAtlas)
            {
                AtlasDatabase ad = db.GraphicsDatabase.Atlases;
                TextureAtlas at = ad.GetAtlas(gs.Atlas);
                if(at != null)
                {
                    return GetTexture( at.ImagePath);
                }
            }
            else if (gs.Texture != null)
            {
                return GetTexture(gs.Texture);
            }
            return null;
        }

        /// <summary>
        /// Handed to RenderListFactory as a delegate, so each builder gets the database, this
        /// texture resolver and the camera offset read at the moment the builder is created.
        /// </summary>
        private IPlatformSpriteBuilder CreateSpriteBuilder()
        {
            return new DroidSpriteBuilder(mMyApp.Simulator.Database, GetTexture, Camera.GetNormalisedOffset());
        }

        /// <summary>
        /// Builds a fresh factory on every call instead of reusing the previous one; the timer and
        /// profiler group measure only this build.
        /// </summary>
        public void UpdateEntities()
        {
            Syriren.Profiling.UpdateProfiler.Instance.PushGroup(Syriren.Profiling.Profiler.ProfileGroup.UpdateEntities);
            AlsTimer swatch = new AlsTimer();
            swatch.Start();
       
            mSpriteFactory = new RenderListFactory(this.CreateSpriteBuilder);
            mMyApp.BuildSpriteLists(mSpriteFactory);

            swatch.Stop("building sprites took ");
            Syriren.Profiling.UpdateProfiler.Instance.PopGroup();
        }

        public bool UpdateDraw(double timeelapsed)
        {
          return this.mMyApp.OnUpdateDraw(timeelapsed);
        }


        /// <summary>
        /// Returns null before the first UpdateEntities, so callers must handle that case.
        /// </summary>
        public IEnumerable<RenderListFactory.SpriteList> GetSpriteLists()
        {
            if(this.mSpriteFactory == null)
            {
                return null;
            }
            return this.mSpriteFactory.SpriteLists;
        }

        // Is animation ready to draw?
        public bool IsReady()
        {
            if(this.AppInit == null || this.AppInit.Status != TaskStatus.RanToCompletion)
            {
                return false;
            }
            return true;
        }

        public void Lock()
        {
            lock (this)
            {
                mLockCount++;
            }
        }

        public void Unlock()
        {
            lock (this)
            {
                mLockCount--;
            }
        }

        /// <summary>
        /// Always reports the event as handled. Conversion runs under the monitor because it reads
        /// and updates zoominprogress and reads the camera.
        /// </summary>
        internal bool OnTouchEvent(MotionEvent emotion)
        {
            TouchEvent astouchevent;
            lock (this)
            {
                astouchevent = this.ConvertTouch(emotion);
                this.mMyApp.onTouchEvent(astouchevent);
            }
            return true;
        }

        /// <summary>
        /// The scale detector sees every event first. During a pinch, the event carries the current
        /// finger span as both vector components. Its world form comes from TransformNormal, which
        /// ignores the camera's translation, so it stays a length. Otherwise the action picks down,
        /// up (also for Cancel) or move, other actions stay none, and the touch point is mapped
        /// into world space.
        /// </summary>
        private TouchEvent ConvertTouch(MotionEvent emotion)
        {
            TouchEvent.eventtype et = TouchEvent.eventtype.none;
            this.mScaleDetector.OnTouchEvent(emotion);

            TouchEvent astouchevent;
            if(this.mScaleDetector.IsInProgress)
            {
                // The first in-progress event of a pinch is zoom and later ones are scrollzoom;
                // any non-pinch event resets the flag.
                et = zoominprogress ? TouchEvent.eventtype.scrollzoom : TouchEvent.eventtype.zoom;
                zoominprogress = true;

                float spread  = this.mScaleDetector.CurrentSpan;
                Vector2 scaleSpan = new Vector2(spread, spread);
                Vector2 scaleSpanInWorldSpace = Vector2.TransformNormal(scaleSpan, this.mMyApp.Camera.ScreenToWorld);
                astouchevent = new TouchEvent(et, scaleSpan, scaleSpanInWorldSpace);
            }
            else
            {
                zoominprogress = false;
                switch (emotion.Action)
                {
                    case MotionEventActions.Down:
                        et = TouchEvent.eventtype.down;
                        break;
                    case MotionEventActions.Up:
                    case MotionEventActions.Cancel:
                        et = TouchEvent.eventtype.up;
                        break;
                    case MotionEventActions.Move:
                        et = TouchEvent.eventtype.move;
                        break;
                    default:
                        break;

                }
                Vector2 evec = new Vector2(emotion.GetX(), emotion.GetY());
                Vector2 touchInWorldSpace = this.Camera.TransformScreenToWorld(evec);
                astouchevent = new TouchEvent(et, evec, touchInWorldSpace);
            }
            return astouchevent;
        }

        internal void OnSurfaceChanged(int width, int height)
        {
            lock (this)
            {
                mMyApp.OnSurfaceChanged(width, height);
            }
        }

        internal void SetWallpaperOffset(float mOffset)
        {
            lock (this)
            {
                mMyApp.SetWallPaperOffset(mOffset);
            }
        }

        /// <summary>
        /// Points the renderer back at this object on every call but starts the init task only
        /// once; the lock keeps two racing calls from both seeing AppInit as null.
        /// </summary>
        public void OnSurfaceCreated(HouseRendererImpl mAndroidRendererImpl)
        {
            lock (this)
            {
                mAndroidRendererImpl.RendererResourceAccessor = this;
                if (AppInit == null)
                {
                    // The renderer's RunningAsWallpaper flag becomes InitApp's isScreenSaver
                    // argument.
                    AppInit = new Task(() => InitApp(mAndroidRendererImpl, mAndroidRendererImpl.RunningAsWallpaper));
                    AppInit.Start();
                }
            }
        }

        /// <summary>
        /// Skips the app call when InitApp has not yet created the app.
        /// </summary>
        public void Shutdown()
        {
            lock (this)
            {
                if (this.mMyApp != null)
                    this.mMyApp.Shutdown();
            }
        }

        public void OnGainFocus()
        {
            lock (this)
            {
                this.mMyApp.OnGainFocus();
            }
        }

        public void OnLostFocus()
        {
            lock (this)
            {
                this.mMyApp.OnLostFocus();
            }
        }
    }
}
