/*
 * Drawing: the house on the shipped data runs as the GL view runs it (SceneRenderGL with its
 * HouseImpl and App, sim ticks on the main looper, frames drawn and presented on the test thread)
 * and reaches the GL stand-in as textured quads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.OS;
using Javax.Microedition.Khronos.Egl;
using Microsoft.Xna.Framework;
using MonoAndroidApplication1.AndroidOS;
using MonoAndroidApplication1.House;
using MonoAndroidApplication1.Renderer.Android;
using OpenTK.Graphics.ES11;
using Syriren.AndroidOS;
using Syriren.Renderer.Android;
using Syriren.Renderer.GraphicalEntities;
using Xunit;

namespace Syriren.Tests
{
	public class RenderTests : IDisposable
	{
		/// <summary>
		/// Ignores render requests, because the tests draw each frame themselves through DrawFrame.
		/// </summary>
		class NoRequests : IRequestRender
		{
			public void RequestRender() { }
		}

		readonly SceneRenderGL mScene;
		readonly HouseImpl mHouse;
		readonly IEGL10 mEgl = (IEGL10)EGLContext.EGL;
		readonly EGLDisplay mDisplay;
		readonly EGLSurface mSurface;

		public RenderTests()
		{
			TestData.UseShippedAssets();
			AndroidUtils.AppFail = false;
			GLStandIn.Reset();
			mDisplay = mEgl.EglGetDisplay(EGL10.EglDefaultDisplay);
			mEgl.EglInitialize(mDisplay, null);
			mSurface = mEgl.EglCreateWindowSurface(mDisplay, null, null, null);

			// As GLView and the GL thread start it.
			mScene = new SceneRenderGL(new Android.Content.Context(), new NoRequests(), true);
			mScene.Initialise();
			// An offset of 0.5 centres the view until a test moves it.
			mScene.SetOffset(0.5f);
			mScene.OnSurfaceCreated(null, null);
			mScene.OnSurfaceChanged(null, 480, 800);
			// The same HouseImpl that the scene draws, reached through its service connection.
			mHouse = Private<ServiceClient>(mScene, "mServiceConnection").LockSimulation();
		}

		public void Dispose()
		{
			mScene.Disable();
		}

		static T Private<T>(object o, string field)
		{
			return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		App App { get { return Private<App>(mHouse, "mMyApp"); } }

		FrameRecord DrawFrame()
		{
			// Drawing alone does not finish a frame record; the swap presents it, and the record
			// then shows up as LastFrame.
			mScene.OnDrawFrame(null);
			mEgl.EglSwapBuffers(mDisplay, mSurface);
			return GLStandIn.LastFrame;
		}

		void RunSim()
		{
			Looper.MainLooper.RunFor(TimeSpan.FromMilliseconds(120));
		}

		// Until the house is built, its textures are loaded by drawn frames (the first one still the
		// splash) and the sprite lists are built again with them.
		void StartHouse()
		{
			// Enabling the scene starts the house; the wait only sleeps without pumping the looper
			// and fails after 60 s.
			mScene.Enable();
			var until = DateTime.UtcNow.AddSeconds(60);
			while (!mHouse.IsReady())
			{
				Assert.True(DateTime.UtcNow < until, "the house did not start");
				Thread.Sleep(20);
			}
			for (int i = 0; i < 2; i++)
			{
				RunSim();
				DrawFrame();
			}
			RunSim();
		}

		DroidSpriteBuilder WorldList()
		{
			// There must be exactly one sprite list whose camera is the world camera; Single
			// throws otherwise.
			return mHouse.GetSpriteLists().Select(l => (DroidSpriteBuilder)l.PlatformBuilder).Single(b => b.GetCameraDetails().isDudeCam);
		}

		static List<Sprite2D> Sprites(DroidSpriteBuilder list)
		{
			// The backing array can be longer than the list, so only the first Size entries are
			// live sprites.
			return list.m_Sprites.GetArray().Take(list.m_Sprites.Size).ToList();
		}

		// The world's X range that the camera shows.
		static void ViewX(DroidSpriteBuilder list, out float left, out float right)
		{
			// Inverting world-to-clip maps the clip-space edges x = −1 and x = +1 back to the
			// world x range in view.
			var clipToWorld = Matrix.Invert(list.GetCameraDetails().WorldToClip);
			left = Vector2.Transform(-Vector2.One, clipToWorld).X;
			right = Vector2.Transform(Vector2.One, clipToWorld).X;
		}

		static bool InView(Sprite2D s, float left, float right)
		{
			// The overlap test includes the edges, so a sprite that is only partly visible counts
			// as in view.
			return s.Location.X + s.Size.X >= left && s.Location.X <= right;
		}

		static IEnumerable<GraphicalEntityInstance> AllInstances(IEnumerable<GraphicalEntityInstance> instances)
		{
			// Flattens the tree to its leaves: an instance with children is replaced by its
			// descendants.
			return instances.SelectMany(i => i.ChildInstances != null ? AllInstances(i.ChildInstances) : new[] { i });
		}

		static int VisibleInstances(IEnumerable<GraphicalEntityInstance> instances)
		{
			// Counts the visible leaves that have an animator sequence; a hidden parent drops its
			// whole subtree.
			return instances.Where(i => i.Visibility == GraphicalEntityInstance.VisibilityState.Visible)
				.Sum(i => i.ChildInstances != null ? VisibleInstances(i.ChildInstances) : (i.Animator.Sequence != null ? 1 : 0));
		}

		[Fact]
		public void BuiltHouseGivesOneSpritePerVisibleInstanceWithItsTextureAndPlace()
		{
			StartHouse();
			var db = App.Simulator.Database;
			var gdb = db.GraphicsDatabase;
			var sprites = Sprites(WorldList());

			// The sprite count must equal the visible instances in both the static and the runtime
			// instance lists.
			Assert.Equal(VisibleInstances(gdb.Instances) + gdb.RuntimeInstances.Sum(l => VisibleInstances(l)), sprites.Count);
			var character = db.GetGraphicalEntityInstanceByName("CharacterInstance");
			var sprite = sprites.Single(s => s.Location == character.RuntimeLocation && s.Size == character.Size);
			Assert.NotEqual(-1, sprite.textureID);
			Assert.Equal(db.GetTexture(character).GetTextureID(), sprite.textureID);
			// SpriteToWorld must map the sprite's origin onto the character's runtime location.
			Assert.Equal(character.RuntimeLocation, Vector2.Transform(Vector2.Zero, sprite.SpriteToWorld));
		}

		[Fact]
		public void FrameDrawsOneQuadPerSpriteInViewAndBindsEachTextureOncePerBatch()
		{
			StartHouse();
			var frame = DrawFrame();

			// Only the world camera culls; each list starts its own batches.
			int sprites = 0, batches = 0;
			var drawn = new List<Sprite2D>();
			foreach (var list in mHouse.GetSpriteLists().Select(l => (DroidSpriteBuilder)l.PlatformBuilder))
			{
				float left, right;
				ViewX(list, out left, out right);
				var shown = Sprites(list).Where(s => !list.GetCameraDetails().isDudeCam || InView(s, left, right)).ToList();
				sprites += list.m_Sprites.Size;
				// A new batch starts at the first sprite and at each change of texture or blend
				// state, so textures A, A, B, A make 3 batches.
				batches += shown.Where((s, i) => i == 0 || s.textureID != shown[i - 1].textureID || s.BlendState != shown[i - 1].BlendState).Count();
				drawn.AddRange(shown);
			}
			// Some but not all sprites are culled, and at least one batch covers more than one
			// sprite.
			Assert.InRange(drawn.Count, 1, sprites - 1);
			Assert.Equal(drawn.Count, frame.Quads);
			Assert.InRange(batches, 1, drawn.Count - 1);
			Assert.Equal(batches, frame.TextureBinds);
			Assert.Equal(drawn.Select(s => s.textureID).Distinct().Count(), frame.Textures.Count);
		}

		[Fact]
		public void ParallaxLayerShiftsWithTheCameraOffset()
		{
			StartHouse();
			// Offset 0 moves the view to the left end of the world.
			mHouse.SetWallpaperOffset(0f);
			RunSim();
			int quads = DrawFrame().Quads;
			var world = WorldList();
			float left, right;
			ViewX(world, out left, out right);
			float halfView = (right - left) / 2, centre = mHouse.Camera.WorldDimensions.X / 2;
			// Out of view at the left end, but inside a view centred on the world.
			var sprite = Sprites(world).First(s => !InView(s, left, right) && InView(s, centre - halfView, centre + halfView));
			var instance = AllInstances(App.Simulator.Database.GraphicsDatabase.Instances).First(i => i.RuntimeLocation == sprite.Location && i.Size == sprite.Size);

			// With full parallax the layer keeps the place it has in the centred view.
			instance.XParallax = 1;
			RunSim();
			// The layer's sprite comes into view, so exactly one more quad is drawn.
			Assert.Equal(quads + 1, DrawFrame().Quads);
		}

		[Fact]
		public void MissingTextureFileIsReportedAndDrawingGoesOn()
		{
			StartHouse();
			var db = App.Simulator.Database;
			int texture = db.GetTexture("wallpaper_plain.png").GetTextureID();
			var before = DrawFrame();
			Assert.Contains(texture, before.Textures);

			// Points the entity at a texture file that does not exist.
			db.GetGraphicalEntityByName("wallpaper_plain").Sequence.Texture = "missing.png";
			RunSim();
			var log = new StringWriter();
			var stdout = Console.Out;
			Console.SetOut(log);
			FrameRecord frame;
			try
			{
				frame = DrawFrame();
			}
			finally
			{
				Console.SetOut(stdout);
			}
			Assert.Contains("Failed to find missing.png", log.ToString());
			// The old texture is no longer bound, and fewer quads are drawn, but the frame still
			// draws some.
			Assert.DoesNotContain(texture, frame.Textures);
			Assert.InRange(frame.Quads, 1, before.Quads - 1);
		}

		[Fact]
		public void CameraZoomIsClampedAndTheViewKeptInsideTheWorldUnlessSquished()
		{
			StartHouse();
			var camera = mHouse.Camera;
			// Zoom is clamped when the house works: 3 becomes 1 and 0.1 becomes 0.5.
			camera.Zoom = 3;
			mHouse.Work(0.03);
			Assert.Equal(1, camera.Zoom);
			camera.Zoom = 0.1f;
			mHouse.Work(0.03);
			Assert.Equal(0.5f, camera.Zoom);

			// Offsets 0 and 1 put the display box flush against the world's left and right bounds.
			mHouse.SetWallpaperOffset(0f);
			var box = camera.GetDisplayBox();
			Assert.Equal(camera.WorldOffset.X, box.vPos.X, 3);
			mHouse.SetWallpaperOffset(1f);
			box = camera.GetDisplayBox();
			Assert.Equal(camera.WorldDimensions.X, box.vPos.X + box.vSize.X, 3);

			// After the squish the view may reach past the world's right bound by more than 0.1.
			App.TriggerWorldSquishIn(0.5f, 0.6f);
			mHouse.Work(1);
			mHouse.SetWallpaperOffset(1f);
			box = camera.GetDisplayBox();
			Assert.True(box.vPos.X + box.vSize.X > camera.WorldDimensions.X + 0.1f);
		}
	}
}
