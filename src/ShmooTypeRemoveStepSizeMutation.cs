/*
 * Forward mutation that removes the StepSize attribute from every ShmooAxisSetup element in the
 * digital source namespace. It returns true if at least one attribute was removed, and it reports
 * no added namespaces.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using NationalInstruments.SourceModel.Mutation;

namespace NationalInstruments.PatternBasedDigital.Model
{
    internal class ShmooTypeRemoveStepSizeMutation : ForwardMutation
    {
        public ShmooTypeRemoveStepSizeMutation()
            : base("4.5.0f0", new DateTime(2016, 9, 3))
        { }

        /// <inheritdoc />
        public override bool MutateForward(ref XElement rootElement, out IDictionary<string, Version> addedNamespaces)
        {
            addedNamespaces = null;
            var isMutated = false;
            // The enumeration stays lazy here because removing an attribute adds or removes no
            // elements, so the set being walked does not change.
            var elements = rootElement.Descendants(XName.Get("ShmooAxisSetup", DigitalDataModels.SourceNamespace));
            foreach (var element in elements)
            {
                var stepSizeAttribute = element.Attribute("StepSize");
                // Elements without StepSize are left untouched and do not mark the document as
                // mutated.
                if (stepSizeAttribute != null)
                {
                    stepSizeAttribute.Remove();
                    isMutated = true;
                }
            }

            return isMutated;
        }
    }
}
