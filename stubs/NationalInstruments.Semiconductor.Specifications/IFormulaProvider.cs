// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): an owner of formulas that a resolver resolves.
using System.Collections.Generic;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// An owner of formulas, registered with a <see cref="FormulaResolver"/>.
    /// </summary>
    public interface IFormulaProvider
    {
        /// <summary>Gets or sets the resolver this provider is registered with (null when none).</summary>
        FormulaResolver OwningFormulaResolver { get; set; }

        /// <summary>Gets whether other formulas may reference this provider's formulas by symbol.</summary>
        bool VariablesAreReferenceable { get; }

        /// <summary>Gets the formulas of this provider.</summary>
        IEnumerable<Formula> Formulas { get; }
    }
}
