namespace NationalInstruments.PatternBasedDigital.Model.Compiler.Definitions
{
    /// <summary>
    /// Namespace constants of the pattern based digital XML elements.
    /// </summary>
    public static class PatternBasedDigitalNamespaceConstants
    {
        /// <summary>
        /// The XML namespace of the pattern based digital elements.
        /// </summary>
        public const string Namespace = PatternBasedDigitalNamespaceSchema.ParsableNamespaceName;
    }
}
