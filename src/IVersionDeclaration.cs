using System;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A file format version declaration (major.minor).
    /// </summary>
    public interface IVersionDeclaration
    {
        /// <summary>
        /// Gets or sets the major version.
        /// </summary>
        uint Major { get; set; }

        /// <summary>
        /// Gets or sets the minor version.
        /// </summary>
        uint Minor { get; set; }

        /// <summary>
        /// Gets the version as a <see cref="System.Version"/>.
        /// </summary>
        Version AsVersion { get; }
    }
}
