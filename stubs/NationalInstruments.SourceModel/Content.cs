// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): the element kinds documents are built from.
namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// An element inside a definition.
    /// </summary>
    public abstract class Content : Element
    {
    }

    /// <summary>
    /// The root element of a document.
    /// </summary>
    public abstract class Definition : Element
    {
        /// <summary>
        /// Gets the keyword naming the kind of this definition, or null.
        /// </summary>
        public virtual BindingKeyword ModelDefinitionType => null;

        /// <summary>
        /// Called by the host when the document's source file has been loaded in the background.
        /// </summary>
        protected virtual void OnSourceFileBackgroundLoadComplete()
        {
        }
    }

    /// <summary>
    /// A definition stored in a file of its own, referenced from the project.
    /// </summary>
    public abstract class ReferencedFileDefinition : Definition
    {
    }
}
