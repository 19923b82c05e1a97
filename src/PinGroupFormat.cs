namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// The format in which the pin states of a pin group are written. The value is the format's letter in pattern source text.
    /// </summary>
    public enum PinGroupFormat : ushort
    {
        /// <summary>
        /// One pin state symbol per pin ('b').
        /// </summary>
        Binary = 'b',

        /// <summary>
        /// Drive and compare values as unsigned decimal numbers ('u').
        /// </summary>
        UnsignedDecimal = 'u',

        /// <summary>
        /// Drive and compare values as hexadecimal numbers ('x').
        /// </summary>
        Hexadecimal = 'x'
    }
}
