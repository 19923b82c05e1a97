// Stand-in for the host's names (NationalInstruments.Core.QualifiedName): a dotted name compared by its text.
using System;

namespace NationalInstruments.Core
{
    /// <summary>
    /// A name of an item in a project, compared by value.
    /// </summary>
    public sealed class QualifiedName : IEquatable<QualifiedName>
    {
        /// <summary>
        /// Creates a name from its text.
        /// </summary>
        public QualifiedName(string name)
        {
            Name = name ?? string.Empty;
        }

        /// <summary>
        /// Gets the text of the name.
        /// </summary>
        public string Name { get; }

        public bool Equals(QualifiedName other) => other != null && string.Equals(Name, other.Name, StringComparison.Ordinal);

        public override bool Equals(object obj) => Equals(obj as QualifiedName);

        public override int GetHashCode() => Name.GetHashCode();

        public override string ToString() => Name;
    }
}
