using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd
{
    /// <summary>
    /// Extension methods for PatternBaseDigital Libraries
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class PatternExtensions
    {
        /// <summary>
        /// Parses the textual source for this pattern.
        /// </summary>
        /// <param name="pattern">The pattern to be parsed.</param>
        /// <param name="source">Source file to read pattern file from.</param>
        /// <param name="options">Compiler options specifying if the source is from user input or a file.</param>
        /// <param name="pinMap">The pin map to use for pin and pin state parsing</param>
        public static void FromText(this IPattern pattern, TextReader source, Options options,
            IPinMap pinMap)
        {
            // Parsing fills the given pattern in place; with a null pinMap, only input that never
            // looks up pins or pin groups can be parsed.
            var parser = new TextParser(source, pattern, options, pinMap);

            parser.ParsePattern();
        }

        /// <summary>
        /// Parses the textual source for this pattern.
        /// </summary>
        /// <param name="pattern">The pattern to be parsed</param>
        /// <param name="sourceFilePath">Source file to read pattern file.</param>
        /// <param name="options">Compiler options specifying if the source is from user input or a file.</param>
        /// <param name="pinMapFilePath">Path to the pin map file to use for pin and pin state parsing</param>
        public static void FromTextFile(this IPattern pattern, string sourceFilePath, Options options,
            string pinMapFilePath)
        {
            // With no pin map path, the pattern is parsed with a null pin map rather than failing
            // here.
            IPinMap pinMap = null;

            if (pinMapFilePath != null)
            {
                var pinMapLoader = new PinMapLoader();
                pinMap = pinMapLoader.LoadPinMap(pinMapFilePath);
            }
            pattern.FromTextFile(sourceFilePath, options, pinMap);
        }

        /// <summary>
        /// Parses the textual source for this pattern.
        /// </summary>
        /// <param name="pattern">The pattern to be parsed</param>
        /// <param name="sourceFilePath">Source file to read pattern file.</param>
        /// <param name="options">Compiler options specifying if the source is from user input or a file.</param>
        /// <param name="pinMap">The pin map to use for pin and pin state parsing.</param>
        public static void FromTextFile(this IPattern pattern, string sourceFilePath, Options options,
            IPinMap pinMap)
        {
            IDisposable trans = null;
            FileStream fs = null;
            GZipStream gZipStream = null;
            StreamReader sr = null;
            try
            {
                // Transactions stay disabled for the whole parse and are restored last in the
                // finally block, even when parsing throws.
                if (pattern is IPatternTransactional transactionalPattern)
                {
                    trans = transactionalPattern.DisableTransactions();
                }

                // The extension test ignores case, so ".GZ" files are decompressed too; any other
                // name is read as plain text.
                if (sourceFilePath.EndsWith(".gz", StringComparison.OrdinalIgnoreCase))
                {
                    fs = LongPathFile.Open(sourceFilePath, FileMode.Open,
                        FileAccess.Read, FileShare.Read);
                    gZipStream = new GZipStream(fs, CompressionMode.Decompress);
                    sr = new StreamReader(gZipStream);
                }
                else
                {
                    sr = new StreamReader(sourceFilePath);
                }
                pattern.FromText(sr, options, pinMap);
            }
            finally
            {
                // Disposal runs from the reader outward to the file stream, and only then are
                // transactions re-enabled. Each step is null-guarded because an exception can
                // leave later objects uncreated.
                sr?.Dispose();
                gZipStream?.Dispose();
                fs?.Dispose();
                trans?.Dispose();
            }
        }
    }
}
