// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): a time set of a timing sheet, its name and period formula.
namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// A time set: its name and period.
    /// </summary>
    public interface IFormulaBasedTimeSet
    {
        /// <summary>Gets or sets the time set name.</summary>
        string Name { get; set; }

        /// <summary>Gets the comment.</summary>
        string Comment { get; }

        /// <summary>Gets the period formula.</summary>
        Formula Period { get; }
    }

    /// <summary>
    /// A time set with a formula for its period.
    /// </summary>
    public class FormulaBasedTimeSet : IFormulaBasedTimeSet
    {
        /// <summary>
        /// Initializes a new time set.
        /// </summary>
        public FormulaBasedTimeSet(string name, string periodDefinition, string comment)
        {
            Name = name;
            Period = new Formula(periodDefinition, false);
            Comment = comment;
        }

        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public string Comment { get; }

        /// <inheritdoc/>
        public Formula Period { get; }
    }
}
