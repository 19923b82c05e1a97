// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): a pin map, the pins, pin groups and relay groups of a test system.
using System.Collections.Generic;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// A pin map: pins and pin groups by name, and relay groups.
    /// </summary>
    public interface IPinMap
    {
        /// <summary>Gets the pins by name.</summary>
        IReadOnlyDictionary<string, IPin> NameToPin { get; }

        /// <summary>Gets the pin groups by name.</summary>
        IReadOnlyDictionary<string, IPinGroup> NameToPinGroup { get; }

        /// <summary>Gets the pin groups in file order.</summary>
        IEnumerable<IPinGroup> GetPinGroups { get; }

        /// <summary>Gets the relay groups in file order.</summary>
        IEnumerable<RelayGroup> RelayGroups { get; }
    }

    /// <summary>
    /// A pin map as read by <see cref="PinMapLoader"/>.
    /// </summary>
    public class PinMap : IPinMap
    {
        private readonly Dictionary<string, IPin> _nameToPin = new Dictionary<string, IPin>();
        private readonly Dictionary<string, IPinGroup> _nameToPinGroup = new Dictionary<string, IPinGroup>();
        private readonly List<IPinGroup> _pinGroups = new List<IPinGroup>();
        private readonly List<RelayGroup> _relayGroups = new List<RelayGroup>();

        /// <summary>
        /// Initializes a pin map; names must be unique among the pins and among the pin groups.
        /// </summary>
        public PinMap(IEnumerable<IPin> pins, IEnumerable<IPinGroup> pinGroups, IEnumerable<RelayGroup> relayGroups)
        {
            foreach (var pin in pins)
            {
                _nameToPin.Add(pin.Name, pin);
            }

            foreach (var pinGroup in pinGroups)
            {
                _nameToPinGroup.Add(pinGroup.Name, pinGroup);
                _pinGroups.Add(pinGroup);
            }

            _relayGroups.AddRange(relayGroups);
        }

        /// <inheritdoc/>
        public IReadOnlyDictionary<string, IPin> NameToPin => _nameToPin;

        /// <inheritdoc/>
        public IReadOnlyDictionary<string, IPinGroup> NameToPinGroup => _nameToPinGroup;

        /// <inheritdoc/>
        public IEnumerable<IPinGroup> GetPinGroups => _pinGroups;

        /// <inheritdoc/>
        public IEnumerable<RelayGroup> RelayGroups => _relayGroups;
    }
}
