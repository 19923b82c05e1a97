// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): an owner of formulas that a resolver resolves.
using System.Collections.Generic;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// An owner of formulas, registered with a <see cref="FormulaResolver"/>.
    /// </summary>
    public interface IFormulaProvider
    {
        /// <summary>Gets the formulas of this provider.</summary>
        IEnumerable<Formula> Formulas { get; }
    }
}
