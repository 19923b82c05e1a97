// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the digital levels of one pin.
namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// The digital levels of one pin.
    /// </summary>
    public interface IFormulaBasedDigitalPinLevelSet
    {
        /// <summary>Gets or sets the pin or pin group.</summary>
        string Pin { get; set; }

        /// <summary>Gets or sets the comment.</summary>
        string Comment { get; set; }

        /// <summary>Gets or sets the termination mode.</summary>
        TerminationMode TerminationMode { get; set; }

        /// <summary>Gets the input high voltage.</summary>
        Formula Vih { get; }

        /// <summary>Gets the input low voltage.</summary>
        Formula Vil { get; }

        /// <summary>Gets the output high voltage.</summary>
        Formula Voh { get; }

        /// <summary>Gets the output low voltage.</summary>
        Formula Vol { get; }

        /// <summary>Gets the termination voltage.</summary>
        Formula Vterm { get; }

        /// <summary>Gets the commutating voltage.</summary>
        Formula Vcom { get; }

        /// <summary>Gets the output low current.</summary>
        Formula Iol { get; }

        /// <summary>Gets the output high current.</summary>
        Formula Ioh { get; }
    }

    /// <summary>
    /// Digital levels whose values are formulas (empty when new).
    /// </summary>
    public class FormulaBasedDigitalPinLevelSet : IFormulaBasedDigitalPinLevelSet
    {
        /// <inheritdoc/>
        public string Pin { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string Comment { get; set; } = string.Empty;

        /// <inheritdoc/>
        public TerminationMode TerminationMode { get; set; }

        /// <inheritdoc/>
        public Formula Vih { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Vil { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Voh { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Vol { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Vterm { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Vcom { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Iol { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Ioh { get; } = new Formula(string.Empty, false);
    }
}
