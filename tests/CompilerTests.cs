using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;
using NationalInstruments.SourceModel;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    public class CompilerTests
    {
        internal const string PinMapXml =
            "<PinMap><Pins><DUTPin name='CLK'/><DUTPin name='DATA'/><DUTPin name='A0'/><DUTPin name='A1'/><DUTPin name='A2'/>" +
            "<DUTPin name='A3'/><DUTPin name='SI'/><DUTPin name='SO'/><SystemPin name='VCC'/></Pins><PinGroups><PinGroup name='ADDR'>" +
            "<PinReference pin='A0'/><PinReference pin='A1'/><PinReference pin='A2'/><PinReference pin='A3'/></PinGroup></PinGroups></PinMap>";

        private const string ExampleSource = @"// Example pattern source
// second header comment
file_format_version 1.1;
export example, start;
import remote_sub;
timeset ts_fast, ts_slow;
scan_in SI;
scan_out SO;

pattern example (CLK, DATA, ADDR:x, SI, SO)
{
start:
    repeat(10)                   ts_fast   1 0 .d5  0 X;   // end-of-line comment
    match                        ts_fast   1 H 1010 0 X;
    jump_if(!seqflag1, start)    ts_fast   1 L .cA  0 X;
    set_signal(event0, event2), capture  ts_fast 1 X 0000 0 X;
    // comment line before a vector
    source_start(wfm_src)        ts_slow   1 D 0000 0 X;
    capture_start(wfm_cap)       -         1 V 0000 0 X;
    capture_stop                 -         1 X 0000 0 X;
                                 -         1 X 0000 0 X;
    call(remote_sub)             ts_fast   0 0 0000 0 X;

.edge_multiplier                           1x 2x 1x1x1x1x 1x 1x;
    set_loop(reg3)               ts_fast   1 1 0000 0 X;
                                             0;
loop_top:
    end_loop(loop_top)           ts_fast   1 0 1111 0 X;
                                             1;

.edge_multiplier                           1x 1x 1x1x1x1x 1x 1x;
    scan(4)                      ts_slow   1 0 0000 _ _;
{
    SI 0101;
    SO LH
       LH;
};
    write_reg(reg2, 100)         ts_fast   1 0 0000 0 X;
    source_d_replace(0, H)       ts_fast   1 0 0000 0 X;
    exit_loop_if(failed, start)  -         1 0 0000 0 X;
    halt                         -         1 0 0000 0 X;
    // comment line after the last vector
}
";

        private const string KeepAliveSource = "file_format_version 1.1;\nkeep_alive_pattern ka (CLK, ADDR:x)\n{\n    - 0 .d0;\n    keep_alive - - 1X0-;\n}\n";

        [Theory]
        [InlineData(".digipatsrc")]
        [InlineData(".digipatsrc.gz")]
        public void FromTextFile_ExampleSource_FillsThePattern(string extension)
        {
            var pattern = Compile(ExampleSource, extension);

            Assert.Equal(new[] { "Example pattern source", "second header comment" }, pattern.HeaderComments);
            Assert.Equal("1.1", pattern.Version.ToString());
            Assert.Equal(new[] { "example", "start" }, pattern.Exports.Items);
            Assert.Equal(new[] { "remote_sub" }, pattern.CalculateImports());
            Assert.Equal(new[] { "ts_fast", "ts_slow" }, pattern.TimeSets.OrderBy(x => x));
            Assert.Equal("example", pattern.PatternName);
            Assert.Equal("CLK:b DATA:b ADDR:x SI:b SO:b", string.Join(" ", pattern.PinItems.Select(x => x.Name + ":" + (char)x.Format)));
            Assert.Equal(new[] { PinType.ScanInput, PinType.ScanOutput }, new[] { "SI", "SO" }.Select(x => pattern.GetPinType(pattern.GetPinIndexFromPinName(x))).ToArray());

            Assert.Equal(16, pattern.VectorCount);
            var vectors = Enumerable.Range(0, pattern.VectorCount).Select(v => string.Join(" | ",
                pattern.GetVectorLabel(v), pattern.GetVectorCommandAsString(v), pattern.GetVectorTimeSet(v), States(pattern, v, -1))).ToArray();
            Assert.Equal("start | repeat(10) | ts_fast | 1 0 0101 0 X", vectors[0]);
            Assert.Equal(" | match | ts_fast | 1 H 1010 0 X", vectors[1]);
            Assert.Equal(" | jump_if(!seqflag1, start) | ts_fast | 1 L HLHL 0 X", vectors[2]);
            Assert.Equal(" | set_signal(event0, event2), capture | ts_fast | 1 X 0000 0 X", vectors[3]);
            Assert.Equal(" | source_start(wfm_src) | ts_slow | 1 D 0000 0 X", vectors[4]);
            Assert.Equal(" |  | - | 1 X 0000 0 X", vectors[7]);
            Assert.Equal("loop_top | end_loop(loop_top) | ts_fast | 1 0 1111 0 X", vectors[10]);
            Assert.Equal(" | scan(4) | ts_slow | 1 0 0000 _ _", vectors[11]);
            Assert.Equal(" | exit_loop_if(failed, start) | - | 1 0 0000 0 X", vectors[14]);

            var bits = Enumerable.Range(0, pattern.VectorCount).Select(v => pattern.GetVectorCommandAsBits(v, out _, out _)).ToArray();
            Assert.Equal(new uint[] { 0x1000000A, 0x00200000, 0x70018000, 0x90020005 }, bits.Take(4));
            Assert.Equal(0xA0020064u, bits[12]);
            pattern.GetVectorCommandAsBits(2, out string target, out OpcodeTargetReferenceType targetType);
            Assert.Equal("start/Label", target + "/" + targetType);

            Assert.Equal("end-of-line comment", pattern.GetVectorComment(0, 0));
            Assert.Equal("comment line before a vector", pattern.GetVectorComment(4, 0));

            int dataPin = pattern.GetPinIndexFromPinName("DATA");
            Assert.Equal(new[] { 1, 2, 2, 1 }, new[] { 8, 9, 10, 11 }.Select(v => pattern.GetEffectiveEdgeMultiplierAtVectorAndPin(v, dataPin)));
            Assert.Equal(new[] { PinState._0 }, pattern.GetPinItemPinStates(9, -1, 1, 1));
            Assert.Equal(new[] { PinState._1 }, pattern.GetPinItemPinStates(10, -1, 1, 1));

            Assert.Equal(4, pattern.GetVectorScanCount(11));
            Assert.Equal("0101", string.Concat(Enumerable.Range(0, 4).Select(s => States(pattern, 11, s).Split(' ')[3])));
            Assert.Equal("LHLH", string.Concat(Enumerable.Range(0, 4).Select(s => States(pattern, 11, s).Split(' ')[4])));
        }

        [Theory]
        [InlineData("pattern p (CLK, ADDR:x)", "match, frob - 1 0000;", ParseError.UnknownOpcode, "5, column 8")]
        [InlineData("pattern p (CLK, ADDR:x)", "halt ts_other 1 0000;", SemaError.InvalidTimeSetReference, "5, column 6")]
        [InlineData("pattern p (CLK,\nNOPE)", "halt - 1 0000;", SemaError.PinItemNotFound, "4, column 1")]
        [InlineData("pattern p (CLK, VCC)", "halt - 1 0;", SemaError.PinNotDutPin, "3, column 17")]
        [InlineData("pattern p (CLK, ADDR:x)", "jump(nowhere) - 1 0000;\nhalt - 1 0000;", SemaError.UnresolvedCommandLabel, "5, column 6")]
        [InlineData("pattern p (CLK, ADDR:x)", "- 1 0000;\nhalt - 1 0Q00;", ParseError.UnexpectedToken, "6, column 10")]
        [InlineData("pattern p (CLK, ADDR:x)", "halt - 1;", SemaError.WrongNumberOfPinItemsInVector, "5, column 9")]
        [InlineData("pattern p (CLK, ADDR:x)", "halt - 1 000;", SemaError.InvalidPinStateFromModel, "5, column 10")]
        [InlineData("pattern p (CLK, ADDR:x)", "- 1 0000;\ncall(p) - 1 0000;", SemaError.InvalidLastVectorOpcode, "6, column 1")]
        [InlineData("keep_alive_pattern p (CLK, ADDR:x)", "start: keep_alive - 1 0000;", SemaError.LabelsNotAllowedInKeepAlivePattern, "5, column 1")]
        [InlineData("keep_alive_pattern p (CLK, ADDR:x)", "- 1 0000;\nhalt - 1 0000;", SemaError.InvalidOpcodeForKeepAlivePattern, "6, column 1")]
        [InlineData("keep_alive_pattern p (CLK, ADDR:x)", "keep_alive ts 1 0000;", SemaError.InvalidTimeSetKeepAlivePatternAllowsOnlyDash, "5, column 12")]
        [InlineData("keep_alive_pattern p (CLK, ADDR:x)", "- 1 0000;\nkeep_alive - 1 0H00;", SemaError.InvalidPinStateForKeepAlivePattern, "6, column 16")]
        [InlineData("keep_alive_pattern p (CLK, ADDR:x)", "keep_alive - 1 0000;\n- 1 0000;", SemaError.OnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode, "6, column 1")]
        [InlineData("keep_alive_pattern p (CLK, ADDR:x)", "- 1 0000;\n- 1 0000;", SemaError.LastVectorInKeepAlivePatternMustHaveKeepAliveOpcode, "7, column 1")]
        public void FromTextFile_InvalidSource_ThrowsCompileExceptionWithErrorCodeAndLocation(string patternDeclaration, string vectors, Enum error, string location)
        {
            string source = "file_format_version 1.1;\ntimeset ts;\n" + patternDeclaration + "\n{\n" + vectors + "\n}\n";

            var exception = Assert.Throws<CompileException>(() => Compile(source));

            Assert.Equal(Convert.ToInt32(error), exception.ErrorCode);
            Assert.StartsWith("Line " + location + ":", exception.Message);
        }

        [Fact]
        public void FromTextFile_KeepAlivePattern_CompilesWithKeepAliveLast()
        {
            var pattern = Compile(KeepAliveSource);

            Assert.True(pattern.IsKeepAlivePattern);
            Assert.Equal(2, pattern.VectorCount);
            Assert.IsType<KeepAlive>(pattern.GetVectorCommand(1));
            Assert.Equal("- 1X0-", States(pattern, 1, -1));
        }

        [Fact]
        public void ValidateExtensions_RejectWhatTheCompilerRejects()
        {
            var keepAlive = Compile(KeepAliveSource);
            keepAlive.ValidateOkToSetLabel(null);
            keepAlive.ValidateOkToSetTimeSet("-");
            keepAlive.ValidateOkToInsertVectors(1, 14);
            AssertSemaError(SemaError.LabelsNotAllowedInKeepAlivePattern, () => keepAlive.ValidateOkToSetLabel("start"));
            AssertSemaError(SemaError.InvalidTimeSetKeepAlivePatternAllowsOnlyDash, () => keepAlive.ValidateOkToSetTimeSet("ts"));
            AssertSemaError(SemaError.ExceededKeepAlivePatternVectorCountLimit, () => keepAlive.ValidateOkToInsertVectors(1, 15));
            AssertSemaError(SemaError.OnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode, () => keepAlive.ValidateOkToInsertVectors(2, 1));

            keepAlive.ValidatePinItemPinStatesOk(0, -1, 1, 0, "0000");
            keepAlive.SetPinItemPinStatesFromString(0, -1, 1, 0, "0H00");
            AssertSemaError(SemaError.InvalidPinStateForKeepAlivePattern, () => keepAlive.ValidatePinItemPinStatesOk(0, -1, 1, 0, "0H00"));
            AssertSemaError(SemaError.InvalidPinStateForKeepAlivePattern,
                () => keepAlive.ValidatePinStateOk(new PinStateLocation(0, -1, 0, keepAlive.GetPinIndexFromPinName("A1")), "H"));

            keepAlive.DeleteVectors(1, 1);
            AssertSemaError(SemaError.LastVectorInKeepAlivePatternMustHaveKeepAliveOpcode, () => keepAlive.ValidateOkAfterRangeDeleted(1));

            var example = Compile(ExampleSource);
            example.ValidateOkAfterRangeDeleted(8);
            example.DeleteVectors(7, 1);
            AssertSemaError(SemaError.InvalidOpcodePrecedingOpcode, () => example.ValidateOkAfterRangeDeleted(7));
        }

        [Fact]
        public void SetVectorCommandAsString_ReplacesTheVectorsOpcode()
        {
            var pattern = Compile(ExampleSource);

            pattern.SetVectorCommandAsString(1, "jump(loop_top), match");
            pattern.SetVectorCommandAsString(3, "");

            Assert.Equal("jump(loop_top), match", pattern.GetVectorCommandAsString(1));
            Assert.Equal(0x702F0000u, pattern.GetVectorCommandAsBits(1, out string target, out _));
            Assert.Equal("loop_top", target);
            Assert.Equal("", pattern.GetVectorCommandAsString(3));
        }

        [Theory]
        [InlineData(1, "frob", ParseError.UnknownOpcode)]
        [InlineData(7, "halt", SemaError.InvalidOpcodePrecedingOpcode)]
        [InlineData(1, "scan(2), match", SemaError.IncompatibleCombinedOpcodes)]
        public void SetVectorCommandAsString_InvalidCommand_Throws(int vector, string command, Enum error)
        {
            var pattern = Compile(ExampleSource);
            string before = pattern.GetVectorCommandAsString(vector);

            var exception = Assert.Throws<CompileException>(() => pattern.SetVectorCommandAsString(vector, command));

            Assert.Equal(Convert.ToInt32(error), exception.ErrorCode);
            Assert.DoesNotContain("Line", exception.Message);
            Assert.Equal(before, pattern.GetVectorCommandAsString(vector));
        }

        private static void AssertSemaError(SemaError error, Action action)
        {
            Assert.Equal((int)error, Assert.Throws<CompileException>(action).ErrorCode);
        }

        private static string States(IPattern pattern, int vector, int scanIndex)
        {
            return string.Join(" ", Enumerable.Range(0, pattern.PinItems.Count).Select(i =>
                new string(pattern.GetPinItemPinStates(vector, scanIndex, i, 0).Select(PinStateConverter.PinStateToChar).ToArray())));
        }

        private static PatternDefinition Compile(string source, string extension = ".digipatsrc")
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                string sourcePath = Path.Combine(folder, "p" + extension);
                string pinMapPath = Path.Combine(folder, "p.pinmap");
                File.WriteAllText(pinMapPath, PinMapXml);
                using (Stream file = File.Create(sourcePath))
                using (Stream stream = extension.EndsWith(".gz") ? new GZipStream(file, CompressionMode.Compress) : file)
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(source);
                }

                var pattern = PatternDefinition.Create(ElementCreateInfo.ForNew);
                pattern.FromTextFile(sourcePath, new Options(), pinMapPath);
                return pattern;
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
