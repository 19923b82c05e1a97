// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): what an element is created with. The stand-in host
// parses no saved files: elements are only created new, so no post-parse fixup is ever registered or run.
using System;
using NationalInstruments.Composition;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// What a factory method gets to create an element.
    /// </summary>
    public interface IElementCreateInfo
    {
        /// <summary>
        /// Gets the composition host, or null (then elements are created with new).
        /// </summary>
        ICompositionHost Host { get; }

        /// <summary>
        /// Gets whether the element is created to be filled from a saved file.
        /// </summary>
        bool ForParse { get; }

        /// <summary>
        /// Gets the registrar of the actions to run once the whole file is parsed.
        /// </summary>
        FixupRegistrar FixupRegistrar { get; }
    }

    /// <summary>
    /// Services handed to post-parse fixups.
    /// </summary>
    public interface IElementServices
    {
    }

    /// <summary>
    /// The create info of the host.
    /// </summary>
    public class ElementCreateInfo : IParsableCreateInfo
    {
        /// <summary>
        /// Creates a create info.
        /// </summary>
        public ElementCreateInfo(ICompositionHost host = null)
        {
            Host = host;
        }

        /// <summary>
        /// Gets a create info for a new element, without a host.
        /// </summary>
        public static ElementCreateInfo ForNew => new ElementCreateInfo();

        /// <inheritdoc/>
        public ICompositionHost Host { get; }

        /// <summary>
        /// Gets false: the stand-in host creates elements only new.
        /// </summary>
        public bool ForParse => false;

        /// <inheritdoc/>
        public FixupRegistrar FixupRegistrar { get; } = new FixupRegistrar();
    }

    /// <summary>
    /// Takes the actions a parser runs once a file is parsed; elements register them only when created for a parse, which
    /// the stand-in host never does.
    /// </summary>
    public class FixupRegistrar
    {
        /// <summary>
        /// Registers an action to run on <paramref name="element"/> after the parse (not reached: nothing is parsed here).
        /// </summary>
        public void RegisterPostParseFixup(Element element, Action<Element, IElementServices> fixup)
        {
        }
    }
}
