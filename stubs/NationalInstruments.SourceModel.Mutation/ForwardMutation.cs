// Stand-in for the host editor's file upgrades (NationalInstruments.SourceModel.Mutation): the base of an upgrade of saved XML.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.SourceModel.Mutation
{
    /// <summary>
    /// An upgrade that brings files older than its version forward.
    /// </summary>
    public abstract class ForwardMutation : IXmlMutation
    {
        protected ForwardMutation(string version, DateTime date)
        {
            Version = VersionExtensions.Parse(version);
        }

        /// <inheritdoc/>
        public Version Version { get; }

        /// <inheritdoc/>
        public abstract bool MutateForward(ref XElement rootElement, out IDictionary<string, Version> addedNamespaces);
    }
}
