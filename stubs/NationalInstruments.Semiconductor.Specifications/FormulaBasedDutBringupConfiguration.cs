// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): a DUT bring-up, its relay, continuity and power-sequence parts.
using System.Collections.Generic;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// A DUT bring-up as handed to the <see cref="DutBringupFileWriter"/>.
    /// </summary>
    public class FormulaBasedDutBringupConfiguration
    {
        /// <summary>Gets or sets the comment.</summary>
        public string Comment { get; set; }

        /// <summary>Gets or sets the name of the bring-up pattern.</summary>
        public string DutBringupPatternName { get; set; }

        /// <summary>Gets the relay part.</summary>
        public FormulaBasedRelayConfiguration RelayConfiguration { get; } = new FormulaBasedRelayConfiguration();

        /// <summary>Gets the continuity part (empty times when new).</summary>
        public FormulaBasedContinuityTestConfiguration ContinuityTest { get; } = new FormulaBasedContinuityTestConfiguration(string.Empty, string.Empty);

        /// <summary>Gets the power-sequence part.</summary>
        public FormulaBasedPowerSequenceConfiguration PowerSequence { get; } = new FormulaBasedPowerSequenceConfiguration();
    }

    /// <summary>
    /// The relay part of a DUT bring-up: the relay configuration to apply and the delay after it.
    /// </summary>
    public class FormulaBasedRelayConfiguration
    {
        /// <summary>Gets or sets the relay configuration name.</summary>
        public string RelayConfigurationName { get; set; }

        /// <summary>Gets or sets the delay after the relays switch.</summary>
        public UnitAwareNumericValue PostDelay { get; set; }
    }

    /// <summary>
    /// The power-sequence part of a DUT bring-up: its steps in order.
    /// </summary>
    public class FormulaBasedPowerSequenceConfiguration
    {
        private readonly List<FormulaBasedPowerSequenceItemConfiguration> _items = new List<FormulaBasedPowerSequenceItemConfiguration>();

        /// <summary>Gets the steps in the order added.</summary>
        public IEnumerable<FormulaBasedPowerSequenceItemConfiguration> PowerSequenceItems => _items;

        /// <summary>Adds a step.</summary>
        public void AddPowerSequenceItem(FormulaBasedPowerSequenceItemConfiguration item)
        {
            _items.Add(item);
        }
    }
}
