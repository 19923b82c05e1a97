// Stand-in for the host editor's shell (NationalInstruments.Shell): the document manager and its active project.
using NationalInstruments.SourceModel.Envoys;

namespace NationalInstruments.Shell
{
    /// <summary>
    /// Manages the open documents of the editor.
    /// </summary>
    public interface IDocumentManager
    {
        /// <summary>
        /// Gets the project that is open, or null.
        /// </summary>
        Project ActiveProject { get; }
    }

    /// <summary>
    /// A document manager whose active project the host sets.
    /// </summary>
    public class DocumentManager : IDocumentManager
    {
        /// <inheritdoc/>
        public Project ActiveProject { get; set; }
    }
}
