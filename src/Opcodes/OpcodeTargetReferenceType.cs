namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    /// <summary>
    /// The kind of name an opcode's target refers to.
    /// </summary>
    public enum OpcodeTargetReferenceType
    {
        /// <summary>
        /// The opcode has no target.
        /// </summary>
        None = 0,

        /// <summary>
        /// The target is a vector label (local or imported).
        /// </summary>
        Label,

        /// <summary>
        /// The target is the name of a source waveform.
        /// </summary>
        SourceWaveform,

        /// <summary>
        /// The target is the name of a capture waveform.
        /// </summary>
        CaptureWaveform
    }
}
