using System;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Static data class for loading/saving pattern version information.
    /// Major version number relates to a Major change in the general operation, usability or abilities.
    /// Minor version number is used when Pattern Files are generated which minor changes (such as the format of a combo box has changed).
    /// Additionally, there are a few hard-coded editor version numbers which we use when 'breaking-changes' become available.
    /// </summary>
    public static class PatternVersions
    {
        /// <summary>Gets the major format version number used by the current pattern version which we generate and know how to import/export (changes introduce new functionality, not necessarily compatible with older drivers, older pattern files, etc).</summary>
        /// <value>The major format version number used by the current pattern version which we generate and know how to import/export (changes introduce new functionality, not necessarily compatible with older drivers, older pattern files, etc).</value>
        public const uint CurrentMajorVersion = 1;

        /// <summary>Gets the minor version number used by the current pattern version which we generate and know how to import/export (changes are usually additive and don't introduce breaking chanages to the pattern file).</summary>
        /// <value>The minor version number used by the current pattern version which we generate and know how to import/export (changes are usually additive and don't introduce breaking chanages to the pattern file).</value>
        public const uint CurrentMinorVersion = 1;

        /// <summary>Gets the current pattern file version number.</summary>
        /// <value>The current pattern file version number.</value>
        public static readonly Version Current = new Version((int)CurrentMajorVersion, (int)CurrentMinorVersion);

        /// <summary>A breaking format change which causes explicit pattern names to be exported along with signal information. By default, this is exported if at least one Subroutine name differs from the name of the pattern file generated.</summary>
        /// <value>A breaking format change which causes explicit pattern names to be exported along with signal information. By default, this is exported if at least one Subroutine name differs from the name of the pattern file generated.</value>
        public static readonly Version ExplicitPatternNameExportRequired = new Version(1, 1);
    }
}
