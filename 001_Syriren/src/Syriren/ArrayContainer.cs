/*
 * A growable array that the renderer refills every frame without allocating: Clear keeps the
 * storage, GetArray hands out the backing array (longer than Size) for index loops.
 */
using System;

namespace Syriren
{
    public class ArrayContainer<T>
    {
        private T[] mItems;

        public int Size { get; private set; }

        public ArrayContainer(int capacity)
        {
            mItems = new T[Math.Max(capacity, 1)];
        }

        public void Add(T item)
        {
            if (Size == mItems.Length)
            {
                Array.Resize(ref mItems, mItems.Length * 2);
            }
            mItems[Size++] = item;
        }

        public void Clear()
        {
            Array.Clear(mItems, 0, Size);
            Size = 0;
        }

        public T[] GetArray()
        {
            return mItems;
        }

        public int Count()
        {
            return Size;
        }
    }
}
