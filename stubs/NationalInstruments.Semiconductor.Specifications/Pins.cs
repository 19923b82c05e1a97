// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the pins and pin groups of a pin map.
using System;
using System.Linq;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// A pin of a pin map.
    /// </summary>
    public interface IPin
    {
        /// <summary>Gets the pin name.</summary>
        string Name { get; }
    }

    /// <summary>
    /// A pin of the device under test (one per site).
    /// </summary>
    public class DUTPin : IPin
    {
        /// <summary>Initializes a DUT pin.</summary>
        public DUTPin(string name)
        {
            Name = name;
        }

        /// <inheritdoc/>
        public string Name { get; }
    }

    /// <summary>
    /// A pin shared by all sites (a system pin).
    /// </summary>
    public class SystemPin : IPin
    {
        /// <summary>Initializes a system pin.</summary>
        public SystemPin(string name)
        {
            Name = name;
        }

        /// <inheritdoc/>
        public string Name { get; }
    }

    /// <summary>
    /// A named group of pins.
    /// </summary>
    public interface IPinGroup
    {
        /// <summary>Gets the group name.</summary>
        string Name { get; }

        /// <summary>Gets the pins of the group, in file order.</summary>
        IPin[] PinReferences { get; }

        /// <summary>Returns the group's pin of that name, or null.</summary>
        IPin TryGetPinReferenceByName(string pinName);
    }

    /// <summary>
    /// A named group of pins.
    /// </summary>
    public class PinGroup : IPinGroup
    {
        /// <summary>Initializes a pin group.</summary>
        public PinGroup(string name, IPin[] pinReferences)
        {
            Name = name;
            PinReferences = pinReferences;
        }

        /// <inheritdoc/>
        public string Name { get; }

        /// <inheritdoc/>
        public IPin[] PinReferences { get; }

        /// <inheritdoc/>
        public IPin TryGetPinReferenceByName(string pinName)
        {
            return PinReferences.FirstOrDefault(x => string.Equals(x.Name, pinName, StringComparison.Ordinal));
        }
    }
}
