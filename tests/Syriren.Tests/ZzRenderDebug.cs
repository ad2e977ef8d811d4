using System;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Microsoft.Xna.Framework;
namespace Syriren.Tests
{
	public class ZzRenderDebug
	{
		readonly ITestOutputHelper o;
		public ZzRenderDebug(ITestOutputHelper o) { this.o = o; }
		[Fact]
		public void Dump()
		{
			var t = new RenderTests();
			try
			{
				var mi = typeof(RenderTests).GetMethod("StartHouse", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
				mi.Invoke(t, null);
				var house = (MonoAndroidApplication1.House.HouseImpl)typeof(RenderTests).GetField("mHouse", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(t);
				foreach (var off in new[] { 0.5f, 0f })
				{
					house.SetWallpaperOffset(off);
					Android.OS.Looper.MainLooper.RunFor(TimeSpan.FromMilliseconds(120));
					var df = typeof(RenderTests).GetMethod("DrawFrame", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
					var f = (OpenTK.Graphics.ES11.FrameRecord)df.Invoke(t, null);
					o.WriteLine("offset " + off + " quads " + f.Quads + " binds " + f.TextureBinds + " tex " + string.Join(",", f.Textures) + " draws " + f.Draws);
					foreach (var l in house.GetSpriteLists())
					{
						var b = (MonoAndroidApplication1.Renderer.Android.DroidSpriteBuilder)l.PlatformBuilder;
						var c = b.GetCameraDetails();
						var inv = Matrix.Invert(c.WorldToClip);
						o.WriteLine(" list dude=" + c.isDudeCam + " voff=" + c.vOffset + " view " + Vector2.Transform(-Vector2.One, inv) + " .. " + Vector2.Transform(Vector2.One, inv) + " vp " + c.viewport.vPos + c.viewport.vSize);
						for (int i = 0; i < b.m_Sprites.Size; i++)
						{
							var s = b.m_Sprites.GetArray()[i];
							o.WriteLine("   " + s.Location + " " + s.Size + " tex " + s.textureID + " blend " + s.BlendState + " par " + s.Parallax + " w " + Vector2.Transform(Vector2.Zero, s.SpriteToWorld) + Vector2.Transform(Vector2.One, s.SpriteToWorld));
						}
					}
				}
				o.WriteLine("cam zoom " + house.Camera.Zoom + " scale " + house.Camera.CurrentScale + " dims " + house.Camera.WorldDimensions + " off " + house.Camera.WorldOffset);
			}
			finally { t.Dispose(); }
		}
	}
}
