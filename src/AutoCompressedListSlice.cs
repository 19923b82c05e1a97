/*
 * Presents a window of Count items starting at StartIndex within an AutoCompressedListBase, adding
 * StartIndex to every slice-relative index before forwarding reads, writes, inserts and removals
 * to the parent. The slice holds no items itself and keeps only its two bounds. Its own edits grow
 * or shrink Count, while StartIndex moves only through AdjustSlice. Value-based lookups (Contains,
 * IndexOf, Remove, CopyTo) throw NotSupportedException, and enumeration walks the slice indexer
 * one item at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A view onto a contiguous range of an AutoCompressedListBase; changes made through the slice are applied to the parent list.
    /// </summary>
    public class AutoCompressedListSlice<T> : IList<T>
    {
        readonly AutoCompressedListBase<T> _parentList;
        /// <summary>
        /// Count defaults to 0, so a slice made without a count starts empty at startIndex.
        /// </summary>
        public AutoCompressedListSlice(AutoCompressedListBase<T> parentList, int startIndex = 0, int count = 0)
        {
            _parentList = parentList;
            AdjustSlice(startIndex, count);
        }
        public int StartIndex { get; private set; }
        public int Count { get; private set; }

        /// <summary>
        /// A null argument leaves that bound unchanged, so a caller can move the start without
        /// resizing, or the reverse.
        /// </summary>
        public void AdjustSlice(int? startIndex = null, int? count = null)
        {
            if (startIndex != null) StartIndex = startIndex.Value;
            if (count != null) Count = count.Value;
        }
        /// <summary>
        /// Valid element indices run from 0 to Count - 1; Insert and InsertRange use their own
        /// check that also accepts Count, meaning append.
        /// </summary>
        void BoundsCheck(int index)
        {
            if ((index < 0) || (index >= Count))
                throw new ArgumentOutOfRangeException("index");
        }

        public T this[int index]
        {
            get
            {
                BoundsCheck(index);
                return _parentList[index + StartIndex];
            }
            set
            {
                BoundsCheck(index);
                _parentList[index + StartIndex] = value;
            }
        }

        public bool IsReadOnly { get { return false; } }

        public void Add(T item)
        {
            // Appending places the item just past the slice's last element, at StartIndex + Count
            // in the parent.
            _parentList.Insert(StartIndex + Count, item);
            Count++;
        }

        public void Clear()
        {
            // Removes only the slice's own range from the parent, leaving StartIndex where it was.
            _parentList.RemoveRange(StartIndex, Count);
            Count = 0;
        }

        public bool Contains(T item) { throw new NotSupportedException(); }
        public void CopyTo(T[] array, int arrayIndex) { throw new NotSupportedException(); }
        public int IndexOf(T item) { throw new NotSupportedException(); }

        public void Insert(int index, T item)
        {
            if ((index < 0) || (index > Count))
                throw new ArgumentOutOfRangeException("index");
            _parentList.Insert(StartIndex + index, item);
            Count++;
        }

        public void AddRange(IList<T> list)
        {
            InsertRange(Count, list);
        }

        public void InsertRange(int index, IList<T> list)
        {
            if ((index < 0) || (index > Count))
                throw new ArgumentOutOfRangeException("index");
            _parentList.InsertRange(StartIndex + index, list);
            // The slice grows by the number of items in list.
            Count += list.Count;
        }

        public void InsertRange(int index, IEnumerable<T> enumerable, int count)
        {
            if ((index < 0) || (index > Count))
                throw new ArgumentOutOfRangeException("index");
            _parentList.InsertRange(StartIndex + index, enumerable, count);
            // Count grows by the caller's count, since the enumerable's length is not measured
            // here.
            Count += count;
        }

        public bool Remove(T item) { throw new NotSupportedException(); }

        public void RemoveAt(int index)
        {
            BoundsCheck(index);
            _parentList.RemoveAt(StartIndex + index);
            Count--;
        }

        public void RemoveRange(int index, int count)
        {
            if (index < 0) throw new ArgumentOutOfRangeException("index");
            if (count < 0) throw new ArgumentOutOfRangeException("count");
            // Rejects ranges running past the slice's end: with Count 10, index 8 and count 3, 10
            // - 8 = 2 is below 3, so it throws; an index above Count fails here too.
            if (Count - index < count) throw new ArgumentException();
            _parentList.RemoveRange(StartIndex + index, count);
            Count -= count;
        }

        public AutoCompressedListBase<T> GetRange(int index, int count)
        {
            if (index < 0) throw new ArgumentOutOfRangeException("index");
            if (count < 0) throw new ArgumentOutOfRangeException("count");
            if (Count - index < count) throw new ArgumentException();
            // Returns whatever the parent's GetRange gives for the translated range, typed as
            // AutoCompressedListBase rather than as a slice.
            return _parentList.GetRange(StartIndex + index, count);
        }

        public int BinarySearch(T item, IComparer<T> comparer)
        {
            // Searches only the slice's range of the parent, so the result comes back as a parent
            // index.
            var result = _parentList.BinarySearch(StartIndex, Count, item, comparer);
            // A negative result is the complement of a parent insertion point; it is decoded,
            // shifted into slice terms and complemented again, so a parent result of ~7 with
            // StartIndex 5 becomes ~2.
            if (result < 0) return ~(~result - StartIndex);
            return result - StartIndex;
        }

        public IEnumerator<T> GetEnumerator() { return new AutoCompressedListSliceEnumerator(this); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        class AutoCompressedListSliceEnumerator : IEnumerator<T>
        {
            readonly AutoCompressedListSlice<T> _list;
            int _index;
            T _current;
            public AutoCompressedListSliceEnumerator(AutoCompressedListSlice<T> list)
            {
                _list = list;
                _index = 0;
                _current = default(T);
            }

            public void Dispose() { }

            public bool MoveNext()
            {
                // Reads through the slice indexer, so each step sees the slice's current Count and
                // parent contents.
                if (_index < _list.Count)
                {
                    _current = _list[_index];
                    _index++;
                    return true;
                }
                // Parking the index past Count makes a repeated MoveNext return false while Count
                // is unchanged.
                _index = _list.Count + 1;
                _current = default(T);
                return false;
            }

            public void Reset()
            {
                _index = 0;
                _current = default(T);
            }

            /// <summary>
            /// Returns default(T) before the first MoveNext and after the end is reached.
            /// </summary>
            public T Current { get { return _current; } }
            object IEnumerator.Current { get { return Current; } }
        }
    }
}
