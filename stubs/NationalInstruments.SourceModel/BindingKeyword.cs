// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): a name in a namespace that documents and services bind by.
namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// A keyword: a name and its namespace.
    /// </summary>
    public sealed class BindingKeyword
    {
        /// <summary>
        /// Creates a keyword.
        /// </summary>
        public BindingKeyword(string name, string keywordNamespace)
        {
            Name = name;
            Namespace = keywordNamespace;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the namespace.
        /// </summary>
        public string Namespace { get; }

        public override string ToString() => "{" + Namespace + "}" + Name;
    }
}
