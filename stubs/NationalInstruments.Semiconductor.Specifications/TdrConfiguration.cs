// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): TDR (time-domain reflectometry) offsets per instrument channel.
using System.Collections.Generic;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// TDR offsets per instrument channel, with a comment.
    /// </summary>
    public class TdrConfiguration
    {
        private readonly List<TdrPinInfo> _tdrPinInfos = new List<TdrPinInfo>();

        /// <summary>Gets the channel entries in the order added.</summary>
        public IEnumerable<TdrPinInfo> TdrPinInfos => _tdrPinInfos;

        /// <summary>Gets or sets the comment.</summary>
        public string Comment { get; set; }

        /// <summary>Adds a channel entry.</summary>
        public void AddTdrPinInfo(string instrument, int channel, UnitAwareNumericValue tdrValue, bool enabled)
        {
            _tdrPinInfos.Add(new TdrPinInfo(instrument, channel, tdrValue, enabled));
        }
    }

    /// <summary>
    /// The TDR offset of one instrument channel.
    /// </summary>
    public class TdrPinInfo
    {
        /// <summary>Initializes a channel entry.</summary>
        public TdrPinInfo(string instrument, int channel, UnitAwareNumericValue tdrValue, bool enabled)
        {
            Instrument = instrument;
            Channel = channel;
            TdrValue = tdrValue;
            Enabled = enabled;
        }

        /// <summary>Gets the instrument name.</summary>
        public string Instrument { get; }

        /// <summary>Gets the channel number.</summary>
        public int Channel { get; }

        /// <summary>Gets or sets whether the offset is applied.</summary>
        public bool Enabled { get; set; }

        /// <summary>Gets or sets the offset.</summary>
        public UnitAwareNumericValue TdrValue { get; set; }
    }
}
