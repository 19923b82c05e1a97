using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using NationalInstruments.Core;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Generic List that automatically chops the data into chunks and compresses the data in the chunks as needed to reduce its memory footprint.
    /// This class takes advantage of unmanaged types to make things fast. However, note that because of that for certain heavily used types
    /// you will need to also write a dedicated class that uses a specialized approach to serialize and compress the data rather than using
    /// this generic approach. This particularly applies for strings.
    ///
    /// NOTE on usage: As much as possible, please use the AddRange and related methods for adding to the list rather than calling Insert
    /// and Add repeatedly. The insert calls are designed to be efficient for the small number of items that are typically modified in a
    /// data chunk, and don't perform well when setting thousands or millions of items in the same chunk at once.
    /// </summary>
    /// <typeparam name="T"> The unmanaged type to use for the list. </typeparam>
    public class AutoCompressedList<T> : AutoCompressedListBase<T> where T : unmanaged
    {
        /// <summary>
        /// Reads the private backing array of List&lt;T&gt; so a chunk can be copied without first
        /// calling ToArray. If the field is not found, the accessor is null and
        /// GetListInternalArray falls back to a copy.
        /// </summary>
        private static readonly Lazy<FieldInfo> InternalArrayAccessor = new Lazy<FieldInfo>(
            () => typeof(List<T>).GetField("_items", BindingFlags.Instance | BindingFlags.NonPublic));

        /// <summary>
        /// Enums are compared by their underlying type, so an enum backed by byte or sbyte also
        /// takes the byte fast paths below.
        /// </summary>
        private static readonly Type UnderlyingType = typeof(T).IsEnum ? Enum.GetUnderlyingType(typeof(T)) : typeof(T);

        /// <summary>
        /// The constructor that allows you to customize the thresholds.
        /// </summary>
        /// <param name="maximumChunkSize"> The number of items that a chunk can have. </param>
        /// <param name="maximumNumberOfRecentlyUsedChunks"> The number of recently used chunks that should be kept in
        /// uncompressed mode. </param>
        public AutoCompressedList(int maximumChunkSize, int maximumNumberOfRecentlyUsedChunks)
            : base(maximumChunkSize, maximumNumberOfRecentlyUsedChunks)
        {
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AutoCompressedList()
        {
        }

        /// <summary>
        /// Creates a clone object when something like a GetRange call occurs.
        /// </summary>
        /// <returns> The newly create clone object. </returns>
        protected override AutoCompressedListBase<T> CreateNewAutoCompressedListWithSameTypeAndSettings()
        {
            // Passes the same chunk size and recently used limit, so a range taken from this list
            // is chunked and compressed the same way.
            return new AutoCompressedList<T>(_maximumItemsPerChunk, _maximumRecentlyUsedChunksListSize);
        }

        /// <summary>
        /// Gets the values for the specified range from the list as a new smaller list.
        /// </summary>
        /// <param name="index"> The start index of the list range. </param>
        /// <param name="count"> The number of items in the list range. </param>
        /// <returns> The new list with the values from the specified range. </returns>
        public new AutoCompressedList<T> GetRange(int index, int count)
        {
            // The cast holds because CreateNewAutoCompressedListWithSameTypeAndSettings always
            // builds an AutoCompressedList<T>.
            return (AutoCompressedList<T>)base.GetRange(index, count);
        }

        /// <summary>
        /// The returned array can be longer than list.Count because it is the list's capacity
        /// buffer. Callers must only use the first Count items.
        /// </summary>
        private static T[] GetListInternalArray(List<T> list)
        {
            var internalInfo = InternalArrayAccessor.Value;
            var array = internalInfo?.GetValue(list) as T[];
            return array ?? list.ToArray();
        }

        /// <summary>
        /// Implementation of the serialization that converts a list of our unmanaged types into a raw memory stream.
        /// </summary>
        /// <param name="source"> The list to serialize from. </param>
        /// <returns> A memory stream that contains the serialized data. </returns>
        protected override unsafe MemoryStream SerializeChunk(List<T> source)
        {
            // Only the first source.Count items are valid. Any capacity beyond that is ignored by
            // the length limits below.
            var underlyingArray = GetListInternalArray(source);

            // Serialization for bytes is much more efficient as we don't have to allocate a new array and copy the data to it.
            // This ends up doing about 1 GB/s/thread on the high 8 bit event pod with 64 channels.
            if (UnderlyingType == typeof(sbyte) || UnderlyingType == typeof(byte))
            {
                // Wraps the list's own storage with no copy, limited to Count bytes and read-only.
                // When the private array was found, the stream shares memory with the list, so the
                // list must not change while the stream is in use.
                return new MemoryStream((byte[])(object)underlyingArray, 0, source.Count, false);
            }

            // The byte length is Count times the item size. For example, 1000 ints need 4000
            // bytes.
            var serializedData = new byte[source.Count * sizeof(T)];
            // Pinning keeps the garbage collector from moving either array during the raw memory
            // copy.
            fixed (void* sourcePointer = underlyingArray)
            {
                fixed (byte* destinationPointer = serializedData)
                {
                    Buffer.MemoryCopy(sourcePointer, destinationPointer, serializedData.Length, serializedData.Length);
                }
            }

            return new MemoryStream(serializedData, false);
        }

        /// <summary>
        /// Implementation of the deserializing that converts a raw memory stream into a list of our unmanaged types.
        /// </summary>
        /// <param name="stream"> The stream to deserialize from. </param>
        /// <returns> The list with the deserialized data. </returns>
        protected override unsafe List<T> DeserializeChunk(Stream stream)
        {
            // Deserialization for bytes is much more efficient as we don't have to allocate a new array and copy the data into it. This
            // ends up doing about 1.5 GB/s/thread on the high 8 bit event pod with 64 channels.
            if (UnderlyingType == typeof(sbyte) || UnderlyingType == typeof(byte))
            {
                var theByteArray = new T[stream.Length];
                // Each byte-sized item takes exactly one byte, so the stream length is also the
                // item count.
                stream.Read((byte[])(object)theByteArray, 0, theByteArray.Length);
                return new List<T>(theByteArray);
            }

            // Making a local byte array and then copying the bytes over is faster - by a lot on .NET Framework version 4.6 (this changed for .NET core version 3)
            // but that approach requires an extra copy if it's not a byte, so we don't use the fast paths above.
            var byteArray = new byte[stream.Length];
            stream.Read(byteArray, 0, byteArray.Length);
            // Integer division drops any leftover bytes. For example, 10 bytes read as ints give 2
            // items, and the assert below reports the remainder.
            var array = new T[byteArray.Length / sizeof(T)];

            Log.Assert(0, array.Length * sizeof(T) == byteArray.Length, "Stream is unexpectedly not a multiple of the type it is supposed to be.");
            fixed (byte* sourcePointer = byteArray)
            {
                fixed (void* destinationPointer = array)
                {
                    Buffer.MemoryCopy(sourcePointer, destinationPointer, byteArray.Length, byteArray.Length);
                }
            }

            return new List<T>(array);
        }
    }
}
