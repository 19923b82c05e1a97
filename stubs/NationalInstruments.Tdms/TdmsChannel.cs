// Stand-in for the NI TDMS library (NationalInstruments.Tdms): a channel, a typed list of values appended in blocks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace NationalInstruments.Tdms
{
    /// <summary>
    /// A named channel in a <see cref="TdmsChannelGroup"/>, holding the values of all appends in order.
    /// </summary>
    public sealed class TdmsChannel
    {
        private readonly TdmsFile _file;

        /// <summary>
        /// Initializes a new instance of the <see cref="TdmsChannel"/> class with no values.
        /// </summary>
        public TdmsChannel(TdmsFile file, string name, TdmsDataType dataType)
        {
            _file = file;
            Name = name;
            DataType = dataType;
            Values = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(TdmsFile.GetElementType((int)dataType)));
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the element type.
        /// </summary>
        public TdmsDataType DataType { get; }

        /// <summary>
        /// Gets the total number of values appended.
        /// </summary>
        public long DataCount => Values.Count;

        /// <summary>
        /// Gets the values, a <see cref="List{T}"/> of the element type.
        /// </summary>
        internal IList Values { get; }

        /// <summary>
        /// Appends one value.
        /// </summary>
        public void AppendData<T>(T value)
        {
            AppendData(new[] { value });
        }

        /// <summary>
        /// Appends values, of the element type, after those already in the channel.
        /// </summary>
        public void AppendData<T>(T[] values)
        {
            _file.MarkModified();
            ((List<T>)Values).AddRange(values);
        }

        /// <summary>
        /// Gets all values.
        /// </summary>
        public T[] GetData<T>()
        {
            return GetData<T>(0, Values.Count);
        }

        /// <summary>
        /// Gets <paramref name="count"/> values, of the element type, from <paramref name="startIndex"/> on, whichever appends they came from.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The range does not lie within the values.</exception>
        public T[] GetData<T>(long startIndex, int count)
        {
            if (startIndex < 0 || count < 0 || startIndex + count > Values.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(startIndex), string.Format(CultureInfo.InvariantCulture,
                    "Cannot read {0} values from index {1} of channel '{2}' with {3} values.", count, startIndex, Name, Values.Count));
            }
            return ((List<T>)Values).GetRange((int)startIndex, count).ToArray();
        }
    }
}
