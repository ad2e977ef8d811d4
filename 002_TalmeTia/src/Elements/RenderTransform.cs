using TalmeTia.Common;
using TalmeTia.Utilities;
using System;

namespace TalmeTia.Elements
{
	/// <summary>
	/// RenderTransforms take the rendered scene and alter its appearance prior
	/// to being sent to the screen.  The base class basically keeps track of
	/// if its been updated since the last frame, as transforms will almost
	/// never need to do something every frame.  Instead of redoing all the work
	/// to transform all positions, this allows us to just merge their effect only
	/// when needed.
	/// </summary>
	[Serializable]
	public class RenderTransform :
		UIElement
	{
		/// <summary>Gets or sets whether this is dirty this frame.</summary>
		public bool IsRenderTransformDirty { get; set; }

		/// <summary>Sets this element's values to defaults.</summary>
		public override void SetDefaults()
		{
			IsRenderTransformDirty = true;

			base.SetDefaults();
		}

		/// <summary>
		/// Override in child classes to update the render transform.  This updates only
		/// when the RenderTransformDirty flag is set to true.
		/// </summary>
		public virtual void UpdateRenderTransform()
		{
			IsRenderTransformDirty = false;
		}
	}
}
