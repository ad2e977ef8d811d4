// Stand-in for Javax.Microedition.Khronos.Opengles (the GL10 interface of Mono for Android): the context's GL
// object, whose calls go to the one state of the GL stand-in (OpenTK.Graphics.ES11.GLStandIn).
using OpenTK.Graphics.ES11;

namespace Javax.Microedition.Khronos.Opengles
{
	public interface IGL : Android.Runtime.IJavaObject
	{
	}

	public interface IGL10 : IGL
	{
		void GlBindTexture(int target, int texture);
		void GlDrawElements(int mode, int count, int type, Java.Nio.Buffer indices);
	}

	internal class StandInGL10 : Java.Lang.Object, IGL10
	{
		public void GlBindTexture(int target, int texture)
		{
			GL.BindTexture((All)target, texture);
		}

		public void GlDrawElements(int mode, int count, int type, Java.Nio.Buffer indices)
		{
			GL.DrawElements((All)mode, count, (All)type, System.IntPtr.Zero);
		}
	}
}
