/*
 * Forward mutation that sets ShmooType to Vih on every ShmooAxisSetup element in the digital
 * source namespace that lacks the attribute, and leaves existing values as they are. It returns
 * true only if it added at least one attribute, and it reports no added namespaces.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using NationalInstruments.SourceModel.Mutation;

namespace NationalInstruments.PatternBasedDigital.Model
{
    internal class ShmooTypeDefaultValueChangeMutation : ForwardMutation
    {
        public ShmooTypeDefaultValueChangeMutation()
            : base("4.0.0d0", new DateTime(2015, 10, 28))
        { }

        /// <inheritdoc />
        public override bool MutateForward(ref XElement rootElement, out IDictionary<string, Version> addedNamespaces)
        {
            addedNamespaces = null;
            var isMutated = false;
            var elements = rootElement.Descendants(XName.Get("ShmooAxisSetup", DigitalDataModels.SourceNamespace));
            foreach (var element in elements)
            {
                // Only missing attributes are filled in, so a second run changes nothing and
                // returns false.
                if (element.Attribute("ShmooType") == null)
                {
                    element.SetAttributeValue("ShmooType", "Vih");
                    isMutated = true;
                }
            }

            return isMutated;
        }
    }
}
