// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the edges of one pin in one time set.
namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// The drive and compare edges of one pin in one time set.
    /// </summary>
    public interface IFormulaBasedPinEdge
    {
        /// <summary>Gets or sets the pin or pin group.</summary>
        string Pin { get; set; }

        /// <summary>Gets or sets the name of the time set the edges belong to.</summary>
        string TimeSetReference { get; set; }

        /// <summary>Gets or sets the comment.</summary>
        string Comment { get; set; }

        /// <summary>Gets or sets the edge multiplier.</summary>
        EdgeMultiplier EdgeMultiplier { get; set; }

        /// <summary>Gets or sets the drive format.</summary>
        DriveFormat DriveFormat { get; set; }

        /// <summary>Gets or sets the compare mode.</summary>
        CompareMode CompareMode { get; set; }

        /// <summary>Gets the drive-on edge.</summary>
        Formula DriveOn { get; }

        /// <summary>Gets the drive-data edge.</summary>
        Formula DriveData { get; }

        /// <summary>Gets the drive-return edge.</summary>
        Formula DriveReturn { get; }

        /// <summary>Gets the second drive-data edge.</summary>
        Formula DriveData2 { get; }

        /// <summary>Gets the second drive-return edge.</summary>
        Formula DriveReturn2 { get; }

        /// <summary>Gets the drive-off edge.</summary>
        Formula DriveOff { get; }

        /// <summary>Gets the compare strobe edge.</summary>
        Formula CompareStrobe { get; }

        /// <summary>Gets the second compare strobe edge.</summary>
        Formula CompareStrobe2 { get; }
    }

    /// <summary>
    /// Pin edges whose times are formulas; a new one has empty edges, <see cref="EdgeMultiplier.One"/>, <see cref="DriveFormat.NR"/>.
    /// </summary>
    public class FormulaBasedPinEdge : IFormulaBasedPinEdge
    {
        /// <summary>
        /// Initializes new pin edges.
        /// </summary>
        public FormulaBasedPinEdge(string pin, string timeSetReference, string comment)
        {
            Pin = pin;
            TimeSetReference = timeSetReference;
            Comment = comment;
        }

        /// <inheritdoc/>
        public string Pin { get; set; }

        /// <inheritdoc/>
        public string TimeSetReference { get; set; }

        /// <inheritdoc/>
        public string Comment { get; set; }

        /// <inheritdoc/>
        public EdgeMultiplier EdgeMultiplier { get; set; } = EdgeMultiplier.One;

        /// <inheritdoc/>
        public DriveFormat DriveFormat { get; set; } = DriveFormat.NR;

        /// <inheritdoc/>
        public CompareMode CompareMode { get; set; } = CompareMode.Strobe;

        /// <inheritdoc/>
        public Formula DriveOn { get; } = new Formula(string.Empty, true);

        /// <inheritdoc/>
        public Formula DriveData { get; } = new Formula(string.Empty, true);

        /// <inheritdoc/>
        public Formula DriveReturn { get; } = new Formula(string.Empty, true);

        /// <inheritdoc/>
        public Formula DriveData2 { get; } = new Formula(string.Empty, true);

        /// <inheritdoc/>
        public Formula DriveReturn2 { get; } = new Formula(string.Empty, true);

        /// <inheritdoc/>
        public Formula DriveOff { get; } = new Formula(string.Empty, true);

        /// <inheritdoc/>
        public Formula CompareStrobe { get; } = new Formula(string.Empty, true);

        /// <inheritdoc/>
        public Formula CompareStrobe2 { get; } = new Formula(string.Empty, true);
    }
}
