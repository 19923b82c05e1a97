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
        private readonly Type _elementType;

        /// <summary>
        /// Initializes a new instance of the <see cref="TdmsChannel"/> class with no values.
        /// </summary>
        public TdmsChannel(TdmsFile file, string name, TdmsDataType dataType)
        {
            _file = file;
            Name = name;
            DataType = dataType;
            _elementType = TdmsFile.GetElementType((int)dataType);
            Values = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(_elementType));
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
        /// Appends values after those already in the channel; values of another type are converted to the element type.
        /// </summary>
        public void AppendData<T>(T[] values)
        {
            _file.MarkModified();
            if (Values is List<T> list)
            {
                list.AddRange(values);
                return;
            }
            foreach (T value in values)
            {
                Values.Add(Convert.ChangeType(value, _elementType, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// Gets all values.
        /// </summary>
        public T[] GetData<T>()
        {
            return GetData<T>(0, Values.Count);
        }

        /// <summary>
        /// Gets <paramref name="count"/> values from <paramref name="startIndex"/> on, whichever appends they came from.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">The range does not lie within the values.</exception>
        public T[] GetData<T>(long startIndex, int count)
        {
            if (startIndex < 0 || count < 0 || startIndex + count > Values.Count)
            {
                throw new ArgumentOutOfRangeException(nameof(startIndex), string.Format(CultureInfo.InvariantCulture,
                    "Cannot read {0} values from index {1} of channel '{2}' with {3} values.", count, startIndex, Name, Values.Count));
            }
            if (Values is List<T> list)
            {
                return list.GetRange((int)startIndex, count).ToArray();
            }
            var result = new T[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = (T)Convert.ChangeType(Values[(int)startIndex + i], typeof(T), CultureInfo.InvariantCulture);
            }
            return result;
        }
    }
}
