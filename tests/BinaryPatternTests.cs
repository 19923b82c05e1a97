/*
 * Compiles text patterns, writes them to a binary .digipat file, loads them back, and checks that
 * the regenerated text is unchanged. The three sources cover a pattern that stays in the older
 * layout, an edge-multiplier pattern and a scan pattern. PatternDataAccessor is checked as it
 * reads a file's fields without loading the pattern. Further tests check the errors for a file
 * with no pattern data, a file that is too new, and a missing file. Each test instance creates its
 * own temporary folder holding the pin map and deletes it in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd;
using NationalInstruments.SourceModel;
using NationalInstruments.Tdms;
using Xunit;
using BackEndOptions = NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd.Options;
using FrontEndOptions = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Options;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    public sealed class BinaryPatternTests : IDisposable
    {
        /// <summary>
        /// Covers header comments, exports and imports, two timesets, labels, repeat, match,
        /// jump_if, source and capture, call and halt, with trailing and standalone comments. The
        /// pin group ADDR:x expands to A0..A3, as the accessor test expects.
        /// </summary>
        private const string Legacy = @"// header comment
file_format_version 1.1;
export legacy, start;
import remote_sub;
timeset ts_fast, ts_slow;

pattern legacy (CLK, DATA, ADDR:x)
{
start:
    repeat(10)                  ts_fast 1 0 .d5;   // first vector
    match                       ts_fast 1 H 1010;
    // comment line before a vector
    jump_if(!seqflag1, start)   ts_slow 1 L .cA;
    source_start(wsrc)          -       1 D 0000;
    capture_start(wcap), source -       1 V 0000;
                                -       1 X 0000;
    call(remote_sub)            ts_fast 0 0 0000;
    halt                        ts_slow 1 X 0000;
}
";

        /// <summary>
        /// The continuation lines carry DATA's second state for each vector. The test expects this
        /// to add a MaxEdgeMultiplierUsed property to the Pattern channel group.
        /// </summary>
        private const string EdgeMultiplier2 = @"file_format_version 1.1;
timeset ts;

pattern em2 (CLK, DATA)
{
.edge_multiplier 1x 2x;
    nop ts 1 1;   // edge zero
             0;   // edge one
    nop ts 1 0;
             1;
    halt -  0 H;
             L;
}
";

        /// <summary>
        /// The scan(3) vector takes its SI and SO data from the braced block. This source is also
        /// expected to be written in the new layout.
        /// </summary>
        private const string Scan = @"file_format_version 1.1;
timeset ts;
scan_in SI;
scan_out SO;

pattern scanpat (CLK, SI, SO)
{
    nop     ts 1 0 X;
    scan(3) ts 1 _ _;
{
    SI 010;
    SO LHL;
};
    halt    -  0 0 X;
}
";

        /// <summary>
        /// A GUID in the folder name keeps concurrent test instances from sharing files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "BinaryPatternTests-" + Guid.NewGuid().ToString("N"));

        public BinaryPatternTests()
        {
            Directory.CreateDirectory(_folder);
            // Compile passes this pin map to FromTextFile, so every source compiled in this class
            // resolves its pins against it.
            File.WriteAllText(PathOf("pins.pinmap"), CompilerTests.PinMapXml);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Theory]
        [InlineData(Legacy, false, "again.digipatsrc.gz")]
        [InlineData(EdgeMultiplier2, true, "again.digipatsrc")]
        [InlineData(Scan, true, "again.digipatsrc")]
        public void SourceTextSurvivesBinaryFile(string source, bool newFormat, string textFileName)
        {
            PatternDefinition written = Compile(source, "in.digipatsrc");
            // The text generated before any binary write is the reference that both reloads must
            // reproduce.
            string text = TextOf(written, new BackEndOptions());
            written.ToBinaryFile(PathOf("p.digipat"), new BackEndOptions(true, true, 2, 2, 2));
            using (var file = new TdmsFileManager(PathOf("p.digipat"), TdmsFileManagerMode.Read))
            {
                // Only sources marked newFormat may carry this property. The Legacy source must be
                // written without it.
                Assert.Equal(newFormat, file.TdmsFile.GetChannelGroup("Pattern").GetProperty("MaxEdgeMultiplierUsed") != null);
            }

            PatternDefinition loaded = Load("p.digipat");
            Assert.Equal(text, TextOf(loaded, new BackEndOptions()));

            // The Legacy case writes a .gz file, so reading compressed text back is also checked.
            // Compile(null, ...) skips writing a source and reads the file already there.
            loaded.ToTextFile(PathOf(textFileName), new BackEndOptions());
            Assert.Equal(text, TextOf(Compile(null, textFileName), new BackEndOptions()));
        }

        [Fact]
        public void NewFormatFileWrittenWithCommentsOffLoads()
        {
            var noComments = new BackEndOptions(false, false, 2, 2, 2);
            PatternDefinition written = Compile(EdgeMultiplier2, "in.digipatsrc");
            written.ToBinaryFile(PathOf("p.digipat"), noComments);

            // A file written with these options must load, and it must give the same text as the
            // pattern it was written from under the same options.
            Assert.Equal(TextOf(written, noComments), TextOf(Load("p.digipat"), noComments));
        }

        [Theory]
        [InlineData(Legacy, "legacy 8 False CLK,DATA,A0,A1,A2,A3 legacy,start remote_sub wsrc wcap F080000F")]
        [InlineData(EdgeMultiplier2, "em2 3 False CLK,DATA em2 - - - FF80000F")]
        public void PatternDataAccessorReadsFileWithoutLoadingIt(string source, string expected)
        {
            Compile(source, "in.digipatsrc").ToBinaryFile(PathOf("p.digipat"), new BackEndOptions(true, true, 2, 2, 2));

            using (var accessor = new PatternDataAccessor(PathOf("p.digipat")))
            {
                // All fields are joined into one string so a single comparison covers them. The
                // last field is the final vector's opcode bits in hexadecimal.
                string actual = string.Join(" ", accessor.PatternName, accessor.VectorCount, accessor.IsKeepAlivePattern,
                    string.Join(",", accessor.GetPinsUsedByPattern()), Names(accessor.GetExportedLabels(true)),
                    Names(accessor.GetImportedLabels()), Names(accessor.GetSourceWaveformNamesUsedInPattern()),
                    Names(accessor.GetCaptureWaveformNamesUsedInPattern()),
                    accessor.GetVectorOpcodeBits(accessor.VectorCount - 1).ToString("X8"));
                Assert.Equal(expected, actual);
            }
        }

        [Theory]
        [InlineData(0u, "The file is not a valid binary pattern file.")]
        [InlineData(0x15800001u, "The file was saved by a newer version of the software and cannot be read by this version.")]
        public void LoadingFileWithoutPatternDataOrTooNewFails(uint minimumEditorVersion, string message)
        {
            // The file gets only the version property and no Pattern channel group. Loading it
            // must fail either for the missing pattern data (version 0) or because the version is
            // too high.
            using (var file = new TdmsFileManager(PathOf("bad.digipat"), TdmsFileManagerMode.Write))
            {
                file.TdmsFile.AddProperty("MinimumCompatibleEditorVersion", TdmsPropertyDataType.U32, minimumEditorVersion);
            }

            var e = Assert.Throws<FormatException>(() => Load("bad.digipat"));
            Assert.Equal(message, e.Message);
        }

        [Fact]
        public void MissingFileFails()
        {
            string path = PathOf("missing.digipat");
            // Load lets FileNotFoundException through. The accessor instead wraps the error in an
            // InvalidOperationException whose message names the path, and the name helper returns
            // the supplied default.
            Assert.Throws<FileNotFoundException>(() => Load("missing.digipat"));

            var e = Assert.Throws<InvalidOperationException>(() => new PatternDataAccessor(path));
            Assert.StartsWith("An error occurred while accessing the pattern data in '" + path + "': ", e.Message);
            Assert.Equal("default", PatternDataAccessor.GetPatternNameFromFileOrReturnDefaultOnError(path, "default"));
        }

        private PatternDefinition Compile(string source, string fileName)
        {
            // A null source means the file already exists in the folder, written by an earlier
            // step.
            if (source != null)
            {
                File.WriteAllText(PathOf(fileName), source);
            }
            PatternDefinition pattern = PatternDefinition.Create(ElementCreateInfo.ForNew);
            pattern.FromTextFile(PathOf(fileName), new FrontEndOptions(), PathOf("pins.pinmap"));
            return pattern;
        }

        private PatternDefinition Load(string fileName)
        {
            PatternDefinition pattern = PatternDefinition.Create(ElementCreateInfo.ForNew);
            pattern.FromBinaryFile(PathOf(fileName));
            return pattern;
        }

        private static string Names(System.Collections.Generic.IEnumerable<string> names)
        {
            // Sorting with StringComparer.Ordinal keeps the expected strings independent of
            // enumeration order. An empty list becomes "-" so field positions stay fixed.
            return names.Any() ? string.Join(",", names.OrderBy(n => n, StringComparer.Ordinal)) : "-";
        }

        private static string TextOf(IPattern pattern, BackEndOptions options)
        {
            var writer = new StringWriter();
            pattern.ToText(writer, options);
            return writer.ToString();
        }

        private string PathOf(string fileName)
        {
            return Path.Combine(_folder, fileName);
        }
    }
}
