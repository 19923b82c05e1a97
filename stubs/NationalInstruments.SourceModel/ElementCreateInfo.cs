// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): what an element is created with, and the post-parse fixups.
using System;
using System.Collections.Generic;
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
        public ElementCreateInfo(ICompositionHost host = null, bool forParse = false)
        {
            Host = host;
            ForParse = forParse;
        }

        /// <summary>
        /// Gets a create info for a new element, without a host.
        /// </summary>
        public static ElementCreateInfo ForNew => new ElementCreateInfo();

        /// <inheritdoc/>
        public ICompositionHost Host { get; }

        /// <inheritdoc/>
        public bool ForParse { get; }

        /// <inheritdoc/>
        public FixupRegistrar FixupRegistrar { get; } = new FixupRegistrar();
    }

    /// <summary>
    /// Collects the actions to run once a file is parsed.
    /// </summary>
    public class FixupRegistrar
    {
        private readonly List<KeyValuePair<Element, Action<Element, IElementServices>>> _fixups = new List<KeyValuePair<Element, Action<Element, IElementServices>>>();

        /// <summary>
        /// Registers an action to run on <paramref name="element"/> after the parse.
        /// </summary>
        public void RegisterPostParseFixup(Element element, Action<Element, IElementServices> fixup)
        {
            _fixups.Add(new KeyValuePair<Element, Action<Element, IElementServices>>(element, fixup));
        }

        /// <summary>
        /// Runs the registered actions in order, once (the parser calls this when the file is read).
        /// </summary>
        public void RunPostParseFixups(IElementServices services = null)
        {
            var fixups = _fixups.ToArray();
            _fixups.Clear();
            foreach (var fixup in fixups)
            {
                fixup.Value(fixup.Key, services);
            }
        }
    }
}
