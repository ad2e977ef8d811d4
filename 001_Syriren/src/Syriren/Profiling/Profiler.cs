/*
 * Gives update and draw code one shared profiler each, reached through lazily created Instance
 * singletons, and labels timed work with ProfileGroup values laid out as a frame tree of
 * simulator, GUI and renderer groups. ScopedProfile pushes a group when built and pops it on
 * Dispose, so a using block keeps pushes and pops paired even when an exception leaves the block.
 */
using System;

namespace Syriren.Profiling
{
	public class Profiler
	{
		public enum ProfileGroup
		{
			Frame,

			// all
			Simulator,
			// simulation
			UpdateEntities,
			LockSim,
			CopyGameInstances,
			BuildGUISprites,
			BuildGameSprites,
			// gui
			Gui,
			Gui_Update,
			Gui_Draw,
			Gui_Draw_CacheImage,
			Gui_Draw_DrawCachedObject,

			// all
			Renderer,
			// renderthread
			LockRenderer,
			Renderer_LoadTextures,
			RenderDeviceView,
			OnUpdateDraw,
			BuildSpriteLists,
			BuildSpriteGeometry,
			RenderGeometry,
			Present,

			/// <summary>
			/// Count of groups, not a group itself.
			/// </summary>
			NumberOf
		}

		public Profiler(string name)
		{
		}

		public void BeginFrame()
		{
		}

		public void EndFrame()
		{
		}

		public void PushGroup(ProfileGroup group)
		{
		}

		public void PopGroup()
		{
		}

		public void DumpReportToLog()
		{}
	}

	public class UpdateProfiler : Profiler
	{
		static UpdateProfiler instance;
		public static UpdateProfiler Instance
		{
			get
			{
				// Created on first access and reused after that.
				if (instance == null)
				{
					instance = new UpdateProfiler("Update");
				}
				return instance;
			}
		}

		public UpdateProfiler(string name)
			: base(name)
		{
		}
	}

	public class DrawProfiler : Profiler
	{
		static DrawProfiler instance;
		public static DrawProfiler Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DrawProfiler("Draw");
				}
				return instance;
			}
		}

		public DrawProfiler(string name)
			: base(name)
		{
		}
	}

	public class ScopedProfile : IDisposable
	{
		public ScopedProfile(Profiler p, Profiler.ProfileGroup group)
		{
			P = p;
			Group = group;
			p.PushGroup(Group);
		}

		public void Dispose()
		{
			P.PopGroup();
		}

		Profiler P;
		Profiler.ProfileGroup Group;
	}
}
