using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// List of strings (that inherits from AutoCompressedListBase) that performs more efficiently than using AutoCompressedList of type string.
    /// This implementation is based on the list being very sparse - highly non-streaming in nature. This implementation is designed in the
    /// case where typically a lot of values in each chunk of the list are null - and it is efficient in only serializing the non-null
    /// values. This is particularly useful for the BDIO owning lists that store an error message for an input channel only on channels that have an error.
    /// </summary>
    public class AutoCompressedStringList : AutoCompressedListBase<string>
    {
        /// <summary>
        /// The constructor that allows you to customize the thresholds.
        /// </summary>
        /// <param name="maximumChunkSize"> The number of items that a chunk can have. </param>
        /// <param name="maximumNumberOfRecentlyUsedChunks"> The number of recently used chunks that should be kept in
        /// uncompressed mode. </param>
        public AutoCompressedStringList(int maximumChunkSize, int maximumNumberOfRecentlyUsedChunks)
            : base(maximumChunkSize, maximumNumberOfRecentlyUsedChunks)
        {
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AutoCompressedStringList()
        {
        }

        /// <summary>
        /// Creates a clone object when something like a GetRange call occurs.
        /// </summary>
        /// <returns> The newly create clone object. </returns>
        protected override AutoCompressedListBase<string> CreateNewAutoCompressedListWithSameTypeAndSettings()
        {
            return new AutoCompressedStringList(_maximumItemsPerChunk, _maximumRecentlyUsedChunksListSize);
        }

        /// <summary>
        /// Gets the values for the specified range from the list as a new smaller list.
        /// </summary>
        /// <param name="index"> The start index of the list range. </param>
        /// <param name="count"> The number of items in the list range. </param>
        /// <returns> The new list with the values from the specified range. </returns>
        public new AutoCompressedStringList GetRange(int index, int count)
        {
            return (AutoCompressedStringList)base.GetRange(index, count);
        }

        /// <summary>
        /// Implementation of the serialization that converts a list of strings into a raw memory stream.
        /// </summary>
        /// <param name="source"> The list to serialize from. </param>
        /// <returns> A memory stream that contains the serialized data. </returns>
        protected override MemoryStream SerializeChunk(List<string> source)
        {
            // This could be a using statement, but we return it because we don't want to close
            var mem = new MemoryStream();
            // Little-endian UTF-16 with no byte order mark, and invalid data throws. This must
            // match the reader in DeserializeChunk. The final true keeps mem open after the writer
            // is disposed, so it can be returned.
            using (var binWriter = new BinaryWriter(
                    mem,
                    new UnicodeEncoding(false, false, true),
                    true))
            {
                // The count is written first so the reader can size the array, including trailing
                // null entries that are never written.
                binWriter.Write(source.Count);

                // only serialize non-null strings
                for (int i = 0; i < source.Count; i++)
                {
                    var str = source[i];
                    if (str != null)
                    {
                        // Each entry is an index followed by a length-prefixed string. Null
                        // entries are skipped, but empty strings are still written. For example, a
                        // chunk of 5 with only index 3 set to "ab" takes 13 bytes: 4 for the
                        // count, 4 for the index, 1 for the length prefix and 4 for the
                        // characters.
                        binWriter.Write(i);
                        binWriter.Write(str);
                    }
                }
            }

            // NOTE - the caller restores the stream to its start position before reading it
            return mem;
        }

        /// <summary>
        /// Implementation of the deserializing that converts a raw memory stream into a list of strings.
        /// </summary>
        /// <param name="stream"> The stream to deserialize from. </param>
        /// <returns> The list with the deserialized data. </returns>
        protected override List<string> DeserializeChunk(Stream stream)
        {
            // Disposing this reader also closes the stream. The stream must be positioned at its
            // start, as the caller does.
            using (var binReader = new BinaryReader(
                stream,
                new UnicodeEncoding(false, false, true)))
            {
                // Every slot starts as null, so indices that are not in the stream stay null.
                string[] array = new string[binReader.ReadInt32()];

                // Reads index and string pairs until the stream ends. An index outside the header
                // count throws.
                while (stream.Position < stream.Length)
                {
                    // pull out the index, and assign the string
                    int index = binReader.ReadInt32();
                    array[index] = binReader.ReadString();
                }

                return new List<string>(array);
            }
        }
    }
}
