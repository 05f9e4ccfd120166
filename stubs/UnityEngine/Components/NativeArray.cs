// Stand-in for Unity's NativeArray (Unity.Collections): a managed array or a view on part of one (e.g. a texture's pixels).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] m_Array;
        int m_Start;
        int m_Length;

        internal NativeArray(T[] array, int start, int length)
        {
            m_Array = array;
            m_Start = start;
            m_Length = length;
        }

        public T this[int index]
        {
            get => m_Array[m_Start + Check(index)];
            set => m_Array[m_Start + Check(index)] = value;
        }

        int Check(int index)
        {
            if ((uint)index >= (uint)m_Length)
            {
                throw new IndexOutOfRangeException("Index " + index + " is out of range of '" + m_Length + "' Length.");
            }
            return index;
        }

        // Views share their owner's memory; disposing only forgets the array.
        public void Dispose() => m_Array = null;

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < m_Length; i++)
            {
                yield return m_Array[m_Start + i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
