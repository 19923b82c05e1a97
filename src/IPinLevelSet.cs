using System.Collections.Generic;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// One row of a pin levels sheet: the levels of one pin, each given by a formula.
    /// </summary>
    public interface IPinLevelSet
    {
        /// <summary>
        /// Gets the formula references of the levels of this set.
        /// </summary>
        IEnumerable<FormulaReference> FormulaReferences { get; }
    }
}
