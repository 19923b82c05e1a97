using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.CompilerServices;
using NationalInstruments.Core;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Generic List that automatically chops the data into chunks and compresses the data in the chunks as needed to reduce its memory footprint.
    /// 
    /// NOTE on usage: As much as possible, please use the AddRange and related methods for adding to the list rather than calling Insert
    /// and Add repeatedly. The insert calls are designed to be efficient for the small number of items that are typically modified in a
    /// data chunk, and don't perform well when setting thousands or millions of items in the same chunk at once.
    /// </summary>
    /// <typeparam name="T"> The type to use for the list. </typeparam>
    public abstract class AutoCompressedListBase<T> : IList<T>
    {
        /// <summary>
        /// Chunks are kept in list order with contiguous StartIndex values; chunk i begins where
        /// chunk i - 1 ends.
        /// </summary>
        private readonly List<DataChunk> _chunks = new List<DataChunk>();
        /// <summary>
        /// Ordered oldest first. Holds only uncompressed chunks and is capped at
        /// _maximumRecentlyUsedChunksListSize.
        /// </summary>
        private readonly List<DataChunk> _recentlyUsedChunks = new List<DataChunk>();
        private readonly int _minimumItemsPerChunk;
        protected readonly int _maximumItemsPerChunk;
        protected readonly int _maximumRecentlyUsedChunksListSize;

        private const int MinItemsPerChunkFraction = 8;

        private DataChunk _mostRecentlyUsedChunk;
        private bool _isMostRecentlyUsedChunkLast;

        /* Serialize and Deserialize of T work by taking a list of T. We convert that list of T's in to a memory stream containing those values for serialization,
         * and for deserialization we return the values of type T in a list containing those values. You can do your own interpretation of the contents of
         * the memory stream, which can include references. So if you need to return a different subset of values during serialization the user level interface
         * is the same. You can cast an arbitrary object to the type T  and then into the original type. Alternatively we could have switched the signature to use 
         * generic T or non-generic type object.
         */
        protected abstract MemoryStream SerializeChunk(List<T> source);
        /// <summary>
        /// The items a chunk holds after decompression come from the returned list, so it must
        /// contain exactly the items that were serialized, in order.
        /// </summary>
        protected abstract List<T> DeserializeChunk(Stream stream);
        /// <summary>
        /// Used by GetRange so the copy uses the same chunk settings and serialization.
        /// </summary>
        protected abstract AutoCompressedListBase<T> CreateNewAutoCompressedListWithSameTypeAndSettings();

        /// <summary>
        /// The constructor that allows you to customize the thresholds.
        /// </summary>
        /// <param name="maximumChunkSize"> The number of items that a chunk can have. </param>
        /// <param name="maximumNumberOfRecentlyUsedChunks"> The number of recently used chunks that should be kept in
        /// uncompressed mode. </param>
        protected AutoCompressedListBase(int maximumChunkSize, int maximumNumberOfRecentlyUsedChunks)
        {
            // Requiring at least MinItemsPerChunkFraction items keeps the derived minimum chunk
            // size at 1 or more.
            if (maximumChunkSize < MinItemsPerChunkFraction)
                throw new ArgumentOutOfRangeException(nameof(maximumChunkSize));

            if (maximumNumberOfRecentlyUsedChunks < 1)
                throw new ArgumentOutOfRangeException(nameof(maximumNumberOfRecentlyUsedChunks));

            _maximumItemsPerChunk = maximumChunkSize;
            // For example, 100000 / 8 gives a minimum of 12500 items before a chunk is merged
            // away.
            _minimumItemsPerChunk = _maximumItemsPerChunk / MinItemsPerChunkFraction;
            _maximumRecentlyUsedChunksListSize = maximumNumberOfRecentlyUsedChunks;
        }

        /// <summary>
        /// Default constructor with values optimized for our streaming use case on the BDIO objects. These can change in the future. 
        /// </summary>
        protected AutoCompressedListBase()
            : this(100000, 10)
        {
        }

        /// <inheritdoc />
        public IEnumerator<T> GetEnumerator()
        {
            return new AutoCompressedListEnumerator(this);
        }

        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <inheritdoc />
        public void Add(T item)
        {
            // Appends use the one-past-the-end path of the chunk lookup.
            Insert(Count, item);
        }

        /// <inheritdoc />
        public void Clear()
        {
            // Chunks are dropped without being compressed.
            _recentlyUsedChunks.Clear();
            _mostRecentlyUsedChunk = null;
            _isMostRecentlyUsedChunkLast = false;
            Count = 0;
            _chunks.Clear();
        }

        /// <inheritdoc />
        public bool Contains(T item) => throw new NotSupportedException();

        /// <inheritdoc />
        public void CopyTo(T[] array, int arrayIndex) => throw new NotSupportedException();

        /// <inheritdoc />
        public bool Remove(T item) => throw new NotSupportedException();

        /// <inheritdoc />
        public int Count { get; private set; }

        /// <inheritdoc />
        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <inheritdoc />
        public int IndexOf(T item) => throw new NotSupportedException();

        /// <inheritdoc />
        public void Insert(int index, T item)
        {
            // Count is an int, so one more item would overflow it.
            if (int.MaxValue == Count)
            {
                throw new InvalidOperationException("Max list size exceeded");
            }

            var chunk = GetUncompressedChunk(index, true);
            chunk.UncompressedData.Insert(index - chunk.StartIndex, item);
            // Later chunks shift by one item. This also refreshes Count, and must happen before
            // any further lookup by index.
            UpdateStartIndicesStartingAt(chunk.ChunkIndex + 1);
            SplitChunkIfNeeded(chunk);
        }

        /// <inheritdoc />
        public void RemoveAt(int index)
        {
            var chunk = GetUncompressedChunk(index, false);
            chunk.UncompressedData.RemoveAt(index - chunk.StartIndex);
            UpdateStartIndicesStartingAt(chunk.ChunkIndex + 1);
            CleanupChunkIfTooSmallOrEmpty(chunk);
        }

        /// <inheritdoc />
        public T this[int index]
        {
            get
            {
                var chunk = GetUncompressedChunk(index, false);
                return chunk.UncompressedData[index - chunk.StartIndex];
            }

            set
            {
                var chunk = GetUncompressedChunk(index, false);
                chunk.UncompressedData[index - chunk.StartIndex] = value;
            }
        }

        /// <summary>
        /// Gets the values for the specified range from the list as a new smaller list.
        /// </summary>
        /// <param name="index"> The start index of the list range. </param>
        /// <param name="count"> The number of items in the list range. </param>
        /// <returns> The new list with the values from the specified range. </returns>
        public AutoCompressedListBase<T> GetRange(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            // Written as a subtraction so that index + count cannot overflow.
            if (Count - index < count)
            {
                throw new ArgumentException();
            }

            var newList = CreateNewAutoCompressedListWithSameTypeAndSettings();
            var remainingCount = count;
            while (remainingCount > 0)
            {
                // The source position advances by the number of items already copied. Each pass
                // copies up to the end of the current chunk.
                int newIndex = index + newList.Count;
                var chunk = GetUncompressedChunk(newIndex, false);
                int indexInChunk = newIndex - chunk.StartIndex;
                int countToAddNow = Math.Min(chunk.Count - indexInChunk, remainingCount);
                var range = chunk.UncompressedData.GetRange(indexInChunk, countToAddNow);

                newList.AddRange(range);
                remainingCount -= countToAddNow;
            }

            return newList;
        }

        /// <summary>
        /// Sets existing values in the range of indices in the current list, starting at the specified index using the values from the enumerable.
        /// </summary>
        /// <param name="index"> The index of the list to begin setting values. </param>
        /// <param name="list"> The list of new values to set. </param>
        public void SetRange(int index, IList<T> list)
        {
            SetRange(index, list, 0, list.Count);
        }

        /// <summary>
        /// Sets existing values in the range of indices in the list, starting at the specified index using the values from the
        /// sub-range of the specified list.
        /// </summary>
        /// <param name="index"> The index of the list to begin setting values. </param>
        /// <param name="list"> The list of new values to set. </param>
        /// <param name="startIndex"> The index of the specified list to begin pulling values from. </param>
        /// <param name="count"> The number of values to set. </param>
        public void SetRange(int index, IList<T> list, int startIndex, int count)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            SetRange(index, EnumerateListWithStartIndexAndCount(list, startIndex, count), count);
        }

        /// <summary>
        /// Sets existing values in the range of indices in the current list, starting at the specified index using values from the enumerable.
        /// </summary>
        /// <param name="index"> The index of the list to begin setting values. </param>
        /// <param name="enumerable"> The enumerable containing the values to set. </param>
        /// <param name="count"> The number of values to set. To avoid a needless enumeration, it's required to specify this. </param>
        public void SetRange(int index, IEnumerable<T> enumerable, int count)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index));

            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count));

            if (Count - index < count)
                throw new ArgumentException();

            using (var enumerator = enumerable.GetEnumerator())
            {
                var countSet = 0;
                while (countSet < count)
                {
                    var chunk = GetUncompressedChunk(index + countSet, false);
                    int indexInChunk = index + countSet - chunk.StartIndex;
                    int countInChunk = Math.Min(chunk.Count - indexInChunk, count - countSet);

                    for (int i = 0; i < countInChunk; i++)
                    {
                        // Items set before the source runs out stay set.
                        if (!enumerator.MoveNext())
                            throw new ArgumentOutOfRangeException(nameof(count));

                        chunk.UncompressedData[indexInChunk++] = enumerator.Current;
                    }

                    countSet += countInChunk;
                }
            }
        }

        /// <summary>
        /// Sets existing values in the range of indices in the current list, starting at the specified index to the specified value count times.
        /// </summary>
        /// <param name="index"> The index of the list to begin setting values. </param>
        /// <param name="value"> The value to set. </param>
        /// <param name="count"> The number of times to set value. </param>
        public void SetRepeatedValue(int index, T value, int count)
        {
            SetRange(index, Enumerable.Repeat(value, count), count);
        }

        /// <summary>
        /// Adds the values in the specified list to the end of this list.
        /// </summary>
        /// <param name="list"> The list to get values from to add to the end of this list. </param>
        public void AddRange(IList<T> list)
        {
            InsertRange(Count, list);
        }

        /// <summary>
        /// Adds the values in the sub-range of the specified list to the end of the list.
        /// </summary>
        /// <param name="list"> The list containing the values to add. </param>
        /// <param name="startIndex"> The index of the specified list to begin pulling values from. </param>
        /// <param name="count"> The number of values to add. </param>
        public void AddRange(IList<T> list, int startIndex, int count)
        {
            InsertRange(Count, list, startIndex, count);
        }

        /// <summary>
        /// Enumerates elements to a list.
        /// </summary>
        /// <param name="enumerator"> The enumerator. </param>
        /// <param name="count"> The count. </param>
        /// <returns> The list. </returns>
        private static List<T> EnumerateToList(IEnumerator<T> enumerator, int count)
        {
            var list = new List<T>(count);
            for (int i = 0; i < count; i++)
            {
                if (!enumerator.MoveNext())
                    throw new ArgumentOutOfRangeException(nameof(count));
                list.Add(enumerator.Current);
            }

            return list;
        }

        /// <summary>
        /// Returns an enumeration of the indicated list between the given indexes.
        /// </summary>
        /// <param name="list"> List to enumerate. </param>
        /// <param name="startIndex"> Starting index to enumerate from. </param>
        /// <param name="count"> Number of items to enumerate. </param>
        /// <returns> An enumerable of count items in the list from index to index+count-1 </returns>
        private static IEnumerable<T> EnumerateListWithStartIndexAndCount(IList<T> list, int startIndex, int count)
        {
            // startIndex and count are not checked against list here; reads go straight to its
            // indexer as the enumeration proceeds.
            for (int i = startIndex; i < (startIndex + count); i++)
            {
                yield return list[i];
            }
        }

        /// <summary>
        /// Inserts the values of the specified range into the list.
        /// </summary>
        /// <param name="index"> The index to insert items starting from. </param>
        /// <param name="list"> The list of items to be inserted. </param>
        public void InsertRange(int index, IList<T> list)
        {
            InsertRange(index, list, 0, list.Count);
        }

        /// <summary>
        /// Inserts the count values of the specified list starting at startIndex starting at the index specified into the list.
        /// </summary>
        /// <param name="index"> The index to insert items starting from. </param>
        /// <param name="list"> The list of items to be inserted. </param>
        /// <param name="startIndex"> The index to start at. </param>
        /// <param name="count"> The length of the sublist from the index to startIndex + count. </param>
        public void InsertRange(int index, IList<T> list, int startIndex, int count)
        {
            if (list == null)
            {
                throw new ArgumentNullException(nameof(list));
            }

            InsertRange(index, EnumerateListWithStartIndexAndCount(list, startIndex, count), count);
        }

        /// <summary>
        /// Inserts the values of the specified range into the list.
        /// </summary>
        /// <param name="index"> The index to insert items starting from. </param>
        /// <param name="enumerable"> The list of items to be inserted. </param>
        /// <param name="count"> The number of values to add. To avoid a needless enumeration, it's required to specify this. </param>
        public void InsertRange(int index, IEnumerable<T> enumerable, int count)
        {
            if (index < 0 || index > Count)
                throw new ArgumentOutOfRangeException(nameof(index));

            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count));

            // Written as a subtraction so that Count + count cannot overflow.
            if (int.MaxValue - Count < count)
            {
                throw new InvalidOperationException("Max list size exceeded");
            }

            using (var enumerator = enumerable.GetEnumerator())
            {
                var countChecked = 0;
                while (countChecked < count)
                {
                    var chunk = GetUncompressedChunk(index + countChecked, true);
                    var indexInChunk = index + countChecked - chunk.StartIndex;
                    // At most one chunk's worth is inserted per pass, so a single split afterwards
                    // restores the size limit. For example, appending 250000 to an empty list with
                    // a maximum of 100000 yields chunks of 100000, 100000 and 50000.
                    var chunkCountToSet = Math.Min(_maximumItemsPerChunk, count - countChecked);
                    chunk.UncompressedData.InsertRange(
                        indexInChunk,
                        EnumerateToList(enumerator, chunkCountToSet));
                    UpdateStartIndicesStartingAt(chunk.ChunkIndex + 1);
                    SplitChunkIfNeeded(chunk);
                    countChecked += chunkCountToSet;
                }
            }
        }

        /// <summary>
        /// Sets repeating values in the list.
        /// </summary>
        /// <param name="index"> The index to insert items starting from. </param>
        /// <param name="value"> The item to be set. </param>
        /// <param name="count"> The number of times to set value. </param>
        public void InsertRepeatedValue(int index, T value, int count)
        {
            // A single item goes through Insert; a count of 0 falls through to InsertRange and
            // changes nothing.
            if (count == 1)
            {
                // facilitate specific inserting helpers
                Insert(index, value);
                return;
            }

            InsertRange(index, Enumerable.Repeat(value, count), count);
        }

        /// <summary>
        /// Removes all values in the range specified from the list that fall between the indices: [index, index+count].
        /// </summary>
        /// <param name="index"> The index of the list to begin removing values. </param>
        /// <param name="count"> The number of values to remove. </param>
        public void RemoveRange(int index, int count)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            if (Count - index < count)
            {
                throw new ArgumentException();
            }

            var remainingCount = count;
            while (remainingCount > 0)
            {
                // Items after the removed span shift down, so each pass looks up the same index
                // again.
                var chunk = GetUncompressedChunk(index, false);
                var indexInChunk = index - chunk.StartIndex;
                var toRemoveNow = Math.Min(chunk.Count - indexInChunk, remainingCount);
                chunk.UncompressedData.RemoveRange(indexInChunk, toRemoveNow);
                UpdateStartIndicesStartingAt(chunk.ChunkIndex + 1);
                CleanupChunkIfTooSmallOrEmpty(chunk);
                remainingCount -= toRemoveNow;
            }
        }

        /// <summary>
        /// Does a binary search for the item specified using the comparer specified. Returns the index that the item is at.
        /// If the item can't be found, returns the bit-complement of the index the item should be inserted at in order to
        /// preserve the sort order.
        /// </summary>
        /// <param name="item"> The item to search for. </param>
        /// <param name="comparer"> The comparer to use to compare items. </param>
        /// <returns> The index of the item, or the bit-complement of the index the item should be inserted at to keep the
        /// list sorted. </returns>
        public int BinarySearch(T item, IComparer<T> comparer)
        {
            return BinarySearch(0, Count, item, comparer);
        }

        /// <summary>
        /// Does a binary search for the item specified using the comparer specified. Returns the index that the item is at.
        /// If the item can't be found, returns the bit-complement of the index the item should be inserted at in order to
        /// preserve the sort order.
        /// </summary>
        /// <param name="index"> The beginning index of the list range to search over. </param>
        /// <param name="count"> The number of items to search over. </param>
        /// <param name="item"> The item to search for. </param>
        /// <param name="comparer"> The comparer to use to compare items. </param>
        /// <returns> The index of the item, or the bit-complement of the index the item should be inserted at to keep the
        /// list sorted. </returns>
        public int BinarySearch(int index, int count, T item, IComparer<T> comparer)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            if (Count - index < count)
            {
                throw new ArgumentException();
            }

            var lowerIndex = index;
            var upperIndex = index + count - 1;
            while (lowerIndex <= upperIndex)
            {
                // Computing the midpoint from the difference avoids overflowing lowerIndex +
                // upperIndex.
                var middleIndex = lowerIndex + ((upperIndex - lowerIndex) >> 1);
                // Each probe goes through the indexer and can decompress a chunk.
                var compareResult = comparer.Compare(this[middleIndex], item);
                if (compareResult == 0)
                {
                    return middleIndex;
                }

                if (compareResult < 0)
                {
                    lowerIndex = middleIndex + 1;
                }
                else
                {
                    upperIndex = middleIndex - 1;
                }
            }

            // lowerIndex is the insertion point. Its complement is negative, even for 0.
            return ~lowerIndex;
        }

        #region Local implementation

        /// <summary>
        /// Gets the item from the cache, updating the cache in the process. The item is guaranteed to be uncompressed and ready for read/write usages.
        /// </summary>
        /// <param name="index"> The index in the list. </param>
        /// <param name="allowOnePastEndOfList"> the allow one past end of list. </param>
        /// <returns> The specified uncompressed chunk with all the data available. </returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private DataChunk GetUncompressedChunk(int index, bool allowOnePastEndOfList)
        {
            DataChunk chunk;

            // Early check to see if we hit on the most recently used chunk cache. If so, we return early.
            if (_mostRecentlyUsedChunk != null)
            {
                var chunkEndAddress = _mostRecentlyUsedChunk.StartIndex + _mostRecentlyUsedChunk.Count;

                // First check to see if we hit the most recently used chunk
                if (index >= _mostRecentlyUsedChunk.StartIndex)
                {
                    // If we hit the most recently used chunk, then we return the chunk. An exception to the rule is if we're adding
                    // to the end of the list right now and the most recently used chunk is actually the last element
                    if (index < chunkEndAddress ||
                        (allowOnePastEndOfList && _isMostRecentlyUsedChunkLast && index == chunkEndAddress))
                    {
                        // The fast path can skip the bounds check below. A non-last chunk ends
                        // before Count, and one past the end is only accepted when this chunk is
                        // the last one, so no out-of-range index is returned here.
                        return _mostRecentlyUsedChunk;
                    }
                }
            }

            // The first chunk is created below only when index is 0 and the list is empty, because
            // this check limits index to Count.
            if (index < 0 || index > Count || (index == Count && !allowOnePastEndOfList))
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }

            chunk = null;

            // This first check is mainly for collections that add a lot of data like RecordData, it prevents the need
            // to do an else sequence of creating the chunk and setting it in both parts for that sequence.
            if (_chunks.Count > 0)
            {
                // lookup to see if we're getting a chunk we've used before but is not the most recently used chunk
                // Search in reverse order to try to find it faster for typical usage patterns.
                var recentlyUsedChunkCount = _recentlyUsedChunks.Count;
                for (var cacheIndex = recentlyUsedChunkCount - 1; cacheIndex >= 0; cacheIndex--)
                {
                    var dataChunk = _recentlyUsedChunks[cacheIndex];
                    var chunkEndAddress = dataChunk.StartIndex + dataChunk.Count;
                    if (index >= dataChunk.StartIndex && index <= chunkEndAddress)
                    {
                        // The exception to the rule is the last chunk, which we let you access one past its end.
                        if (index < chunkEndAddress || dataChunk.ChunkIndex + 1 == _chunks.Count)
                        {
                            // If we hit on a recently used chunk, pull it out of the list and add it at the end since it is now more recent to the
                            // front of the recently used list.
                            chunk = dataChunk;
                            AddToRecentlyUsedChunks(dataChunk, false, true, cacheIndex);
                            break;
                        }
                    }
                }

                // Otherwise we don't have the chunk and this means we don't have any reasonable way to know what it is before looking it up
                if (chunk == null)
                {
                    // The probe chunk carries only a start index. The comparer orders by
                    // StartIndex alone, so _chunks must stay sorted by StartIndex with no gaps.
                    var chunkIndex = _chunks.BinarySearch(new DataChunk(index, 0, this), new DataChunkStartIndexComparer());

                    // An exact hit means the chunk starts at index. Otherwise the complement
                    // points past the chunk that holds index, so step back one. For example, with
                    // chunks starting at 0, 100 and 200, index 150 gives ~2, and ~(~2) - 1 = 1
                    // picks the chunk starting at 100. The first chunk always starts at 0 and
                    // index is at least 0, so the step back never goes below 0.
                    chunk = chunkIndex >= 0 ? _chunks[chunkIndex] : _chunks[~chunkIndex - 1];
                    // A chunk found here was not matched in the recently used list, so it is
                    // treated as compressed and is decompressed. This relies on the rule that
                    // chunks in that list are uncompressed and all others are compressed.
                    AddToRecentlyUsedChunks(chunk, true, false);
                }
            }
            else
            {
                // If we don't have any chunks yet create one for the list and return it
                var dataChunk = new DataChunk(0, 0, this);
                _chunks.Add(dataChunk);
                AddToRecentlyUsedChunks(dataChunk, false, false);

                chunk = dataChunk;
            }

            return chunk;
        }

        /// <summary>
        /// If the chunk becomes too small after removing a bunch of elements from the list, remove the chunk or merge it with an adjacent chunk.
        /// </summary>
        /// <param name="chunk"> The chunk to check for cleanup. </param>
        private void CleanupChunkIfTooSmallOrEmpty(DataChunk chunk)
        {
            if (chunk.UncompressedData.Count == 0)
            {
                // If the chunk has no data, then we can just remove the chunk
                _chunks.RemoveAt(chunk.ChunkIndex);
                // The removed chunk held no items, so only chunk indices shift and start indices
                // stay valid.
                UpdateChunkIndicesStartingAt(chunk.ChunkIndex);
                RemoveFromRecentlyUsedChunks(chunk);
                return;
            }

            // Only a non-last chunk below the minimum is merged into its successor; the last chunk
            // may stay small. With the default maximum of 100000 the minimum is 12500.
            if (chunk.Count < _minimumItemsPerChunk && (chunk.ChunkIndex + 1) < _chunks.Count)
            {
                // Otherwise, if the chunk contain less than our minimum ideal size and is not the last chunk in the list,
                // we move it's elements into the next chunk.
                // Note, such a move could cause the next chunk to become too large, and so we split it afterwards if needed

                // Copy the values in the chunk over to the next chunk, inserting them at the beginning
                var uncompressedData = chunk.UncompressedData;
                var nextChunk = GetUncompressedChunk(chunk.StartIndex + chunk.Count, false);
                nextChunk.UncompressedData.InsertRange(0, uncompressedData);

                // Remove the now unusable chunk
                _chunks.RemoveAt(chunk.ChunkIndex);
                UpdateChunkIndicesStartingAt(chunk.ChunkIndex);

                // Fix up the start index for the new chunk to take into account the range shift due to insertion
                var previousChunkIndex = nextChunk.ChunkIndex - 1;
                if (previousChunkIndex >= 0)
                {
                    var newPreviousChunk = _chunks[previousChunkIndex];
                    nextChunk.StartIndex = newPreviousChunk.StartIndex + newPreviousChunk.Count;
                }
                else
                {
                    nextChunk.StartIndex = 0;
                }

                // Drops the removed chunk from the cache, so the most recently used pointer never
                // refers to a chunk outside _chunks.
                RemoveFromRecentlyUsedChunks(chunk);
                // Prepending the merged items can push the next chunk past the maximum.
                SplitChunkIfNeeded(nextChunk);
            }
        }

        /// <summary>
        /// Splits chunks that become too large after inserting values into the list.
        /// </summary>
        /// <param name="chunk"> The chunk to check for splitting. </param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void SplitChunkIfNeeded(DataChunk chunk)
        {
            if (chunk.Count > _maximumItemsPerChunk)
            {
                // InsertRange adds at most the maximum per pass to a chunk already at or under the
                // maximum, so a chunk reaching this point holds no more than twice the maximum.
                Log.Assert(0, chunk.Count <= (2 * _maximumItemsPerChunk), "Unexpectedly big chunk in AutoCompressedListBase.");

                // Split the chunk, into _maximumItemsPerChunk chunks and leave the rest to be added again later, or an equal split otherwise
                int nextItemCount = chunk.ChunkIndex == _chunks.Count - 1 ? chunk.Count - _maximumItemsPerChunk : (chunk.Count / 2);
                var newChunk = new DataChunk(chunk.StartIndex + chunk.Count - nextItemCount, chunk.ChunkIndex + 1, this);
                // The tail is copied into the new chunk before it is removed from the old one.
                newChunk.UncompressedData.InsertRange(0, chunk.UncompressedData.GetRange(chunk.Count - nextItemCount, nextItemCount));
                chunk.UncompressedData.RemoveRange(chunk.Count - nextItemCount, nextItemCount);
                _chunks.Insert(newChunk.ChunkIndex, newChunk);
                // The new chunk's start is computed directly and later chunks keep their starts,
                // so only chunk indices need shifting.
                UpdateChunkIndicesStartingAt(newChunk.ChunkIndex + 1);

                // The new chunk joins the recently used list uncompressed, which can evict and
                // compress the oldest entry.
                AddToRecentlyUsedChunks(newChunk, false, false);
            }
        }

        /// <summary>
        /// Adds the chunk to the recently used list.
        /// </summary>
        /// <param name="chunk"> The chunk to add to the recently used list. </param>
        /// <param name="isCompressed"> A boolean representing whether the incoming chunk is compressed or not. </param>
        /// <param name="possiblyRecentlyUsed"> A hint on whether it's guaranteed not to already be in the list or not. </param>
        /// <param name="indexIfRecentlyUsed"> An optional parameter to provide the recently used cache index if already calculated so it doesn't need
        /// to be recalculated. </param>
        private void AddToRecentlyUsedChunks(DataChunk chunk, bool isCompressed, bool possiblyRecentlyUsed, int indexIfRecentlyUsed = -1)
        {
            // If we already needed an uncompressed chunk, make sure it's uncompressed before we proceed
            if (isCompressed)
            {
                chunk.DecompressData();
            }

            // If this is a chunk that might be in the list already, search for it. If so, pull it out so we can add it to the end as the
            // most recently used chunk.
            if (possiblyRecentlyUsed)
            {
                if (indexIfRecentlyUsed < 0)
                {
                    // DataChunk has no Equals override, so this search matches by reference.
                    indexIfRecentlyUsed = _recentlyUsedChunks.IndexOf(chunk);
                }

                if (indexIfRecentlyUsed >= 0)
                {
                    _recentlyUsedChunks.RemoveAt(indexIfRecentlyUsed);
                }
            }

            // If the list is full, compress the oldest chunk and remove it from the recently used list
            if (_recentlyUsedChunks.Count == _maximumRecentlyUsedChunksListSize)
            {
                var dataChunk = _recentlyUsedChunks[0];
                _recentlyUsedChunks.RemoveAt(0);
                dataChunk.CompressData();
            }

            // And stick the new chunk at the end of the list of recently used list as its more recently used.
            _recentlyUsedChunks.Add(chunk);
            _mostRecentlyUsedChunk = chunk;
            // Cached so the fast path can accept an append one past the end without scanning
            // _chunks.
            _isMostRecentlyUsedChunkLast = chunk.ChunkIndex == _chunks.Count - 1;
        }

        private void RemoveFromRecentlyUsedChunks(DataChunk chunk)
        {
            _recentlyUsedChunks.Remove(chunk);

            if (ReferenceEquals(_mostRecentlyUsedChunk, chunk))
            {
                // Falls back to the newest remaining cached chunk, or clears the fast path when
                // the cache is empty.
                var lastChunkIndex = _recentlyUsedChunks.Count - 1;

                if (lastChunkIndex >= 0)
                {
                    _mostRecentlyUsedChunk = _recentlyUsedChunks[lastChunkIndex];
                    _isMostRecentlyUsedChunkLast = _mostRecentlyUsedChunk.ChunkIndex == _chunks.Count - 1;
                }
                else
                {
                    _mostRecentlyUsedChunk = null;
                    _isMostRecentlyUsedChunkLast = false;
                }
            }
        }

        /// <summary>
        /// Updates the chunk indices on all chunks in the list starting from the specified index.
        /// </summary>
        /// <param name="chunkIndex"> The index to start updating from. </param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void UpdateChunkIndicesStartingAt(int chunkIndex)
        {
            var chunkCount = _chunks.Count;
            for (; chunkIndex < chunkCount; chunkIndex++)
            {
                _chunks[chunkIndex].ChunkIndex = chunkIndex;
            }
        }

        /// <summary>
        /// Updates the start indices on all chunks in the list starting from the specified index.
        /// </summary>
        /// <param name="chunkIndex"> The index to start updating from. </param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void UpdateStartIndicesStartingAt(int chunkIndex)
        {
            DataChunk previousChunk = null;

            var previousIndex = chunkIndex - 1;
            if (previousIndex >= 0)
            {
                previousChunk = _chunks[previousIndex];
            }

            while (chunkIndex < _chunks.Count)
            {
                var chunk = _chunks[chunkIndex];
                if (previousChunk == null)
                {
                    chunk.StartIndex = 0;
                }
                else
                {
                    chunk.StartIndex = previousChunk.StartIndex + previousChunk.Count;
                }

                previousChunk = chunk;
                chunkIndex++;
            }

            if (_chunks.Count > 0)
            {
                var lastChunk = _chunks[_chunks.Count - 1];
                // Count is only ever derived here, as the end of the last chunk, so every insert
                // or removal must pass through this method.
                Count = lastChunk.StartIndex + lastChunk.Count;
            }
            else
            {
                Count = 0;
            }
        }

        /// <summary>
        /// Data chunk implementation. This is where the data in the list is stored.
        /// </summary>
        private class DataChunk
        {
            public List<T> UncompressedData;
            private byte[] _compressedData;
            private int _count;

            public int StartIndex { get; set; }
            public int ChunkIndex { get; set; }
            /// <summary>
            /// While compressed, the item count is served from _count, because UncompressedData is
            /// null then.
            /// </summary>
            public int Count => UncompressedData?.Count ?? _count;

            private AutoCompressedListBase<T> Owner { get; }

            public DataChunk(int startIndex, int chunkIndex, AutoCompressedListBase<T> owner)
            {
                UncompressedData = new List<T>();
                _compressedData = null;
                _count = 0;
                StartIndex = startIndex;
                ChunkIndex = chunkIndex;
                Owner = owner;
            }

            public void CompressData()
            {
                using (var input = Owner.SerializeChunk(UncompressedData))
                {
                    using (var compressed = new MemoryStream())
                    {
                        // The DeflateStream must be disposed before ToArray so its final block is
                        // written. MemoryStream.ToArray still works after the stream has been
                        // closed.
                        using (var deflateStream = new DeflateStream(compressed, CompressionLevel.Fastest))
                        {
                            // SerializeChunk may leave the stream positioned at its end.
                            input.Position = 0;
                            input.CopyTo(deflateStream);
                        }
                        _compressedData = compressed.ToArray();
                    }

                    _count = UncompressedData.Count;
                    UncompressedData = null;
                }
            }

            /// <summary>
            /// Uncompresses the chunk with all the data available. This may take some time to do.
            /// </summary>
            public void DecompressData()
            {
                using (var source = new MemoryStream())
                {
                    using (var deflateStream = new DeflateStream(
                        new MemoryStream(_compressedData),
                        CompressionMode.Decompress))
                    {
                        deflateStream.CopyTo(source);
                    }

                    // Rewound so DeserializeChunk reads from the first byte.
                    source.Position = 0;
                    UncompressedData = Owner.DeserializeChunk(source);

                    // -1 is never read, because Count uses the list while UncompressedData is set.
                    _count = -1;
                    _compressedData = null;
                }
            }
        }

        private class DataChunkStartIndexComparer : IComparer<DataChunk>
        {
            public int Compare(DataChunk x, DataChunk y)
            {
                // A null chunk sorts before any non-null chunk.
                if (x == null)
                {
                    if (y != null)
                        return -1;

                    return 0;
                }

                if (y != null)
                    return x.StartIndex.CompareTo(y.StartIndex);

                return 1;
            }
        }

        #endregion

        #region AutoCompressedListEnumerator

        /// <summary>
        /// Rudimentary AutoCompressedList list enumerator that's a tad faster than the PagedLists.
        /// </summary>
        private class AutoCompressedListEnumerator : IEnumerator<T>
        {
            private readonly AutoCompressedListBase<T> _list;
            private int _index;
            private T _current;

            public AutoCompressedListEnumerator(AutoCompressedListBase<T> list)
            {
                _list = list;
                _index = 0;
                _current = default(T);
            }

            public void Dispose()
            {
            }

            public bool MoveNext()
            {
                if (_index < _list.Count)
                {
                    // Each step goes through the indexer and its chunk cache. There is no version
                    // check, so a change to the list between steps shows through instead of
                    // raising an exception.
                    _current = _list[_index];
                    _index++;
                    return true;
                }
                else
                {
                    // Parking past Count keeps later calls returning false until Reset.
                    _index = _list.Count + 1;
                    _current = default(T);
                    return false;
                }
            }

            public void Reset()
            {
                _index = 0;
                _current = default(T);
            }

            public T Current => _current;
            object IEnumerator.Current => Current;
        }

        #endregion
    }
}
