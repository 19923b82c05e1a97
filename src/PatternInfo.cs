using System;

namespace NationalInstruments.PatternBasedDigital.Model
{
    public class PatternInfo
    {
        // Pass "" for loadedFilePath if you want to specify that this pattern does not exist on disk.

        public PatternInfo(string loadedFilePath, string patternName, DateTime? writeTimeUtcWhenLoaded, int numberOfVectors, bool isKeepAlivePattern)
        {
            LoadedFilePath = loadedFilePath;
            PatternName = patternName;
            WriteTimeUtcWhenLoaded = writeTimeUtcWhenLoaded;
            // Count is -1 when the four-argument constructor is used, so callers must not treat it
            // as a real vector count.
            NumberOfVectors = numberOfVectors;
            IsKeepAlivePattern = isKeepAlivePattern;
        }

        // Calls the base constructor for PatternInfo with numberOfVectors = -1, should only be used for unit testing.
        public PatternInfo(string loadedFilePath, string patternName, DateTime? writeTimeUtcWhenLoaded, bool isKeepAlivePattern) 
            : this(loadedFilePath, patternName, writeTimeUtcWhenLoaded, -1, isKeepAlivePattern)
        {
        }

        /// <summary>
        /// Copies all five values. The copy shares only immutable strings with the source.
        /// </summary>
        public PatternInfo(PatternInfo objectToCopy)
            : this(objectToCopy.LoadedFilePath, objectToCopy.PatternName, objectToCopy.WriteTimeUtcWhenLoaded,
                objectToCopy.NumberOfVectors, objectToCopy.IsKeepAlivePattern)
        {
        }

        public string LoadedFilePath { get; private set; }
        public string PatternName { get; private set; }
        public DateTime? WriteTimeUtcWhenLoaded { get; private set; }
        public int NumberOfVectors { get; private set; }
        public bool IsKeepAlivePattern { get; private set; }

        // this class probably shouldn't be used as a dictionary key because pattern definition may be updated, with a different write time but still the same value, and there are other objects that compare ValueType objects differently - for example Program.Instance.DriverInformation.PatternInfoLabelInformation.Items.Contains(PatternInfo) - another good reason to make this class from ValueType.
        public bool SameAs(PatternInfo rhs)
        {
            // All five fields must match, including write time and vector count. Paths are
            // compared case-sensitively here, unlike in PathsAreEqual.
            return 
                LoadedFilePath == rhs.LoadedFilePath
            &&  PatternName == rhs.PatternName
            &&  WriteTimeUtcWhenLoaded == rhs.WriteTimeUtcWhenLoaded
            &&  NumberOfVectors == rhs.NumberOfVectors
            &&  IsKeepAlivePattern == rhs.IsKeepAlivePattern;
        }

        public static bool PathsAreEqual(string path1, string path2)
        {
            // Ordinal and case-insensitive, so "C:\A.pat" equals "c:\a.pat". Two null paths also
            // compare equal.
            return String.Compare(path1, path2, StringComparison.OrdinalIgnoreCase) == 0;
        }

        private bool HasSameTimeStampAsLoaded(IPattern pattern)
        {
            // An info without a recorded write time never matches any pattern, even when the
            // pattern's own time is also null.
            if (WriteTimeUtcWhenLoaded == null)
            {
                return false;
            }

            return WriteTimeUtcWhenLoaded == pattern.LastWriteTimeUtc;
        }

        // Call MyPattern.CalculatePatternMetadata if you need to make sure RuntimeInformation has the right current IsKeepAlivePattern flag stored.
        // If the namespace gets loaded from Tdms, the pattern has to have their info run through by the Editor helper, in case a latest-format keepalive flag got saved into the RuntimeInformation
        public bool MatchesPattern(PatternDefinition pattern)
        {
            // All four checks must hold. Invalidated HRAM info fails the match even when name,
            // path and write time agree.
            return PatternName == pattern.PatternName 
                && PathsAreEqual(LoadedFilePath, pattern.LoadedFilePath)
                && !pattern.HRAMInfoInvalidated
                && HasSameTimeStampAsLoaded(pattern);
        }
    }
}
