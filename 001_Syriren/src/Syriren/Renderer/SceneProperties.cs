/*
 * Holds a scene colour that defaults to Vector4.One; Copy returns a memberwise clone, so the
 * struct colour is copied by value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Syriren.Renderer
{
	public class SceneProperties
	{

		public Vector4 SceneColour;

		public SceneProperties()
		{
			SceneColour = Vector4.One;
		}

		public static SceneProperties Copy(SceneProperties src)
		{
			return (SceneProperties)src.MemberwiseClone();
		}
		
	}
}
