// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): a name in a namespace that documents and services bind by.
using System;

namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// A keyword (name and namespace) compared by value.
    /// </summary>
    public sealed class BindingKeyword : IEquatable<BindingKeyword>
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

        public bool Equals(BindingKeyword other) => other != null && other.Name == Name && other.Namespace == Namespace;

        public override bool Equals(object obj) => Equals(obj as BindingKeyword);

        public override int GetHashCode() => (Name, Namespace).GetHashCode();

        public override string ToString() => "{" + Namespace + "}" + Name;
    }
}
