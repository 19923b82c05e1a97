/*
 * Forward mutation that finds every SystemInfoDefinition element in the digital source namespace
 * under the root and removes each one's parent element, taking the match with it. It returns
 * whether anything was removed and reports no added namespaces.
 */
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Mutation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// This mutation removes the SystemInfoDefinition singleton from the project by
    /// removing the parent element of every SystemInfoDefinition element.
    /// </summary>
    class RemoveSystemInfoDefinitionSingletonFromProjectMutation : ForwardMutation
    {
        /// <summary>
        /// Passes ForwardMutation the version tag and date that this mutation is keyed to.
        /// </summary>
        public RemoveSystemInfoDefinitionSingletonFromProjectMutation() : base("4.6.0f0", new DateTime(2019, 10, 18)) {
        }

        /// <inheritdoc />
        public override bool MutateForward(ref XElement rootElement, out IDictionary<string, Version> addedNamespaces)
        {
            addedNamespaces = null;
            var isMutated = false;
            // ToList takes a snapshot of the matches first, because removing parents while
            // Descendants is still being enumerated lazily would change the tree being walked.
            var elements = rootElement.Descendants(XName.Get("SystemInfoDefinition", DigitalDataModels.SourceNamespace)).ToList();
            foreach (var element in elements)
            {
                // A match without a parent is skipped and does not count as a change.
                if (element.Parent != null) {
                    element.Parent.Remove();
                    isMutated = true;
                }
            }
            return isMutated;
        }
    }
}
