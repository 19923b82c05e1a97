// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the PPMU levels of one pin.
namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// The PPMU levels of one pin.
    /// </summary>
    public interface IFormulaBasedPpmuPinLevelSet
    {
        /// <summary>Gets or sets the pin or pin group.</summary>
        string Pin { get; set; }

        /// <summary>Gets or sets the comment.</summary>
        string Comment { get; set; }

        /// <summary>Gets the forced voltage.</summary>
        Formula Vf { get; }

        /// <summary>Gets the forced current.</summary>
        Formula If { get; }

        /// <summary>Gets the high voltage clamp.</summary>
        Formula Vch { get; }

        /// <summary>Gets the low voltage clamp.</summary>
        Formula Vcl { get; }

        /// <summary>Gets the current range.</summary>
        Formula IRange { get; }
    }

    /// <summary>
    /// PPMU levels whose values are formulas (empty when new).
    /// </summary>
    public class FormulaBasedPpmuPinLevelSet : IFormulaBasedPpmuPinLevelSet
    {
        /// <inheritdoc/>
        public string Pin { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string Comment { get; set; } = string.Empty;

        /// <inheritdoc/>
        public Formula Vf { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula If { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Vch { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Vcl { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula IRange { get; } = new Formula(string.Empty, false);
    }
}
