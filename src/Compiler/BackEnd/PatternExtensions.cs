using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using NationalInstruments.Core.IO;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    /// <summary>
    /// Methods for generating text from the current Pattern, or for creating a Pattern from text.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class PatternExtensions
    {
        /// <summary>
        /// Generate text for this <see cref="IPattern"/> and put it in target.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="target">The target.</param>
        /// <param name="options">The options.</param>
        public static void ToText(this IPattern pattern, TextWriter target, Options options)
        {
            var textGen = new TextGen(pattern, target, options);
            textGen.Generate();
        }

        ///<summary>
        /// Generates Pattern Text file in file with the name <targetFilePath>.
        ///</summary>
        ///<param name="pattern">The pattern.</param>
        ///<param name="targetFilePath">File name where textfile is to be generated.</param>
        ///<param name="options">Compiler options.</param>
        public static void ToTextFile(this IPattern pattern, string targetFilePath, Options options)
        {
            FileStream fileStream = null;
            GZipStream compressionStream = null;
            StreamWriter writer = null;
            try
            {
                // The suffix check ignores case, so ".GZ" also produces a compressed file.
                if (targetFilePath.EndsWith(".gz",
                    StringComparison.OrdinalIgnoreCase))
                {
                    // FileMode.Create truncates any existing file. FileShare.None blocks other
                    // access until it is closed.
                    fileStream = LongPathFile.Open(targetFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
                    compressionStream = new GZipStream(fileStream, CompressionMode.Compress);
                    writer = new StreamWriter(compressionStream);
                }
                else
                {
                    // The StreamWriter path constructor also overwrites an existing file.
                    writer = new StreamWriter(targetFilePath);
                }
                pattern.ToText(writer, options);
            }
            finally
            {
                // Disposal order matters. The writer flushes its buffered text into the gzip
                // stream, which then writes its trailer before the file closes. Reversing the
                // order would leave a truncated archive.
                writer?.Dispose();
                compressionStream?.Dispose();
                fileStream?.Dispose();
            }
        }

        /// <summary>
        /// The entry point for using the TdmsGen class. To create a binary TDMS file use an instance of Pattern<T> on
        /// which this (ToBinaryFile) method may be called.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="targetFilePath">The path to put the generated file.</param>
        /// <param name="options">The options.</param>
        public static void ToBinaryFile(this IPattern pattern, string targetFilePath, Options options)
        {
            var tdmsGen = new TdmsGen(pattern, targetFilePath, options);
            tdmsGen.Generate();
        }

        /// <summary>
        /// The entry point for creating a Pattern object from a preexisting PBD tdms file.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="binaryFilePath">Path to the PBD TDMS file.</param>
        /// <remarks>
        /// There is no good way to update the specified pattern object with a transaction. The best solution is to
        /// disable the transaction subsystem of the pattern object, perform the decompile operation, the re-enable the
        /// trasaction. Alternatively, the pattern object can be assigned to the result of this method.
        /// </remarks>
        public static void FromBinaryFile(this IPattern pattern, string binaryFilePath)
        {
            // Fills the given pattern in place. For transactional patterns, use
            // PatternTransactionalExtensions.FromBinaryFile, which turns transactions off first.
            var decompiler = new TdmsDecompiler(pattern, binaryFilePath);
            decompiler.DecompilePattern();
        }
    }

    /// <summary>
    /// Methods for generating text from the current Pattern, or for creating a Pattern from text.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class PatternTransactionalExtensions
    {
        /// <summary>
        /// The entry point for creating a Pattern object from a preexisting PBD tdms file.
        /// </summary>
        /// <param name="pattern">The pattern.</param>
        /// <param name="binaryFilePath">Path to the PBD TDMS file.</param>
        public static void FromBinaryFile(this IPatternTransactional pattern, string binaryFilePath)
        {
            using (pattern.DisableTransactions())
            {
                // Called by class name, because pattern.FromBinaryFile would bind to this more
                // specific overload and recurse.
                PatternExtensions.FromBinaryFile(pattern, binaryFilePath);
            }
        }
    }
}
