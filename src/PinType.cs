namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// The type of a pin in a pattern.
    /// </summary>
    public enum PinType
    {
        /// <summary>
        /// A parallel (non-scan) pin.
        /// </summary>
        Parallel = 0,

        /// <summary>
        /// Another name for <see cref="Parallel"/>.
        /// </summary>
        Digital = Parallel,

        /// <summary>
        /// A scan input pin (declared with scan_in).
        /// </summary>
        ScanInput = 1,

        /// <summary>
        /// A scan output pin (declared with scan_out).
        /// </summary>
        ScanOutput = 2
    }
}
