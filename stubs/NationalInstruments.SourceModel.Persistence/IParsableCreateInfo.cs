// Stand-in for the host editor's persistence (NationalInstruments.SourceModel.Persistence): create info and options of the parser and generator.
namespace NationalInstruments.SourceModel.Persistence
{
    /// <summary>
    /// The create info the parser passes to factory methods.
    /// </summary>
    public interface IParsableCreateInfo : IElementCreateInfo
    {
    }

    /// <summary>
    /// Options of a save (generation) of a document.
    /// </summary>
    public sealed class ElementGenerationOptions
    {
    }
}
