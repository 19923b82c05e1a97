// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the relays and relay groups of a pin map.
using System;
using System.Linq;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// A relay of a pin map.
    /// </summary>
    public interface IRelay
    {
        /// <summary>Gets the relay name.</summary>
        string Name { get; }
    }

    /// <summary>
    /// A relay that exists once per site.
    /// </summary>
    public class SiteRelay : IRelay
    {
        /// <summary>Initializes a site relay.</summary>
        public SiteRelay(string name)
        {
            Name = name;
        }

        /// <inheritdoc/>
        public string Name { get; }
    }

    /// <summary>
    /// A relay shared by all sites.
    /// </summary>
    public class SystemRelay : IRelay
    {
        /// <summary>Initializes a system relay.</summary>
        public SystemRelay(string name)
        {
            Name = name;
        }

        /// <inheritdoc/>
        public string Name { get; }
    }

    /// <summary>
    /// A named group of relays.
    /// </summary>
    public interface IRelayGroup
    {
        /// <summary>Gets the group name.</summary>
        string Name { get; }

        /// <summary>Gets the relays of the group, in file order.</summary>
        IRelay[] RelayReferences { get; }

        /// <summary>Returns the group's relay of that name, or null.</summary>
        IRelay TryGetRelayReferenceByName(string relayName);
    }

    /// <summary>
    /// A named group of relays.
    /// </summary>
    public class RelayGroup : IRelayGroup
    {
        /// <summary>Initializes a relay group.</summary>
        public RelayGroup(string name, IRelay[] relayReferences)
        {
            Name = name;
            RelayReferences = relayReferences;
        }

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public IRelay[] RelayReferences { get; }

        /// <inheritdoc/>
        public IRelay TryGetRelayReferenceByName(string relayName)
        {
            return RelayReferences.FirstOrDefault(x => string.Equals(x.Name, relayName, StringComparison.Ordinal));
        }
    }
}
