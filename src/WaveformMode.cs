namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// How the samples of a source or capture waveform are applied to the pins.
    /// </summary>
    public enum WaveformMode
    {
        /// <summary>
        /// Each sample drives or captures all waveform pins at once, one cycle per sample.
        /// </summary>
        Parallel,

        /// <summary>
        /// Each sample is shifted bit by bit through a pin, over sample width cycles.
        /// </summary>
        Serial
    }
}
