using System;
using System.Globalization;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Manages procesing and interpretting version declaration tokens in assembler source files.
    /// </summary>
    public class VersionDeclaration : IVersionDeclaration
    {
        /// <summary>
        /// Convert to a readable string.
        /// </summary>
        public override string ToString()
        {
            // Invariant culture keeps the dot and plain digits whatever the current culture. For
            // example, major 2 and minor 10 give "2.10".
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}",
                Major, Minor);
        }

        /// <summary>
        /// Create version declaration option from major and minor versions.
        /// </summary>
        public VersionDeclaration(uint major, uint minor)
        {
            // No range check is made. When AsVersion casts a part above int.MaxValue to int, it
            // wraps to a negative number, and the Version constructor throws on negative parts.
            Major = major;
            Minor = minor;
        }

        /// <summary>
        /// Major version
        /// </summary>
        public uint Major { get; set; }

        /// <summary>
        /// Minor version
        /// </summary>
        public uint Minor { get; set; }

        /// <summary>
        /// Pseudo encodes the version as a system (.net) version.
        /// </summary>
        public Version AsVersion => new Version((int)Major, (int)Minor);
    }
}
