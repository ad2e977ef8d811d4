/*
 * Hands out sprite lists on demand and keeps every one it makes. Each SpriteList pairs a
 * caller-chosen key with a platform sprite builder from the injected factory, already given the
 * camera, and its own scene properties. Adding or clearing sprites raises ClearCache to flag that
 * list's contents as changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Syriren.Simulation.Databases;
using Syriren.Renderer.GraphicalEntities;
using DigitalDudeEditor;

namespace Syriren.Renderer
{
    /*
     * You cant create or access the camera from outside of the GL thread
     * so we need to postpone creating the render list builders
     * this is a bit sucky, but whatever
     */
	public class RenderListFactory
	{
		public class SpriteList
		{
			public SpriteList(object id)
			{
				ListID = id;
			}

			public void AddToSpriteList(Database db, ICollection<GraphicalEntityInstance> instances)
			{
				// Scene properties go to the builder before each add, so the new sprites are built
				// with this list's settings.
				this.ClearCache = true;
				this.PlatformBuilder.SetSceneProperties(SceneProperties);
				this.PlatformBuilder.AddToSpriteList(db, instances);
			}

			public void ClearSprites()
			{
				this.ClearCache = true;
                PlatformBuilder.ClearSprites();
			}

			public object ListID;
			public bool ClearCache;
			public IPlatformSpriteBuilder PlatformBuilder;
			public SceneProperties SceneProperties;
		}
		readonly Func<IPlatformSpriteBuilder> _mBuilderFactory;
		readonly List<SpriteList> _mRenderLists = new List<SpriteList>();

		public RenderListFactory(Func<IPlatformSpriteBuilder> builderfactory)
		{
			_mBuilderFactory = builderfactory;
		}

		public SpriteList CreateBuilder(object listkey, BasicCamera cam, SceneProperties properties)
		{
			var builder = new SpriteList(listkey);
			builder.SceneProperties = SceneProperties.Copy(properties);
			builder.PlatformBuilder = _mBuilderFactory();
			builder.PlatformBuilder.SetCameraProperties(cam);
			// Every created list is kept and enumerated by SpriteLists; nothing here removes one.
			_mRenderLists.Add(builder);
			return builder;
		}

		public IEnumerable<SpriteList> SpriteLists
		{
			get { return _mRenderLists; }
		}
	}
}
