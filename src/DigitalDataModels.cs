namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Names shared by the digital data models (source and capture waveforms, shmoo setups).
    /// </summary>
    public static class DigitalDataModels
    {
        /// <summary>
        /// The XML namespace of the source waveform definition and of the other Pattern Based Digital elements.
        /// </summary>
        public const string SourceNamespace = PatternBasedDigitalNamespaceSchema.ParsableNamespaceName;
    }
}
