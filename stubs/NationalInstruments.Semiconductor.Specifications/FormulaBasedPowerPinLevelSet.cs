// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the DC power levels of one pin.
namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// The DC power levels of one pin.
    /// </summary>
    public interface IFormulaBasedPowerPinLevelSet
    {
        /// <summary>Gets or sets the pin or pin group.</summary>
        string Pin { get; set; }

        /// <summary>Gets or sets the comment.</summary>
        string Comment { get; set; }

        /// <summary>Gets or sets where the voltage is sensed.</summary>
        DCPowerMeasurementSense Sense { get; set; }

        /// <summary>Gets the forced voltage.</summary>
        Formula Vf { get; }

        /// <summary>Gets the current compliance.</summary>
        Formula Ic { get; }

        /// <summary>Gets the forced current.</summary>
        Formula If { get; }

        /// <summary>Gets the voltage compliance.</summary>
        Formula Vc { get; }

        /// <summary>Gets the current range.</summary>
        Formula IRange { get; }

        /// <summary>Gets the voltage range.</summary>
        Formula VRange { get; }
    }

    /// <summary>
    /// DC power levels whose values are formulas (empty when new).
    /// </summary>
    public class FormulaBasedPowerPinLevelSet : IFormulaBasedPowerPinLevelSet
    {
        /// <inheritdoc/>
        public string Pin { get; set; } = string.Empty;

        /// <inheritdoc/>
        public string Comment { get; set; } = string.Empty;

        /// <inheritdoc/>
        public DCPowerMeasurementSense Sense { get; set; }

        /// <inheritdoc/>
        public Formula Vf { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Ic { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula If { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula Vc { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula IRange { get; } = new Formula(string.Empty, false);

        /// <inheritdoc/>
        public Formula VRange { get; } = new Formula(string.Empty, false);
    }
}
