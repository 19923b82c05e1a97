// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): a pin levels sheet as handed to the pin levels file writer.
using System.Collections.Generic;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// A pin levels sheet: digital, PPMU and DC power level sets.
    /// </summary>
    public class FormulaBasedPinLevelsSheet
    {
        private readonly List<IFormulaBasedDigitalPinLevelSet> _digital = new List<IFormulaBasedDigitalPinLevelSet>();
        private readonly List<IFormulaBasedPpmuPinLevelSet> _ppmu = new List<IFormulaBasedPpmuPinLevelSet>();
        private readonly List<IFormulaBasedPowerPinLevelSet> _power = new List<IFormulaBasedPowerPinLevelSet>();

        /// <summary>
        /// Initializes an empty sheet.
        /// </summary>
        public FormulaBasedPinLevelsSheet(string name, string comment)
        {
            Name = name;
            Comment = comment;
        }

        /// <summary>Gets the sheet name.</summary>
        public string Name { get; }

        /// <summary>Gets the sheet comment.</summary>
        public string Comment { get; }

        /// <summary>Gets the digital level sets in the order added.</summary>
        public IEnumerable<IFormulaBasedDigitalPinLevelSet> DigitalPinLevelSets => _digital;

        /// <summary>Gets the PPMU level sets in the order added.</summary>
        public IEnumerable<IFormulaBasedPpmuPinLevelSet> PpmuPinLevelSets => _ppmu;

        /// <summary>Gets the DC power level sets in the order added.</summary>
        public IEnumerable<IFormulaBasedPowerPinLevelSet> PowerPinLevelSets => _power;

        /// <summary>Adds a digital level set.</summary>
        public void AddDigitalPinLevelSet(IFormulaBasedDigitalPinLevelSet levelSet)
        {
            _digital.Add(levelSet);
        }

        /// <summary>Adds a PPMU level set.</summary>
        public void AddPpmuPinLevelSet(IFormulaBasedPpmuPinLevelSet levelSet)
        {
            _ppmu.Add(levelSet);
        }

        /// <summary>Adds a DC power level set.</summary>
        public void AddPowerPinLevelSet(IFormulaBasedPowerPinLevelSet levelSet)
        {
            _power.Add(levelSet);
        }
    }
}
