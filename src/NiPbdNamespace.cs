namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// XML namespace names of the pattern based digital elements.
    /// </summary>
    public static class NiPbdNamespace
    {
        /// <summary>
        /// The XML namespace the pattern based digital elements belong to.
        /// </summary>
        public const string Element = PatternBasedDigitalNamespaceSchema.ParsableNamespaceName;
    }
}
