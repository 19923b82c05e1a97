namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Namespaces of the model definition types.
    /// </summary>
    public static class ModelDefinitionNamespace
    {
        /// <summary>
        /// The namespace of the pattern based digital model definitions.
        /// </summary>
        public const string PatternBasedDigital = PatternBasedDigitalNamespaceSchema.ParsableNamespaceName;
    }
}
