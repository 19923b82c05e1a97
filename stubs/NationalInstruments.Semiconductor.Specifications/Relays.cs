// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the relays and relay groups of a pin map.
using System;
using System.Linq;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// A relay of a pin map, a site relay or a system relay (callers tell relays apart only by name).
    /// </summary>
    public class Relay
    {
        /// <summary>Initializes a relay.</summary>
        public Relay(string name)
        {
            Name = name;
        }

        /// <summary>Gets the relay name.</summary>
        public string Name { get; }
    }

    /// <summary>
    /// A named group of relays.
    /// </summary>
    public class RelayGroup
    {
        private readonly Relay[] _relayReferences;

        /// <summary>Initializes a relay group.</summary>
        public RelayGroup(string name, Relay[] relayReferences)
        {
            Name = name;
            _relayReferences = relayReferences;
        }

        /// <summary>Gets the group name.</summary>
        public string Name { get; }

        /// <summary>Returns the group's relay of that name, or null.</summary>
        public Relay TryGetRelayReferenceByName(string relayName)
        {
            return _relayReferences.FirstOrDefault(x => string.Equals(x.Name, relayName, StringComparison.Ordinal));
        }
    }
}
