// Stand-in for the NI TDMS library (NationalInstruments.Tdms): a named, typed property of a file or a channel group.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NationalInstruments.Tdms
{
    /// <summary>
    /// A named property with a value of the type its <see cref="TdmsPropertyDataType"/> gives.
    /// </summary>
    public sealed class TdmsProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TdmsProperty"/> class; the value is converted to the data type.
        /// </summary>
        public TdmsProperty(string name, TdmsPropertyDataType dataType, object value)
        {
            Name = name;
            DataType = dataType;
            Value = Convert.ChangeType(value, TdmsFile.GetElementType((int)dataType), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the data type.
        /// </summary>
        public TdmsPropertyDataType DataType { get; }

        /// <summary>
        /// Gets the value, of the CLR type of <see cref="DataType"/>.
        /// </summary>
        public object Value { get; }

        /// <summary>
        /// Gets the value as <typeparamref name="T"/>, the CLR type of <see cref="DataType"/>.
        /// </summary>
        public T GetValue<T>()
        {
            return (T)Value;
        }

        /// <summary>
        /// Adds a property to <paramref name="properties"/>, replacing one of the same name.
        /// </summary>
        internal static TdmsProperty Set(List<TdmsProperty> properties, string name, TdmsPropertyDataType dataType, object value)
        {
            var property = new TdmsProperty(name, dataType, value);
            int index = properties.FindIndex(p => p.Name == name);
            if (index >= 0)
            {
                properties[index] = property;
            }
            else
            {
                properties.Add(property);
            }
            return property;
        }
    }
}
