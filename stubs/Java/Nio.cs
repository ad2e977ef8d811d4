// Stand-in for Java.Nio of Mono for Android: direct buffers (ByteBuffer.AllocateDirect and its short and float
// views), backed by a pinned array whose address GetDirectBufferAddress hands to GL. Native byte order only.
using System;
using System.Runtime.InteropServices;

namespace Java.Nio
{
	public class BufferOverflowException : Java.Lang.RuntimeException
	{
	}

	public abstract class Buffer : Java.Lang.Object
	{
		internal readonly byte[] mMemory;     // pinned, shared with every view of the same allocation
		internal readonly int mOffset;        // byte offset of element 0 in mMemory
		internal readonly int mElementSize;
		readonly int mCapacity;
		int mPosition, mLimit;

		internal Buffer(byte[] memory, int offset, int elementSize, int capacity)
		{
			mMemory = memory;
			mOffset = offset;
			mElementSize = elementSize;
			mCapacity = capacity;
			mLimit = capacity;
		}

		public int Capacity() { return mCapacity; }

		public int Position() { return mPosition; }

		public Buffer Position(int newPosition)
		{
			if (newPosition < 0 || newPosition > mLimit)
				throw new Java.Lang.IllegalArgumentException();
			mPosition = newPosition;
			return this;
		}

		public int Limit() { return mLimit; }

		public Buffer Limit(int newLimit)
		{
			if (newLimit < 0 || newLimit > mCapacity)
				throw new Java.Lang.IllegalArgumentException();
			mLimit = newLimit;
			if (mPosition > newLimit)
				mPosition = newLimit;
			return this;
		}

		public IntPtr GetDirectBufferAddress()
		{
			return Marshal.UnsafeAddrOfPinnedArrayElement(mMemory, mOffset);
		}

		// Copies count elements of src to the position and moves the position past them.
		internal void PutArray(Array src, int count)
		{
			if (count > mLimit - mPosition)
				throw new BufferOverflowException();
			System.Buffer.BlockCopy(src, 0, mMemory, mOffset + mPosition * mElementSize, count * mElementSize);
			mPosition += count;
		}
	}

	public sealed class ByteOrder : Java.Lang.Object
	{
		static readonly ByteOrder sNative = new ByteOrder();

		ByteOrder() { }

		public static ByteOrder NativeOrder() { return sNative; }
	}

	public sealed class ByteBuffer : Buffer
	{
		ByteBuffer(byte[] memory, int capacity) : base(memory, 0, 1, capacity) { }

		public static ByteBuffer AllocateDirect(int capacity)
		{
			return new ByteBuffer(GC.AllocateArray<byte>(capacity, pinned: true), capacity);
		}

		// Only the native order exists here.
		public ByteBuffer Order(ByteOrder order) { return this; }

		// Views of the bytes from the position to the limit.
		public ShortBuffer AsShortBuffer() { return new ShortBuffer(mMemory, mOffset + Position(), (Limit() - Position()) / 2); }

		public FloatBuffer AsFloatBuffer() { return new FloatBuffer(mMemory, mOffset + Position(), (Limit() - Position()) / 4); }
	}

	public sealed class ShortBuffer : Buffer
	{
		internal ShortBuffer(byte[] memory, int offset, int capacity) : base(memory, offset, 2, capacity) { }

		public ShortBuffer Put(short[] src)
		{
			PutArray(src, src.Length);
			return this;
		}
	}

	public sealed class FloatBuffer : Buffer
	{
		internal FloatBuffer(byte[] memory, int offset, int capacity) : base(memory, offset, 4, capacity) { }

		public FloatBuffer Put(float[] src)
		{
			PutArray(src, src.Length);
			return this;
		}
	}
}
