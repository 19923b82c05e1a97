namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// How the bits of a waveform sample are read as a number.
    /// </summary>
    public enum WaveformSampleFormat
    {
        /// <summary>
        /// The sample is an unsigned number.
        /// </summary>
        Unsigned,

        /// <summary>
        /// The sample is a two's complement signed number; its top bit (at the sample width) is the sign.
        /// </summary>
        Signed
    }
}
