// Stand-in for the host's names (NationalInstruments.Core.QualifiedName): the name of an item in a project.
namespace NationalInstruments.Core
{
    /// <summary>
    /// A name of an item in a project.
    /// </summary>
    public sealed class QualifiedName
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
    }
}
