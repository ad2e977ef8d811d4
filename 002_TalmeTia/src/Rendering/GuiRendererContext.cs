/*
 * Bundles the state a GUI renderer passes around: screen size, the platform renderer, stacks for
 * scissor rectangles, render transforms and opacity, and the frame's time delta and button
 * highlight values.
 */
namespace TalmeTia.Rendering
{
	using System.Collections.Generic;
	using TalmeTia.Common;
	using TalmeTia.Elements;

	public class GuiRendererContext
	{
		/// <summary>
		/// One saved transform, made of an origin, a translation, per-axis scale and a rotation,
		/// used as the element type of RenderTransformStack.
		/// </summary>
		public struct RenderTransformRecord
		{
			public float OriginX;
			public float OriginY;
			public float TranslateX;
			public float TranslateY;
			public float ScaleX;
			public float ScaleY;
			public float Rotation;

			public RenderTransformRecord(float originX, float originY, float transX, float transY, float scaleX, float scaleY, float rotation)
			{
				this.OriginX = originX;
				this.OriginY = originY;
				this.TranslateX = transX;
				this.TranslateY = transY;
				this.ScaleX = scaleX;
				this.ScaleY = scaleY;
				this.Rotation = rotation;
			}
		}

		public Vector ScreenDimensions { get; set; }
		public IPlatformRenderer PlatformRenderer { get; set; }
		public Stack<Rectangle> ScissorStack { get; set; }
		public Stack<RenderTransformRecord> RenderTransformStack { get; set; }
		public Stack<float> OpacityStack { get; set; }
		public float TimeDelta { get; set; }
		public float ButtonHighlightIntensity { get; set; }

		public RenderTransform ButtonOverrideAnimatedTransform { get; set; }
	}
}
