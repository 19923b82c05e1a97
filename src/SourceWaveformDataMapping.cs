namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// How the data of a source waveform is mapped to the sites.
    /// </summary>
    public enum SourceWaveformDataMapping
    {
        /// <summary>
        /// The same data is sourced to every site.
        /// </summary>
        Broadcast,

        /// <summary>
        /// Each site sources its own data.
        /// </summary>
        SiteUnique
    }
}
