// Stand-in for the host editor's persistence (NationalInstruments.SourceModel.Persistence): the schema of a parsable XML namespace, its file
// upgrades, and the parser of version texts like "5.3.1f0".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace NationalInstruments.SourceModel.Persistence
{
    /// <summary>
    /// An upgrade of saved XML to a newer version of its namespace.
    /// </summary>
    public interface IXmlMutation
    {
        /// <summary>
        /// Gets the version the upgrade brings a file to.
        /// </summary>
        Version Version { get; }

        /// <summary>
        /// Rewrites <paramref name="rootElement"/>; true when it changed anything.
        /// </summary>
        bool MutateForward(ref XElement rootElement, out IDictionary<string, Version> addedNamespaces);
    }

    /// <summary>
    /// Describes a parsable XML namespace: its version, the oldest version it reads, and its upgrades.
    /// </summary>
    public abstract class NamespaceSchema
    {
        protected NamespaceSchema(Assembly assembly)
        {
        }

        /// <summary>
        /// Gets the current version.
        /// </summary>
        public Version Version { get; protected set; }

        /// <summary>
        /// Gets the oldest version files may have to be read.
        /// </summary>
        public Version OldestCompatibleVersion { get; protected set; }

        /// <summary>
        /// Gets the XML namespace.
        /// </summary>
        public abstract string NamespaceName { get; }

        /// <summary>
        /// Gets the name of the feature set shown to users.
        /// </summary>
        public virtual string FeatureSetName => NamespaceName;

        /// <summary>
        /// Gets the upgrades of old files.
        /// </summary>
        public virtual IEnumerable<IXmlMutation> Mutations => new IXmlMutation[0];
    }

    /// <summary>
    /// Version texts.
    /// </summary>
    public static class VersionExtensions
    {
        private const string Phases = "dabf";
        private static readonly Regex VersionText = new Regex(@"^(\d+)\.(\d+)\.(\d+)([dabf])(\d{1,6})$");

        /// <summary>
        /// Parses "major.minor.fix" followed by a phase letter and a build number of up to six digits (e.g. "5.3.1f0"), into a
        /// <see cref="Version"/> that orders by the numbers, then by phase (d &lt; a &lt; b &lt; f), then by build.
        /// </summary>
        /// <exception cref="FormatException">The text is not such a version.</exception>
        public static Version Parse(string text)
        {
            var match = VersionText.Match(text ?? string.Empty);
            if (!match.Success)
            {
                throw new FormatException("Not a version text like 5.3.1f0: " + text);
            }

            int Number(int group) => int.Parse(match.Groups[group].Value, CultureInfo.InvariantCulture);
            return new Version(Number(1), Number(2), Number(3), (Phases.IndexOf(match.Groups[4].Value[0]) * 1000000) + Number(5));
        }
    }
}
