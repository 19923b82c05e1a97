// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): a timing sheet as handed to the timing file writer.
using System.Collections.Generic;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// A timing sheet: time sets and pin edges.
    /// </summary>
    public class FormulaBasedTimingSheet
    {
        private readonly List<IFormulaBasedTimeSet> _timeSets = new List<IFormulaBasedTimeSet>();
        private readonly List<IFormulaBasedPinEdge> _pinEdges = new List<IFormulaBasedPinEdge>();

        /// <summary>
        /// Initializes an empty timing sheet.
        /// </summary>
        public FormulaBasedTimingSheet(string name, string comment)
        {
            Name = name;
            Comment = comment;
        }

        /// <summary>Gets the sheet name.</summary>
        public string Name { get; }

        /// <summary>Gets the sheet comment.</summary>
        public string Comment { get; }

        /// <summary>Gets the time sets in the order added.</summary>
        public IEnumerable<IFormulaBasedTimeSet> TimeSets => _timeSets;

        /// <summary>Gets the pin edges in the order added.</summary>
        public IEnumerable<IFormulaBasedPinEdge> PinEdges => _pinEdges;

        /// <summary>Adds a time set.</summary>
        public void AddTimeSet(IFormulaBasedTimeSet timeSet)
        {
            _timeSets.Add(timeSet);
        }

        /// <summary>Adds pin edges.</summary>
        public void AddPinEdge(IFormulaBasedPinEdge pinEdge)
        {
            _pinEdges.Add(pinEdge);
        }
    }
}
