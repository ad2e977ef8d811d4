/*
 * Drives an Android GL ES 1.x view or live wallpaper for a simulation reached through a service
 * connection. A Handler loop steps the simulation about 30 times a second, while GL render
 * callbacks draw its sprite lists. Both paths, and the touch, focus and offset calls, reach the
 * simulation only through GetHouseImpl under lock(this); that method also hands the renderer to
 * the simulation and waits until it reports ready. Each frame, sprites from every camera list are
 * packed into one of two alternating batchers as runs that share texture and blend state, then
 * replayed camera by camera. Initialise must run before any call that reaches the simulation,
 * because it creates the service connection they all use.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Opengl;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syriren;
using Syriren.AndroidOS;
using Syriren.House;
using Syriren.Profiling;
using Syriren.Renderer;
using Syriren.Renderer.Android;
using Javax.Microedition.Khronos.Egl;
using Javax.Microedition.Khronos.Opengles;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.Renderer;
using MonoAndroidApplication1.Renderer.Android;
using OpenTK.Graphics.ES11;
using GL = Android.Opengl.GLES10;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Color = Android.Graphics.Color;

namespace MonoAndroidApplication1.AndroidOS
{
    internal class SceneRenderGL : Java.Lang.Object, Syriren.House.IHouseScene, GLSurfaceView.IRenderer
    {
        public bool RunningAsWallpaper { get; private set; }
        public IRequestRender RenderRequester { get; private set; }

        /// <summary>
        /// Surface size from OnSurfaceChanged. It is static, so all instances share it. SetScissor
        /// reads it to flip y, and GetHouseImpl replays it to the simulation once the simulation is
        /// ready.
        /// </summary>
        private static int _mWidth = 0;
        private static int _mHeight = 0;

        /// <summary>
        /// Returns the stored offset. The dude-camera path of RenderSpriteList overwrites it with
        /// the camera's vOffset, so after a frame this can differ from the value last given to
        /// SetOffset.
        /// </summary>
        public Vector2 getOffset()
        {
            return this.mOffset;
        }

        private static float[] AsArray(Vector2 v) { return new float[] { v.X, v.Y }; }
        /// <summary>
        /// Only X is stored. Returns false when the simulation is not ready yet; the stored X is
        /// handed on later by GetHouseImpl when readiness first turns true, so the value is not
        /// lost.
        /// </summary>
        public bool SetOffset(float mOffset)
        {
            lock (this)
            {
                this.mOffset.X = mOffset;
                var housei = this.GetHouseImpl();
                if (housei != null)
                {
                    housei.SetWallpaperOffset(mOffset);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Used only by the cache path (RenderWithCache and ClearCache); the per-frame draw in
        /// drawEntitiesGL goes through the batchers instead.
        /// </summary>
        private SpriteBatchCache _spriteCache = new SpriteBatchCache();

        private Vector2 mOffset;
        private long mLastTime;
        private Handler mHandler = new Handler();
        private static int mSimFPS=30;
        /// <summary>
        /// Static scratch arrays. mproj is refilled by ToFloatArray before each projection load, so
        /// concurrent instances would share it.
        /// </summary>
        private static float[] m = new float[16];
        private static float[] mproj = new float[16];
        private float Zoom = 1;
        /// <summary>
        /// 1000 / 30 = 33 ms target period between simulation steps, before subtracting the time
        /// the step itself took.
        /// </summary>
        private int mSimThreadSleepTime = 1000 / mSimFPS;
        /// <summary>
        /// Replaced in OnSurfaceChanged: (64, 40) with offset (0, -6) when width exceeds height,
        /// otherwise (30, 48) with offset (0, -8).
        /// </summary>
        private Vector2 mVirtualDeviceSize = new Vector2(30, 48);
        private Vector2 mVirtualDeviceOffset = new Vector2(0, -8);
        private int smoothFrames = 10;
        private string mStatus = "";
        private int mDebugTextTextureID = -1;
        Context mCtx;
        bool mTexturesLoaded;
        bool mForceTextureLoad;
        private Stopwatch processtime = new Stopwatch();
        private double davg;
        private int county;
        /// <summary>
        /// Two batchers used alternately; mBatch names the one being filled this frame and
        /// SwapBatcher moves to the other after drawing.
        /// </summary>
        private AlsBatcher[] _batchers = new AlsBatcher[2];
        private bool bTimeInitialised;
        private MonoAndroidApplication1.Renderer.Android.HouseRendererImpl mAndroidRendererImpl;
        private ServiceClient mServiceConnection;
        private long _lastdrawtime=-1;
        private int mCounter;
        private Action mProcessSim;
        private Java.Lang.Runnable mSimulationProcess;
        private bool mVisible;
        private bool mGLCreated;
        private GLSprite mSprite;
        private int _batcherInUse;
        private bool bInDraw;
        private readonly Vector2 _halfVector = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// True until a frame finds sprite lists; while true, drawEntitiesGL draws only the splash.
        /// </summary>
        private bool bDrawSplash = true;
        private BmpImage SplashImage=new BmpImage();
        private BmpImage FailImage = new BmpImage();
        private Matrix proj = Matrix.Identity;
        /// <summary>
        /// Set once the renderer implementation has been handed to the simulation; GetHouseImpl
        /// returns null on that handing-over call.
        /// </summary>
        private bool mHouseInitPhase1;
        /// <summary>
        /// Last IsReady result. GetHouseImpl compares it with the new result to detect the moment
        /// the simulation becomes ready.
        /// </summary>
        private bool mHouseInit;
        /// <summary>
        /// Only the managed-dispose path disconnects the service; a finalizer-driven call just
        /// logs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Syriren.Utils.Log(string.Format("SceneRenderGL Dispose {0}\n", disposing));
            if (disposing)
            {
                Shutdown();
            }
        }

        /// <summary>
        /// Takes the same lock as the simulation and draw paths, so disconnecting cannot interleave
        /// with a frame or a simulation step.
        /// </summary>
        public void Shutdown()
        {
            lock (this)
            {
                mServiceConnection.disconnect();
            }
        }

        /// <summary>
        /// Wraps processSim in a Java Runnable once, so the same instance can be posted to and
        /// removed from mHandler by identity.
        /// </summary>
        public SceneRenderGL(Context ctx, IRequestRender renderrequest, bool runningAsWallpaper)
        {
            Syriren.Utils.Log("SceneRenderGL ctor\n");
            AndroidUtils.Context = ctx;
            mCtx = ctx;
            RunningAsWallpaper = runningAsWallpaper;

            mGLCreated = false;
            mVisible = false;
            this.RenderRequester = renderrequest;
                        
            mProcessSim = new Action(() => processSim());
            mSimulationProcess = new Java.Lang.Runnable(mProcessSim);
        }

        /// <summary>
        /// Must run before Enable, OnSurfaceCreated or any call that ends in GetHouseImpl, since
        /// those dereference mServiceConnection.
        /// </summary>
        public void Initialise()
        {
            lock (this)
            {
                Syriren.Utils.Log("SceneRenderGL init\n");
                mServiceConnection = new ServiceClient(mCtx);
                mServiceConnection.connect();
            }
        }

        /// <summary>
        /// The view resumes: the sound stopped on Disable goes on before the simulation (and its music
        /// scheduler) runs again.
        /// </summary>
        public void Enable()
        {
            this.mVisible = true;
            this.OnGainFocus();
            this.EnableSim();
        }

        /// <summary>
        /// Clearing mVisible first makes DisableSim's check pass, so the pending simulation
        /// callback is removed, and a processSim already running will not repost itself.
        /// </summary>
        public void Disable()
        {
            this.mVisible = false;
            this.DisableSim();
            this.OnLostFocus();
        }

        /// <summary>
        /// Starts the loop only when both the view is visible and the GL surface exists. Enable and
        /// OnSurfaceCreated both call this, so the loop starts on whichever of the two happens
        /// last.
        /// </summary>
        private void EnableSim()
        {
            if (!this.mVisible || !this.mGLCreated)
            {
                return;
            }

            lock (this)
            {
                this.mVisible = true;
                this.processSim();
            }
        }

        private void DisableSim()
        {
            if (!this.mVisible || !this.mGLCreated)
            {
                this.mHandler.RemoveCallbacks(this.mSimulationProcess);
            }
        }

        /// <summary>
        /// One simulation step, then it reschedules itself on mHandler while visible. The elapsed
        /// wall time since the last step is passed to Work in seconds.
        /// </summary>
        private void processSim()
        {
            this.processtime.Restart();

            UpdateProfiler.Instance.BeginFrame();

            long t = SystemClock.ElapsedRealtime();
            // The first step after construction sees a zero delta rather than time since boot.
            if (!this.bTimeInitialised)
            {
                mLastTime = t;
                bTimeInitialised = true;
            }

            long tdelta = t - mLastTime;
            // Guards against a clock step backwards making Work run with negative time.
            if (tdelta < 0)
            {
                tdelta = 0;
            }

            // The LockSim group measures only the wait for the lock; it is popped as soon as the
            // lock is held.
            UpdateProfiler.Instance.PushGroup(Syriren.Profiling.Profiler.ProfileGroup.LockSim);
            lock (this)
            {
                UpdateProfiler.Instance.PopGroup();
                var housei = this.GetHouseImpl();
                if (housei !=null )
                {
                    housei.Work(tdelta * 0.001);
                    housei.UpdateEntities();
                }
            }
            mLastTime = t;

            UpdateProfiler.Instance.EndFrame();

            // Removing first keeps at most one pending callback, even when EnableSim calls
            // processSim while a post is already queued.
            this.mHandler.RemoveCallbacks(this.mSimulationProcess);
            if (this.mVisible)
            {
                long finMillis = this.processtime.ElapsedMilliseconds;
                // Subtracts the step's own cost from the 33 ms period. A 10 ms step waits 23 ms; a
                // 40 ms step gives -7, clamped to 1 so the next post is never immediate or
                // negative.
                long delayMillis = Math.Max(this.mSimThreadSleepTime - finMillis, 1);
                mHandler.PostDelayed(this.mSimulationProcess, delayMillis);
            }
        }

        public bool OnTouchEvent(MotionEvent emotion)
        {
            lock (this)
            {
                var housei = this.GetHouseImpl();
                if (housei != null)
                {
                    return housei.OnTouchEvent(emotion);
                }

                return false;
            }
        }

        /// <summary>
        /// Cycles 0, 1, 0, ... over the two batchers.
        /// </summary>
        private void SwapBatcher()
        {
            _batcherInUse++;
            _batcherInUse %= _batchers.Length;
        }

        private AlsBatcher mBatch { get { return _batchers[_batcherInUse]; } }

        /// <summary>
        /// Draws the splash on a full-width band of the screen using fixed-function matrices,
        /// loading its texture on first use. ratio ends up width / height; for 1080 x 1920 it is
        /// 0.5625, so the y scale is 0.28125 and the y shift is -0.140625.
        /// </summary>
        private void DrawSplash()
        {
            this.mSprite.SetStates();
            if (SplashImage.getTextureID()==BmpImage.Notloaded)
            {
                SplashImage.LoadImage(Resource.Drawable.SplashPoT, this.mCtx);
                SplashImage.CreateGLTexture();
            }
            var displaymetrics = new DisplayMetrics();
            var win = mCtx.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            win.DefaultDisplay.GetMetrics(displaymetrics);

            float ratio=(float)displaymetrics.HeightPixels/(float)displaymetrics.WidthPixels;
            ratio =1/ ratio; 
            Android.Opengl.GLES10.GlMatrixMode(Android.Opengl.GLES10.GlProjection);
            Android.Opengl.GLES10.GlLoadIdentity();
            Android.Opengl.GLES10.GlMatrixMode(Android.Opengl.GLES10.GlModelview);
            Android.Opengl.GLES10.GlLoadIdentity();

            // x maps 0..1 to -1..1. The y shift is minus half the y scale, so a 0..1 quad is
            // centred vertically on the origin.
            Android.Opengl.GLES10.GlTranslatef(-1.0f, -0.25f * ratio, 0);
            Android.Opengl.GLES10.GlScalef(2f, 0.5f * ratio, 1.0f);
            
            Android.Opengl.GLES10.GlBindTexture(Android.Opengl.GLES10.GlTexture2d, SplashImage.GetTextureID());
            Android.Opengl.GLES10.GlColor4f(1, 1, 1, 1);
            this.mSprite.draw();
            this.mSprite.UnsetStates();
        }

        /// <summary>
        /// Same layout as DrawSplash, with the failure image shown when AndroidUtils.AppFail is
        /// set.
        /// </summary>
        private void DrawFail()
        {
            this.mSprite.SetStates();
             if (FailImage.getTextureID()==BmpImage.Notloaded)
            {
                FailImage.LoadImage(Resource.Drawable.FailPoT, this.mCtx);
                FailImage.CreateGLTexture();
            }

            var displaymetrics = new DisplayMetrics();
            var win = mCtx.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            win.DefaultDisplay.GetMetrics(displaymetrics);

            float ratio = (float)displaymetrics.HeightPixels / (float)displaymetrics.WidthPixels;
            ratio = 1 / ratio;
            Android.Opengl.GLES10.GlMatrixMode(Android.Opengl.GLES10.GlProjection);
            Android.Opengl.GLES10.GlLoadIdentity();
            Android.Opengl.GLES10.GlMatrixMode(Android.Opengl.GLES10.GlModelview);
            Android.Opengl.GLES10.GlLoadIdentity();

            Android.Opengl.GLES10.GlTranslatef(-1f, -0.25f * ratio, 0);
            Android.Opengl.GLES10.GlScalef(2f, 0.5f * ratio, 1.0f);
            Android.Opengl.GLES10.GlBindTexture(Android.Opengl.GLES10.GlTexture2d, FailImage.GetTextureID());

            Android.Opengl.GLES10.GlColor4f(1, 1, 1, 1);
            this.mSprite.draw();
            this.mSprite.UnsetStates();
        }

        /// <summary>
        /// GL-thread callback. It measures real time since the previous frame, with 0 on the first
        /// frame, and draws with that delta in milliseconds.
        /// </summary>
        public void OnDrawFrame(IGL10 gl)
        {
            this.bInDraw = true;

            DrawProfiler.Instance.BeginFrame();
            DrawProfiler.Instance.PushGroup(Syriren.Profiling.Profiler.ProfileGroup.Renderer);

            long t = SystemClock.ElapsedRealtime();
            if (_lastdrawtime < 0)
            {
                _lastdrawtime = t;
            }

            long tdelta=t-_lastdrawtime;
            drawEntitiesGL(tdelta);
            _lastdrawtime = t;

            DrawProfiler.Instance.PopGroup();
            DrawProfiler.Instance.EndFrame();
            this.bInDraw = false;
        }

        private AlsTimer t = new AlsTimer();
        /// <summary>
        /// Updates the simulation's draw state under the lock, then decides what to draw. The
        /// splash is drawn until lists appear, the fail image if flagged, nothing if lists are
        /// missing, otherwise the full sprite pass. Only the full pass swaps batchers.
        /// </summary>
        private void drawEntitiesGL(double timedelta)
        {
            IEnumerable<Syriren.Renderer.RenderListFactory.SpriteList> spritelists=null;
            var vWorldDims = Vector2.Zero;

            AlsTimer tsimlock= new AlsTimer();
            tsimlock.Start();
            DrawProfiler.Instance.PushGroup(Profiler.ProfileGroup.LockRenderer);
            lock (this)
            {
                DrawProfiler.Instance.PopGroup();
                DrawProfiler.Instance.PushGroup(Profiler.ProfileGroup.Renderer_LoadTextures);
                // LoadTextures takes lock(this) again; Monitor locks are reentrant, so this nested
                // entry does not block.
                LoadTextures();
                DrawProfiler.Instance.PopGroup();
                var housei = this.GetHouseImpl();
                if (housei!=null)
                {
                    t.Start();

                    housei.UpdateDraw(timedelta * 0.001);
                    spritelists= housei.GetSpriteLists();
                    if (spritelists != null)
                    {
                        // Camera details are refreshed while still under the lock, before the
                        // geometry pass outside it reads them.
                        foreach(var splist in spritelists)
                        {
                            var builder = splist.PlatformBuilder as DroidSpriteBuilder;
                            var camera = builder.GetCameraDetails();
                            camera.Update();
                        }
                    }

                    vWorldDims = housei.Camera.WorldDimensions;

                    t.Stop("updatedraw");
                }
                this.mServiceConnection.UnlockSimulation();
            }

            if (bDrawSplash)
            {
                ClearTarget();

                DrawSplash();

                // The frame that first finds sprite lists still shows the splash; the scene
                // appears from the next frame.
                bDrawSplash = spritelists == null;
                return;
            }

            if (AndroidUtils.AppFail)
            {
                ClearTarget();
                DrawFail();

                return;
            }

            if (spritelists==null)
            {
                return;
            }


            ClearTarget();

            FlushGL();

            // Camera changes are rebuilt every frame. Each sprite list adds one CameraChange with
            // its own StateChangeManager, so runs are grouped per camera.
            BatchManager.Clear();
            DrawProfiler.Instance.PushGroup(Profiler.ProfileGroup.BuildSpriteGeometry);
            mBatch.Begin();
            foreach (var rawsplist in spritelists)
            {
                var builder = rawsplist.PlatformBuilder as DroidSpriteBuilder;
                var camera=builder.GetCameraDetails();

                var cameraChange = BatchManager.Next(camera);  

                // Dude cameras take the overload that applies parallax and culls off-screen
                // sprites by x, using the world dimensions read under the lock.
                if (camera.isDudeCam)
                {
                    RenderSpriteList(cameraChange.statemanager, camera, builder.m_Sprites, vWorldDims);
                }
                else
                {
                    RenderSpriteList(cameraChange.statemanager, camera, builder.m_Sprites);
                }
            }
            DrawProfiler.Instance.PopGroup();
            DrawProfiler.Instance.PushGroup(Profiler.ProfileGroup.RenderGeometry);
            // Geometry for all cameras sits in one batcher. RenderBatchList then replays each
            // camera's runs by index range into it.
            RenderBatchList();
            mBatch.EndBatchBuild();
            DrawProfiler.Instance.PopGroup();

            tsimlock.Stop("draw took");

            SwapBatcher();
        }

        private void ClearCache(object listId)
        {
            this._spriteCache.RemoveSpriteList(listId);
        }

        /// <summary>
        /// Builds the cache for listId only when it has no batches, then draws what the cache
        /// holds.
        /// </summary>
        private void RenderWithCache(object listId, DroidSpriteBuilder.CameraDetail cam, ArrayContainer<Sprite2D> mSprites, Vector2 vWorldDims )
        {
            var batches = this._spriteCache.FindBatches(listId);

            if (batches == null || !batches.Any())
            {
                this.BuildCache(listId, cam, mSprites, vWorldDims);
                batches = this._spriteCache.FindBatches(listId);
            }

            this.RenderCache(cam, batches);
        }

        /// <summary>
        /// The camera box measures y from the top, while GL scissor measures from the bottom-left.
        /// With height 800, a box at y 100 of height 200 gives y = 800 - 100 - 200 = 500.
        /// </summary>
        private static void SetScissor(DroidSpriteBuilder.CameraDetail camera)
        {
            DigitalDudeEditor.Box r = camera.scissor;
            OpenTK.Graphics.ES11.GL.Scissor((int)r.vPos.X, _mHeight - (int)r.vPos.Y - (int)r.vSize.Y,
                (int)r.vSize.X, (int)r.vSize.Y);
        }

        private static void SetViewport(DroidSpriteBuilder.CameraDetail camera)
        {
            DigitalDudeEditor.Box r = camera.viewport;
            OpenTK.Graphics.ES11.GL.Viewport((int) r.vPos.X, (int) r.vPos.Y, (int) r.vSize.X, (int) r.vSize.Y);
            SetScissor(camera);
        }

        /// <summary>
        /// Clears to white with zero alpha, along with the depth buffer.
        /// </summary>
        private static void ClearTarget()
        {
            OpenTK.Graphics.ES11.GL.ClearColor(1.0f, 1.0f, 1.0f, 0.0f);
            OpenTK.Graphics.ES11.GL.Clear((uint)(All.ColorBufferBit | All.DepthBufferBit));
        }

        private static void FlushGL()
        {
            OpenTK.Graphics.ES11.GL.Flush();
        }

        private void BuildCache(object key, IEnumerable<Sprite2D> sprites)
        {
        }

        private void BuildCache(object key, DroidSpriteBuilder.CameraDetail camera, ArrayContainer<Sprite2D> sprites,
            Vector2 vWorldDims)
        {
        }
        /// <summary>
        /// Binds the sprite's texture and uses its U and V as the wrap modes, cast straight to GL
        /// enum values.
        /// </summary>
        private void PrepGL(Sprite2D spr)
        {
            OpenTK.Graphics.ES11.GL.BindTexture(OpenTK.Graphics.ES11.All.Texture2D, spr.textureID);
            OpenTK.Graphics.ES11.GL.TexParameter(OpenTK.Graphics.ES11.All.Texture2D, OpenTK.Graphics.ES11.All.TextureWrapS, (int)spr.U);
            OpenTK.Graphics.ES11.GL.TexParameter(OpenTK.Graphics.ES11.All.Texture2D, OpenTK.Graphics.ES11.All.TextureWrapT, (int)spr.V);
            SetBlendState(spr);
        }



        /// <summary>
        /// Loads the camera projection once, then sets each cached batch's texture and blend from
        /// its first sprite before drawing its geometry.
        /// </summary>
        private void RenderCache(DroidSpriteBuilder.CameraDetail cam, IEnumerable<SpriteBatch> cache)
        {
            PrepGL(cam);

            foreach (var c in cache)
            {
                this.PrepGL(c.StartSprite);

                c.Geometry.SetStates();
                c.Geometry.Draw();
                c.Geometry.UnsetStates();
            }
        }

        /// <summary>
        /// One camera's entry for a frame: Set loads its projection, viewport and scissor, and
        /// statemanager holds the runs of sprites drawn through it.
        /// </summary>
        private class CameraChange
        {
            public DroidSpriteBuilder.CameraDetail cam;

            public void Set()
            {
                PrepGL(cam);
                SetViewport(cam);
            }

            public StateChangeManager statemanager = new StateChangeManager();
        }
        private class DrawBatchManager
        {
            readonly ArrayContainer<CameraChange> _camerachanges = new ArrayContainer<CameraChange>(5);

            /// <summary>
            /// Always appends a new entry, so two lists with the same camera still get separate
            /// entries and separate state.
            /// </summary>
            public CameraChange Next(DroidSpriteBuilder.CameraDetail cam)
            {
                var bm=new CameraChange{cam=cam};
                _camerachanges.Add(bm) ;
                return bm;
            }

            public void Clear()
            {
                _camerachanges.Clear();
            }

            public ArrayContainer<CameraChange> GetBatches()
            {
                return _camerachanges;
            }
        }

        /// <summary>
        /// A run of consecutive sprites in the batcher that share texture, blend and wrap modes.
        /// iSpriteStart is an absolute index in the current batcher, and iCount is set by End.
        /// </summary>
        private class StateChange
        {
            public int iSpriteStart;
            public int iCount;
            
            public int iTextureID;
            public int U;
            public int V;
            public GfxBlendMode blend;
            /// <summary>
            /// iCount is reset to 0 here, so a run left open without End draws nothing.
            /// </summary>
            public void Init(GfxBlendMode BlendState,  int textureID, int addressU, int addressV)
            {
                blend = BlendState;
                iCount = 0;
                
                this.iTextureID=textureID;
                this.U=addressU;
                this.V=addressV;

            }

            public void  End(int iSpriteCount)
            {
                iCount = iSpriteCount;
            }

            /// <summary>
            /// Applies exactly the state recorded for the run, overriding whatever the previous run
            /// left bound.
            /// </summary>
            public void SetRenderState()
            {
                SceneRenderGL.SetBlendState(blend);

                OpenTK.Graphics.ES11.GL.BindTexture(OpenTK.Graphics.ES11.All.Texture2D, iTextureID);
                OpenTK.Graphics.ES11.GL.TexParameter(OpenTK.Graphics.ES11.All.Texture2D,
                    OpenTK.Graphics.ES11.All.TextureWrapS, U);
                OpenTK.Graphics.ES11.GL.TexParameter(OpenTK.Graphics.ES11.All.Texture2D,
                    OpenTK.Graphics.ES11.All.TextureWrapT, V);
            }
        }

        private class StateChangeManager
        {
            private readonly ArrayContainer<StateChange> _statechanges = new ArrayContainer<StateChange>(100);

            /// <summary>
            /// Closes the most recent run at lastSprite. With runs starting at 0 and 5, End(12)
            /// gives the second run a count of 7. On an empty list it does nothing.
            /// </summary>
            public void End(int lastSprite)
            {
                var changes=_statechanges.GetArray();

                if (_statechanges.Size>0)
                {
                    var laststate=changes[_statechanges.Size-1];
                    laststate.End(lastSprite - laststate.iSpriteStart);
                }
            }

            /// <summary>
            /// Closing the previous run at the new start makes the runs contiguous and
            /// non-overlapping.
            /// </summary>
            public StateChange Next(int startSprite)
            {
                this.End(startSprite);

                StateChange sc=new StateChange{iSpriteStart=startSprite};
                _statechanges.Add(sc);
                return sc;
            }

            public void Clear()
            {
                _statechanges.Clear();
            }

            public ArrayContainer<StateChange> GetChanges()
            {
                return _statechanges;
            }
        }

        /// <summary>
        /// Packs one camera's sprites into the current batcher with no culling or parallax. A new
        /// run opens whenever the texture or blend differs from the previous sprite.
        /// </summary>
        private void RenderSpriteList(StateChangeManager statechanges, DroidSpriteBuilder.CameraDetail camera, ArrayContainer<Sprite2D> sprites)
        {
            PrepGL(camera);

            // These starting values make the first sprite open a run unless it carries exactly
            // this texture ID and blend.
            int iTextureID1 = -2;
            GfxBlendMode BlendState = GfxBlendMode.None;

            Sprite2D[] sa = sprites.GetArray();
                int imax = sprites.Count();
                // Starts from the batcher's current count, so run indices continue after earlier
                // cameras' sprites in the same frame.
                int batchcount = mBatch.SpriteCount();
                for (int i = 0; i < imax; i++)
                {
                    Sprite2D spr = sa[i];

                    if (iTextureID1 != spr.textureID || spr.BlendState != BlendState)
                    {
                        //Flush and change state
                        statechanges.Next(batchcount).Init(spr.BlendState, spr.textureID, (int)spr.U, (int)spr.V);

                        iTextureID1 = spr.textureID;
                        BlendState = spr.BlendState;
                    }

                    // AddSprite's return value becomes the running count used as the start of the
                    // next run and by the final End.
                    batchcount = mBatch.AddSprite(ref spr.SpriteToWorld, ref spr.TextureMatrix, ref spr.Colour);
                }

                statechanges.End(batchcount);

            // Must clear for batching second sprite lists
            OpenTK.Graphics.ES11.GL.Disable(OpenTK.Graphics.ES11.All.AlphaBits);
        }

        private static void SetBlendState(Sprite2D et)
        {
            SetBlendState(et.BlendState);
        }

        /// <summary>
        /// Only four modes change GL state; None or any other value leaves the previous blend
        /// setting in place. Alpha uses One, OneMinusSrcAlpha, which suits colours already
        /// multiplied by alpha.
        /// </summary>
        static void SetBlendState(GfxBlendMode et)
        {
            switch (et)
            {
                case GfxBlendMode.ALdditive:
                    OpenTK.Graphics.ES11.GL.Enable(OpenTK.Graphics.ES11.All.Blend);
                    OpenTK.Graphics.ES11.GL.BlendFunc(OpenTK.Graphics.ES11.All.DstColor, OpenTK.Graphics.ES11.All.One);
                    break;
                case GfxBlendMode.Additive:
                    OpenTK.Graphics.ES11.GL.Enable(OpenTK.Graphics.ES11.All.Blend);
                    OpenTK.Graphics.ES11.GL.BlendFunc(OpenTK.Graphics.ES11.All.SrcAlpha, OpenTK.Graphics.ES11.All.One);
                    break;
                case GfxBlendMode.Opaque:
                    OpenTK.Graphics.ES11.GL.Disable(OpenTK.Graphics.ES11.All.Blend);
                    break;
                case GfxBlendMode.Alpha:
                    OpenTK.Graphics.ES11.GL.Enable(OpenTK.Graphics.ES11.All.Blend);
                    OpenTK.Graphics.ES11.GL.BlendFunc(OpenTK.Graphics.ES11.All.One, OpenTK.Graphics.ES11.All.OneMinusSrcAlpha);
                    break;
            }
        }

        /// <summary>
        /// Transforms the four corners of the unit square by mtx and returns the smallest and
        /// largest resulting X. This is the sprite's horizontal extent in world space.
        /// </summary>
        private void GetXBounds(ref Matrix mtx, ref float l, ref float r)
        {
            l = float.MaxValue;
            r = float.MinValue;

            foreach (var pointin in bounds)
            {

                var point = pointin;

                AlsBatcher.Transform(ref _z, ref point, ref mtx);

                if (_z.X > r)
                {
                    r = _z.X;
                }

                if (_z.X < l)
                {
                    l = _z.X;
                }
            }
        }

        /// <summary>
        /// Scratch output reused by GetXBounds to avoid allocating per corner.
        /// </summary>
        private Vector2 _z = Vector2.Zero;
        

        /// <summary>
        /// Unit-square corners, matching the sprite-space quad that SpriteToWorld maps into the
        /// world.
        /// </summary>
        private Vector2[] bounds=new[]{
                                                 new Vector2{X=0,Y=0},
                                                 new Vector2{X=1,Y=0},
                                                 new Vector2{X=0,Y=1},
                                                 new Vector2{X=1,Y=1},
                                             };

        private DrawBatchManager BatchManager = new DrawBatchManager();

        /// <summary>
        /// Dude-camera path. It shifts parallax sprites by the camera offset, then skips any sprite
        /// whose world x extent lies entirely outside the camera's visible x range before batching.
        /// Y is not culled.
        /// </summary>
        private void RenderSpriteList(StateChangeManager statechanges, DroidSpriteBuilder.CameraDetail camera, ArrayContainer<Sprite2D> sprites, Vector2 vWorldDims)
        {
            mOffset = camera.vOffset;
            PrepGL(camera);

            // Inverting WorldToClip and mapping clip corners (-1,-1) and (1,1) gives the
            // world-space rectangle the camera shows.
            Matrix w2c = Matrix.Invert(camera.WorldToClip);
            Vector2 clipMin = Vector2.One * -1;
            Vector2 clipMax = Vector2.One * 1;
            Vector2 vMinBounds=Vector2.Zero, vMaxBounds=Vector2.Zero;
            AlsBatcher.Transform(ref vMinBounds, ref clipMin, ref w2c);
            AlsBatcher.Transform(ref vMaxBounds, ref  clipMax, ref w2c);

            int iTextureID1 = -2;
            GfxBlendMode BlendState = GfxBlendMode.None;

            // Reused for every parallax sprite. Only M41 and M42 are written, and both are written
            // each time, so nothing carries over between sprites.
            Matrix ptrans = Matrix.Identity;

            Sprite2D[] sa = sprites.GetArray();
            int imax = sprites.Count();
            int batchcount = mBatch.SpriteCount();
            for (int i = 0; i < imax; i++)
            {
                Sprite2D spr = sa[i];
                var m = spr.SpriteToWorld;
                
                //Paralax correction
                if (spr.Parallax.X != 0 || spr.Parallax.Y != 0)
                {
                    // Example: an offset of (1, 0.5), parallax of (0.1, 0) and world dimensions of
                    // (40, 30) give (0.5, 0) * (4, 0) = (2, 0), so the sprite moves 2 world units
                    // in x.
                    var paralax = (mOffset - (_halfVector)) * (spr.Parallax * vWorldDims);

                    ptrans.M41 = paralax.X;
                    ptrans.M42 = paralax.Y;

                    // With XNA row vectors, m * ptrans applies the translation after the sprite's
                    // own transform, so the shift is in world units.
                    m = m * ptrans;
                }

                float lx=0, rx=0;
                GetXBounds(ref m, ref lx,ref rx);
  
                // Culled sprites add no geometry and open no run.
                if (rx < vMinBounds.X || lx > vMaxBounds.X)
                {
                    continue;
                }

                if (iTextureID1 != spr.textureID || spr.BlendState != BlendState)
                {
                    //Flush and change state
                    statechanges.Next(batchcount).Init(spr.BlendState, spr.textureID, (int)spr.U, (int)spr.V);

                    iTextureID1 = spr.textureID;
                    BlendState = spr.BlendState;
                }

                batchcount = mBatch.AddSprite(ref m, ref spr.TextureMatrix, ref spr.Colour);
            }

            statechanges.End(batchcount);

            // Must clear for batching second sprite lists
            OpenTK.Graphics.ES11.GL.Disable(OpenTK.Graphics.ES11.All.AlphaBits);
        }

        /// <summary>
        /// Draw pass. For each camera in the order lists were added, it sets projection, viewport
        /// and scissor, then for each run applies its state and draws its sprite range from the
        /// current batcher.
        /// </summary>
        private void RenderBatchList()
        {
            var bm = BatchManager.GetBatches();
            int imax = bm.Size;
            var items = bm.GetArray();

            this.mBatch.PrepareRanges();
            for (int i = 0; i < imax; i++)
            {
                var batch = items[i];
                batch.Set();

                var states = batch.statemanager.GetChanges();
                int s_imax = states.Size;
                var states_items = states.GetArray();
                for (int j = 0; j < s_imax; j++)
                {
                    var set = states_items[j];

                    set.SetRenderState();

                    mBatch.DrawRange(set.iSpriteStart, set.iCount);


                }


            }

            
        }

        /// <summary>
        /// Loads the camera's WorldToClip as the GL projection with an identity modelview, sets
        /// fixed-function state for flat sprites, and turns on scissoring for SetScissor's box.
        /// </summary>
        private static void PrepGL(DroidSpriteBuilder.CameraDetail camera)
        {
            ToFloatArray(camera.WorldToClip, ref mproj);

            OpenTK.Graphics.ES11.GL.MatrixMode(OpenTK.Graphics.ES11.All.Projection);
            OpenTK.Graphics.ES11.GL.LoadMatrix(mproj);

            OpenTK.Graphics.ES11.GL.Disable(OpenTK.Graphics.ES11.All.Lighting);
            OpenTK.Graphics.ES11.GL.Disable(OpenTK.Graphics.ES11.All.CullFace);
            OpenTK.Graphics.ES11.GL.Disable(OpenTK.Graphics.ES11.All.DepthBufferBit);
            OpenTK.Graphics.ES11.GL.Disable(OpenTK.Graphics.ES11.All.DepthTest);
            OpenTK.Graphics.ES11.GL.Enable(OpenTK.Graphics.ES11.All.AlphaTest);
            OpenTK.Graphics.ES11.GL.ShadeModel(OpenTK.Graphics.ES11.All.Smooth);

            OpenTK.Graphics.ES11.GL.MatrixMode(OpenTK.Graphics.ES11.All.Modelview);
            OpenTK.Graphics.ES11.GL.LoadIdentity();

            // Needed to render normal sprites....
            OpenTK.Graphics.ES11.GL.Enable(OpenTK.Graphics.ES11.All.Blend);
            OpenTK.Graphics.ES11.GL.BlendFunc(OpenTK.Graphics.ES11.All.SrcAlpha, OpenTK.Graphics.ES11.All.OneMinusSrcAlpha);
            OpenTK.Graphics.ES11.GL.Enable(OpenTK.Graphics.ES11.All.AlphaBits);
            OpenTK.Graphics.ES11.GL.Enable(OpenTK.Graphics.ES11.All.ScissorTest);


        }

        /// <summary>
        /// Writing an XNA matrix row by row gives the column-major layout GL's LoadMatrix expects,
        /// because XNA uses row vectors. No transpose is needed.
        /// </summary>
        private static void ToFloatArray(Matrix tm, ref float[] mtx)
        {
            mtx[0] = tm.M11;
            mtx[1] = tm.M12;
            mtx[2] = tm.M13;
            mtx[3] = tm.M14;

            mtx[4] = tm.M21;
            mtx[5] = tm.M22;
            mtx[6] = tm.M23;
            mtx[7] = tm.M24;

            mtx[8] = tm.M31;
            mtx[9] = tm.M32;
            mtx[10] = tm.M33;
            mtx[11] = tm.M34;

            mtx[12] = tm.M41;
            mtx[13] = tm.M42;
            mtx[14] = tm.M43;
            mtx[15] = tm.M44;
        }

        /// <summary>
        /// Stores the size before taking the lock, so GetHouseImpl can replay it if the simulation
        /// is not ready. It then chooses the virtual device layout by orientation and sets a
        /// full-surface viewport.
        /// </summary>
        public void OnSurfaceChanged(IGL10 gl, int width, int height)
        {
            Syriren.Utils.Log("OnSurfaceChanged");
            _mWidth = width;
            _mHeight = height;
            lock (this)
            {
                Syriren.Utils.Log("OnSurfaceChanged - lock");
                var housei = this.GetHouseImpl();
                if (housei != null)
                {
                    housei.OnSurfaceChanged(width, height);
                }
                this.mServiceConnection.UnlockSimulation();
            }
            // A square surface counts as portrait.
            if(_mWidth>_mHeight)
            {
                mVirtualDeviceSize = new Vector2(64, 40);
                mVirtualDeviceOffset = new Vector2(0, -6);
            }
            else
            {
                mVirtualDeviceSize = new Vector2(30, 48);
                mVirtualDeviceOffset = new Vector2(0, -8);
            }

              Android.Opengl.GLES10.GlMatrixMode(Android.Opengl.GLES10.GlProjection);
            Android.Opengl.GLES10.GlLoadIdentity();

            GL.GlScalef(0.1f, 0.1f, 0.0f);

            Android.Opengl.GLES10.GlMatrixMode(Android.Opengl.GLES10.GlModelview);
            Android.Opengl.GLES10.GlLoadIdentity();


           GL.GlViewport(0, 0, width, height);

           // Asks for a frame right away so the new size is drawn without waiting for the next
           // request.
           RenderRequester.RequestRender();

      
        }

        /// <summary>
        /// GL-thread callback for a new context. It recreates the batchers and the sprite, forces
        /// textures to reload on the next frame, and creates a fresh renderer implementation for
        /// the simulation.
        /// </summary>
        public void OnSurfaceCreated(IGL10 gl, Javax.Microedition.Khronos.Egl.EGLConfig config)
        {
                            for(int i=0;i<this._batchers.Length;i++)
            {
                _batchers[i] = new AlsBatcher();
            }

            mSprite = new GLSprite(gl);

            GL.GlClearDepthf(1.0f);
            GL.GlEnable(GL.GlDepthTest);
            GL.GlDepthFunc(GL.GlLequal);

            mTexturesLoaded = false;
            // The next LoadTextures passes the force flag to the simulation and reloads the splash
            // and fail images that had been loaded.
            mForceTextureLoad = true;
            this.mGLCreated = true;



            mAndroidRendererImpl=new HouseRendererImpl(RunningAsWallpaper);
            mAndroidRendererImpl.GLSceneRenderer=this;


            Syriren.Utils.Log("OnSurfaceCreated");
            lock (this)
            {
                Syriren.Utils.Log("OnSurfaceCreated - lock");

                 // The result is discarded; the call makes the simulation receive
                 // mAndroidRendererImpl if that has not happened yet.
                 this.GetHouseImpl();

                this.mServiceConnection.UnlockSimulation();
            }
            // Starts the simulation loop if Enable already made the view visible.
            this.EnableSim();
        }

        /// <summary>
        /// Locks the simulation through the service and returns it only when it can be used. The
        /// first successful call after a renderer exists hands it over and returns null; later
        /// calls return null until IsReady is true.
        /// </summary>
        private MonoAndroidApplication1.House.HouseImpl GetHouseImpl()
        {
            var housei = this.mServiceConnection.LockSimulation();
            if (housei != null)
            {
                if (this.mHouseInitPhase1 == false && this.mAndroidRendererImpl != null)
                {
                    housei.OnSurfaceCreated(this.mAndroidRendererImpl);
                    this.mHouseInitPhase1 = true;
                    return null;
                }
                else
                {
                    bool wasReady = this.mHouseInit;
                    this.mHouseInit = housei.IsReady();
                    if (!this.mHouseInit)
                    {
                        return null;
                    }
                    // The surface size and the launcher offset that came while the house was
                    // starting were not applied: hand them on once it is ready.
                    if (!wasReady)
                    {
                        // A width of 0 means OnSurfaceChanged has not run yet, so there is no size
                        // to replay.
                        if (_mWidth > 0)
                        {
                            housei.OnSurfaceChanged(_mWidth, _mHeight);
                        }
                        housei.SetWallpaperOffset(this.mOffset.X);
                    }
                }
            }
            return housei;
        }

        /// <summary>
        /// Advances y by one line height before drawing each line, so the first baseline sits one
        /// line below the y passed in.
        /// </summary>
        private void DrawString(string strMessage, float x, float y, Canvas canvas, Paint paint)
        {
            foreach (string line in strMessage.Split('\n'))
                canvas.DrawText(line, x, y += paint.Descent() + -paint.Ascent(), paint);
        }

        /// <summary>
        /// Renders the text in white monospace, size 10, into a 256 x 256 ARGB_4444 bitmap. It
        /// replaces any earlier debug texture with a new GL texture holding it, then recycles the
        /// bitmap.
        /// </summary>
        private void CreateText(string strMessage)
        {
            string tString = strMessage;
            Paint testPaint = new Paint();
            testPaint.Color = Color.Cyan;
            testPaint.SetStyle(Paint.Style.Fill);
            testPaint.FakeBoldText = true;	// for the letters in this sample, easier to see the color applied when bold
            testPaint.AntiAlias = true;
            testPaint.SetARGB(200, 255, 255, 255);
            testPaint.SetTypeface(Typeface.Monospace);

                int size = 10;
				testPaint.TextSize = size;

            int w = (int)testPaint.MeasureText(tString);
            int h = (int)(testPaint.Descent() + -testPaint.Ascent());
            w = 256;
		    h = 256;
		    Bitmap textBitmap = Bitmap.CreateBitmap(w, h, Bitmap.Config.Argb4444);
            textBitmap.EraseColor((int)Color.Black);

            Canvas textBitmapCanvas = new Canvas(textBitmap);
            DrawString(tString, 0, size, textBitmapCanvas, testPaint);

            // The current ID goes into the array so the earlier texture can be deleted; -1 marks
            // that none exists yet.
            int[] tex = new int[] { this.mDebugTextTextureID };
            if (this.mDebugTextTextureID != -1)
            {
                GL.GlDeleteTextures(1, tex, 0);
            }
            GL.GlGenTextures(1, tex, 0);
            mDebugTextTextureID = tex[0];
            GL.GlBindTexture(GL.GlTexture2d, mDebugTextTextureID);
            GL.GlTexParameterf(GL.GlTexture2d, GL.GlTextureMinFilter, GL.GlLinear);
            GL.GlTexParameterf(GL.GlTexture2d, GL.GlTextureMagFilter, GL.GlLinear);
            GL.GlTexParameterf(GL.GlTexture2d, GL.GlTextureWrapS, GL.GlClampToEdge);
            GL.GlTexParameterf(GL.GlTexture2d, GL.GlTextureWrapT, GL.GlRepeat);
            GLUtils.TexImage2D(GL.GlTexture2d, 0, textBitmap, 0);
            textBitmap.Recycle();
        }

        /// <summary>
        /// Draws the debug text texture additively at clip-space position (x, y) with scale (sx,
        /// sy), with the projection and texture matrices reset to identity.
        /// </summary>
        private void DrawText(float x, float y, float sx, float sy)
        {
            GL.GlEnable(Android.Opengl.GLES10.GlBlend);
            GL.GlBlendFunc(Android.Opengl.GLES10.GlSrcAlpha, Android.Opengl.GLES10.GlOne);

            GL.GlColor4f(1, 1, 1, 1);
            GL.GlMatrixMode(Android.Opengl.GLES10.GlTexture);
            GL.GlLoadIdentity();
            GL.GlMatrixMode(Android.Opengl.GLES10.GlModelview);
            GL.GlLoadIdentity();
            GL.GlTranslatef(x, y, 0f);
            GL.GlScalef(sx, sy, 1.0f);
            GL.GlMatrixMode(Android.Opengl.GLES10.GlProjection);
            GL.GlLoadIdentity();

            GL.GlBindTexture(Android.Opengl.GLES10.GlTexture2d, this.mDebugTextTextureID);
            this.mSprite.draw();
        
            GL.GlDisable(Android.Opengl.GLES10.GlBlend);
        }

        /// <summary>
        /// Marks textures loaded optimistically and reverts the mark when the simulation is
        /// unavailable. A forced load therefore stays pending until a frame finds the simulation
        /// ready.
        /// </summary>
        private void LoadTextures()
        {
            this.mTexturesLoaded = true;
            lock (this)
            {
                var housei = this.GetHouseImpl();
                if (housei == null)
                {
                    this.mTexturesLoaded = false;
                    return;
                }

                housei.Renderer.LoadTextures(this.mForceTextureLoad);

                if (mForceTextureLoad)
                {
                    // Only images that were loaded before are reloaded, since their textures
                    // belonged to the previous GL context. Images not yet used load lazily in
                    // DrawSplash and DrawFail.
                    if (SplashImage.getTextureID() != BmpImage.Notloaded)
                    {
                        SplashImage.LoadImage(Resource.Drawable.SplashPoT, this.mCtx);
                        SplashImage.CreateGLTexture();
                    }
                    if (FailImage.getTextureID() != BmpImage.Notloaded)
                    {
                        FailImage.LoadImage(Resource.Drawable.FailPoT, this.mCtx);
                        FailImage.CreateGLTexture();
                    }
                }
                this.mForceTextureLoad = false;

                this.mTexturesLoaded = true;
                this.mServiceConnection.UnlockSimulation();
            }
        }

        /// <summary>
        /// Only clears the flag; the force flag is not set, so the next load is not forced.
        /// </summary>
        internal void RefreshTextures()
        {
            mTexturesLoaded = false;
        }

        /// <summary>
        /// Forwards focus loss to the simulation when it is ready; otherwise the notice is dropped.
        /// </summary>
        public void OnLostFocus()
        {
            Syriren.Utils.Log("OnLostFocus");
            lock (this)
            {
                Syriren.Utils.Log("OnLostFocus - lock");
                var housei = this.GetHouseImpl();
                if (housei != null)
                {
                    housei.OnLostFocus();
                }
            }
        }

        /// <summary>
        /// Forwards focus gain when the simulation is ready. Enable calls this before starting the
        /// simulation loop.
        /// </summary>
        public void OnGainFocus()
        {
            Syriren.Utils.Log("OnGainFocus");
            lock (this)
            {
                Syriren.Utils.Log("OnGainFocus - lock");
                var housei = this.GetHouseImpl();
                if (housei != null)
                {
                    housei.OnGainFocus();
                }
            }
            Syriren.Utils.Log("OnGainFocus done");

        }
    }

}
