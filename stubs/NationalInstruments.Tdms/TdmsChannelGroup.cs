// Stand-in for the NI TDMS library (NationalInstruments.Tdms): a named group of channels with properties.
using System.Collections.Generic;

namespace NationalInstruments.Tdms
{
    /// <summary>
    /// A named group of channels in a <see cref="TdmsFile"/>, with properties of its own.
    /// </summary>
    public sealed class TdmsChannelGroup
    {
        private readonly TdmsFile _file;

        /// <summary>
        /// Initializes a new instance of the <see cref="TdmsChannelGroup"/> class with no channels or properties.
        /// </summary>
        public TdmsChannelGroup(TdmsFile file, string name)
        {
            _file = file;
            Name = name;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the channels in the order they were added.
        /// </summary>
        internal List<TdmsChannel> Channels { get; } = new List<TdmsChannel>();

        /// <summary>
        /// Gets the properties in the order they were added.
        /// </summary>
        internal List<TdmsProperty> Properties { get; } = new List<TdmsProperty>();

        /// <summary>
        /// Adds a channel with no values, or returns the channel of that name if there is one.
        /// </summary>
        public TdmsChannel AddChannel(string name, TdmsDataType dataType)
        {
            TdmsChannel channel = GetChannel(name);
            if (channel == null)
            {
                _file.MarkModified();
                channel = new TdmsChannel(_file, name, dataType);
                Channels.Add(channel);
            }
            return channel;
        }

        /// <summary>
        /// Gets the channel of that name, or null if there is none.
        /// </summary>
        public TdmsChannel GetChannel(string name)
        {
            return Channels.Find(c => c.Name == name);
        }

        /// <summary>
        /// Gets the channels in the order they were added.
        /// </summary>
        public IReadOnlyList<TdmsChannel> GetChannels()
        {
            return Channels.AsReadOnly();
        }

        /// <summary>
        /// Adds a property, replacing one of the same name.
        /// </summary>
        public TdmsProperty AddProperty(string name, TdmsPropertyDataType dataType, object value)
        {
            _file.MarkModified();
            return TdmsProperty.Set(Properties, name, dataType, value);
        }

        /// <summary>
        /// Gets the property of that name, or null if there is none.
        /// </summary>
        public TdmsProperty GetProperty(string name)
        {
            return Properties.Find(p => p.Name == name);
        }
    }
}
