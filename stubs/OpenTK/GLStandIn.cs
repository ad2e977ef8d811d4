// Stand-in only (no OpenTK counterpart): the one GL ES 1.1 state shared by OpenTK.Graphics.ES11.GL,
// Android.Opengl.GLES10/GLES11 and the EGL context's IGL10. There is no GPU: GL keeps the state it is
// given and counts what each frame draws; EglSwapBuffers presents the frame, which writes one line.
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
		public int Draws;                                   // DrawElements calls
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

		internal class Texture
		{
			public string Image;
			public int Width, Height;
			public readonly Dictionary<All, int> Parameters = new Dictionary<All, int>();
		}

		internal struct Pointer
		{
			public int Size, Type, Stride, Buffer;
			public IntPtr Offset;
		}

		// The state the code gives GL.
		internal static readonly Dictionary<int, Texture> TextureObjects = new Dictionary<int, Texture>();
		internal static readonly Dictionary<int, byte[]> BufferObjects = new Dictionary<int, byte[]>();
		internal static readonly HashSet<All> Enabled = new HashSet<All>();
		internal static readonly HashSet<All> ClientStates = new HashSet<All>();
		internal static readonly Dictionary<All, float[]> Matrices = new Dictionary<All, float[]>();
		internal static readonly Dictionary<All, int> TexEnvironment = new Dictionary<All, int>();
		internal static int BoundTexture, ArrayBuffer, ElementArrayBuffer, NextTexture = 1, NextBuffer = 1;
		internal static All MatrixMode = All.Modelview, ActiveTexture = All.Texture0, ShadeModel = All.Smooth;
		internal static All BlendSource = All.One, BlendDestination = All.Zero, DepthFunction = All.Less;
		internal static int[] Viewport = new int[4], Scissor = new int[4];
		internal static float[] ClearColor = new float[4], Color = { 1, 1, 1, 1 };
		internal static float ClearDepth = 1;
		internal static Pointer VertexPointer, TexCoordPointer, ColorPointer;

		internal static float[] CurrentMatrix
		{
			get
			{
				float[] m;
				if (!Matrices.TryGetValue(MatrixMode, out m))
					Matrices[MatrixMode] = m = new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };
				return m;
			}
		}

		internal static void CountBind()
		{
			lock (sync) current.TextureBinds++;
		}

		// One draw call of count indices in the given primitive mode, with the bound texture if texturing is on.
		internal static void CountDraw(All mode, int count)
		{
			int triangles = mode == All.Triangles ? count / 3 : (mode == All.TriangleStrip || mode == All.TriangleFan) ? Math.Max(0, count - 2) : 0;
			lock (sync)
			{
				current.Draws++;
				current.Quads += triangles / 2;
				Texture tex;
				if (Enabled.Contains(All.Texture2D) && BoundTexture != 0 && TextureObjects.TryGetValue(BoundTexture, out tex))
				{
					current.Textures.Add(BoundTexture);
					if (tex.Image != null && !current.Images.Contains(tex.Image))
						current.Images.Add(tex.Image);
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
