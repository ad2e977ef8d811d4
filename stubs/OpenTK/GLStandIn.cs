// Stand-in only (no OpenTK counterpart): the one GL ES 1.1 state shared by OpenTK.Graphics.ES11.GL,
// Android.Opengl.GLES10/GLES11 and the EGL context's IGL10. There is no GPU: GL keeps only the state the
// frame count reads and counts what each frame draws; EglSwapBuffers presents the frame, which writes one line.
using System;
using System.Collections.Generic;

namespace OpenTK.Graphics.ES11
{
	// What one frame drew, from one presented frame to the next.
	public class FrameRecord
	{
		public int Quads;                                   // triangles drawn / 2
		public int TextureBinds;                            // BindTexture calls
		public HashSet<int> Textures = new HashSet<int>();  // texture names drawn with
		public List<string> Images = new List<string>();    // Bitmap.SourceName of the textures drawn with, once each
	}

	public static class GLStandIn
	{
		const int MaxFrames = 256;
		static readonly object sync = new object();
		static readonly List<FrameRecord> frames = new List<FrameRecord>();
		static FrameRecord current = new FrameRecord();
		static int framesPresented;

		// The last presented frame, or null before the first.
		public static FrameRecord LastFrame
		{
			get { lock (sync) return frames.Count > 0 ? frames[frames.Count - 1] : null; }
		}

		public static int FramesPresented
		{
			get { lock (sync) return framesPresented; }
		}

		// The last presented frames (at most 256), oldest first; a copy.
		public static List<FrameRecord> Frames
		{
			get { lock (sync) return new List<FrameRecord>(frames); }
		}

		// Forgets the frames presented and the frame being drawn (the GL state stays).
		public static void Reset()
		{
			lock (sync)
			{
				frames.Clear();
				framesPresented = 0;
				current = new FrameRecord();
			}
		}

		// The state the frame count reads: texture names with their image (Bitmap.SourceName, or null).
		internal static readonly Dictionary<int, string> TextureImages = new Dictionary<int, string>();
		internal static readonly HashSet<All> Enabled = new HashSet<All>();
		internal static int BoundTexture, NextTexture = 1, NextBuffer = 1;

		internal static void CountBind()
		{
			lock (sync) current.TextureBinds++;
		}

		// One draw call of count indices in the given primitive mode, with the bound texture if texturing is on.
		internal static void CountDraw(All mode, int count)
		{
			int triangles = mode == All.Triangles ? count / 3 : mode == All.TriangleStrip ? Math.Max(0, count - 2) : 0;
			lock (sync)
			{
				current.Quads += triangles / 2;
				string image;
				if (Enabled.Contains(All.Texture2D) && BoundTexture != 0 && TextureImages.TryGetValue(BoundTexture, out image))
				{
					current.Textures.Add(BoundTexture);
					if (image != null && !current.Images.Contains(image))
						current.Images.Add(image);
				}
			}
		}

		// EglSwapBuffers: closes the frame, writes its line and starts the next record.
		internal static void Present()
		{
			string line;
			lock (sync)
			{
				framesPresented++;
				frames.Add(current);
				if (frames.Count > MaxFrames)
					frames.RemoveAt(0);
				line = "GL: frame " + framesPresented + ": " + current.Quads + " quads, " + current.Textures.Count + " textures [" + string.Join(", ", current.Images) + "]";
				current = new FrameRecord();
			}
			Console.WriteLine(line);
		}
	}
}
