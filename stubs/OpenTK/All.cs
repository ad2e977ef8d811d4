// Stand-in for OpenTK.Graphics.ES11's enums (OpenTK's OpenGL ES 1.1 binding): the members the code names,
// with the real GL enum values, since the code casts GLES10 ints and the other enums to All.
namespace OpenTK.Graphics.ES11
{
	public enum All
	{
		Zero = 0,
		One = 1,
		Triangles = 0x0004,
		TriangleStrip = 0x0005,
		DepthBufferBit = 0x0100,
		SrcAlpha = 0x0302,
		OneMinusSrcAlpha = 0x0303,
		DstColor = 0x0306,
		CullFace = 0x0B44,
		Lighting = 0x0B50,
		ColorMaterial = 0x0B57,
		DepthTest = 0x0B71,
		AlphaTest = 0x0BC0,
		Blend = 0x0BE2,
		ScissorTest = 0x0C11,
		AlphaBits = 0x0D55,
		Texture2D = 0x0DE1,
		UnsignedByte = 0x1401,
		UnsignedShort = 0x1403,
		Float = 0x1406,
		Modelview = 0x1700,
		Projection = 0x1701,
		Texture = 0x1702,
		Smooth = 0x1D01,
		Modulate = 0x2100,
		TextureEnvMode = 0x2200,
		TextureEnv = 0x2300,
		Linear = 0x2601,
		TextureMagFilter = 0x2800,
		TextureMinFilter = 0x2801,
		TextureWrapS = 0x2802,
		TextureWrapT = 0x2803,
		Repeat = 0x2901,
		ColorBufferBit = 0x4000,
		VertexArray = 0x8074,
		ColorArray = 0x8076,
		TextureCoordArray = 0x8078,
		ClampToEdge = 0x812F,
		Texture0 = 0x84C0,
		ArrayBuffer = 0x8892,
		ElementArrayBuffer = 0x8893,
		StaticDraw = 0x88E4,
		DynamicDraw = 0x88E8,
	}

	/// <summary>
	/// OpenTK's BeginMode also names Points, Lines, LineLoop, LineStrip, TriangleStrip and
	/// TriangleFan, and its DrawElementsType also names UnsignedByte; this stub names only the
	/// members shown, though a cast still carries any other value.
	/// </summary>
	public enum BeginMode { Triangles = All.Triangles }

	public enum DrawElementsType { UnsignedShort = All.UnsignedShort }

	public enum EnableCap
	{
		Texture2D = All.Texture2D,
		VertexArray = All.VertexArray,
		TextureCoordArray = All.TextureCoordArray,
		ColorArray = All.ColorArray,
		ColorMaterial = All.ColorMaterial,
	}

	public enum TextureUnit { Texture0 = All.Texture0 }

	public enum TextureEnvTarget { TextureEnv = All.TextureEnv }

	public enum TextureEnvParameter { TextureEnvMode = All.TextureEnvMode }

	public enum TextureEnvMode { Modulate = All.Modulate }

	public enum BufferTarget { ArrayBuffer = All.ArrayBuffer, ElementArrayBuffer = All.ElementArrayBuffer }

	public enum ArrayType { Float = All.Float }

	public enum ColorPointerType { UnsignedByte = All.UnsignedByte }
}
