/*
 * Tests reading digital waveform data: source and capture accessors built from TDMS files or from
 * waveform definitions, and their errors on bad versions, missing properties or uneven site
 * lengths. It also covers capture results held per site and formatting a sample as signed or
 * unsigned. Each test instance gets its own temporary folder, created in the constructor and
 * deleted with its contents in Dispose. WriteWaveformFile writes the TDMS files the tests read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.SourceModel;
using NationalInstruments.Tdms;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    public class WaveformTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per instance keeps folders apart; xUnit creates a new class instance for
        /// each test, so each test runs against its own empty folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "WaveformTests_" + Guid.NewGuid().ToString("N"));

        public WaveformTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void Accessors_ReadWaveformFileAndDefinitions()
        {
            // One group named wfm with width 8, serial mode and two sites of 3 samples; the
            // accessors take the name from the group and the count from the site channels.
            string path = WriteWaveformFile("1.0.0", "Serial", 8, new uint[] { 1, 2, 3 }, new uint[] { 4, 5, 6 });

            using (var source = new SourceWaveformDataAccessor(path))
            {
                Assert.Equal("wfm", source.WaveformName);
                Assert.Equal(3, source.SampleCount);
                Assert.Equal(8, source.SampleWidth);
                Assert.Equal(WaveformMode.Serial, source.WaveformMode);
                Assert.Equal(SourceWaveformDataMapping.SiteUnique, source.DataMapping);
            }
            using (var capture = new CaptureWaveformDataAccessor(path))
            {
                Assert.Equal("wfm", capture.WaveformName);
                Assert.Equal(8, capture.SampleWidth);
                Assert.Equal(WaveformMode.Serial, capture.WaveformMode);
            }

            var sourceDefinition = SourceWaveformDefinition.Create(ElementCreateInfo.ForNew);
            sourceDefinition.SourceWaveform.WaveformName = "src";
            sourceDefinition.SourceWaveform.SampleWidth = 16;
            sourceDefinition.SourceWaveform.DataMapping = SourceWaveformDataMapping.Broadcast;
            sourceDefinition.SourceWaveform.Data.Add(new List<uint> { 7, 8 });
            // Built from a definition, the accessor reads the waveform's own properties; the one
            // added data list of 2 values gives a sample count of 2.
            var fromSourceDefinition = new SourceWaveformDataAccessor(sourceDefinition);
            Assert.Equal("src", fromSourceDefinition.WaveformName);
            Assert.Equal(2, fromSourceDefinition.SampleCount);
            Assert.Equal(16, fromSourceDefinition.SampleWidth);
            Assert.Equal(SourceWaveformDataMapping.Broadcast, fromSourceDefinition.DataMapping);

            var captureDefinition = CaptureWaveformDefinition.Create(ElementCreateInfo.ForNew);
            captureDefinition.CaptureWaveform.WaveformName = "cap";
            captureDefinition.CaptureWaveform.WaveformMode = WaveformMode.Serial;
            var fromCaptureDefinition = new CaptureWaveformDataAccessor(captureDefinition);
            Assert.Equal("cap", fromCaptureDefinition.WaveformName);
            Assert.Equal(WaveformMode.Serial, fromCaptureDefinition.WaveformMode);
        }

        /// <summary>
        /// Rows: a group with no version property is accepted; version 2.0.0 is unsupported; one is
        /// not a version; a missing width property is named in the error; a second site of 2
        /// samples against 3 breaks the equal-length rule.
        /// </summary>
        [Theory]
        [InlineData(null, 8u, 3, "")]
        [InlineData("2.0.0", 8u, 3, "version 2.0.0 is not supported")]
        [InlineData("one", 8u, 3, "invalid format")]
        [InlineData("1.0.0", null, 3, "'NI_DigiPat_SampleWidth'")]
        [InlineData("1.0.0", 8u, 2, "same number of samples")]
        public void SourceAccessor_ChecksVersionPropertiesAndSiteLengths(string version, uint? width, int secondSiteLength, string error)
        {
            // new uint[secondSiteLength] makes a site of that many zero samples.
            string path = WriteWaveformFile(version, "Parallel", width, new uint[] { 1, 2, 3 }, new uint[secondSiteLength]);

            Action read = () =>
            {
                using (var accessor = new SourceWaveformDataAccessor(path))
                {
                    Assert.Equal(3, accessor.SampleCount);
                    Assert.Equal(WaveformMode.Parallel, accessor.WaveformMode);
                    Assert.Equal(8, accessor.SampleWidth);
                }
            };

            if (error.Length == 0)
            {
                read();
                return;
            }
            var exception = Assert.Throws<InvalidOperationException>(read);
            // The message names the file as well as the cause.
            Assert.Contains(path, exception.Message);
            Assert.Contains(error, exception.Message);
        }

        [Fact]
        public void CaptureAccessor_OnMissingFileOrProperty_RaisesErrorNamingTheFile()
        {
            string missing = Path.Combine(_folder, "missing.tdms");
            // A missing file already fails in the constructor.
            Assert.Contains(missing, Assert.Throws<InvalidOperationException>(() => new CaptureWaveformDataAccessor(missing)).Message);

            // With no mode or width the accessor still opens; the missing width is reported only
            // when SampleWidth is read.
            string path = WriteWaveformFile("1.0.0", null, null, new uint[] { 1 });
            using (var accessor = new CaptureWaveformDataAccessor(path))
            {
                Assert.Contains("'NI_DigiPat_SampleWidth'", Assert.Throws<InvalidOperationException>(() => accessor.SampleWidth).Message);
            }
        }

        [Fact]
        public void CaptureResultsModel_TakesNewResultsWithPerSiteData()
        {
            var model = CaptureResultsModel.Create(new ElementCreateInfo(new CompositionHost()));
            var result = new CaptureResult("capture", 3, WaveformSampleFormat.Signed, 8);
            // Sites 0 and 2 get data, site 1 none; the longer of the two, site 2, has 3 samples,
            // the maximum checked below. Site -1 gives false rather than throwing.
            result.Data[0] = new uint[] { 0xFF, 0x7F };
            result.Data[2] = new uint[] { 1, 2, 3 };

            model.UpdateWithNewCaptureResults(new List<CaptureResult> { result });

            Assert.Same(result, Assert.Single(model.CaptureResults));
            Assert.Equal(new[] { true, false, true, false }, new[] { 0, 1, 2, 3 }.Select(result.HasResultsForSite));
            Assert.False(result.HasResultsForSite(-1));
            Assert.Equal(3, result.GetMaxNumSamples());
        }

        /// <summary>
        /// Only the low width bits count: 0x1F0 with width 8 keeps 0xF0, which is 240. Signed reads
        /// the top bit of the width as the sign, so 0xFF is -1 and 0x7F is 127. With width 0 the
        /// sample is read as a full 32-bit value, so 0x80000000 is -2147483648.
        /// </summary>
        [Theory]
        [InlineData(0xFFu, WaveformSampleFormat.Signed, 8u, "-1")]
        [InlineData(0x7Fu, WaveformSampleFormat.Signed, 8u, "127")]
        [InlineData(0x1F0u, WaveformSampleFormat.Unsigned, 8u, "240")]
        [InlineData(0x80000000u, WaveformSampleFormat.Signed, 0u, "-2147483648")]
        public void FormatSampleToString_ReadsTheSampleWidthAsUnsignedOrSigned(uint sample, WaveformSampleFormat format, uint width, string expected)
        {
            Assert.Equal(expected, WaveformSampleFormatter.FormatSampleToString(sample, format, width));
        }

        /// <summary>
        /// A null version, mode or width leaves that property out of the group, which the error
        /// tests rely on. The data mapping is always SiteUnique, and each site becomes a U32
        /// channel named Site plus its index. The random file name lets one test write several
        /// files.
        /// </summary>
        private string WriteWaveformFile(string version, string mode, uint? sampleWidth, params uint[][] sites)
        {
            string path = Path.Combine(_folder, Guid.NewGuid().ToString("N") + ".tdms");
            // The file is read only after the manager is disposed at the end of this block.
            using (var manager = new TdmsFileManager(path, TdmsFileManagerMode.Write))
            {
                var group = manager.TdmsFile.AddChannelGroup("wfm");
                if (version != null)
                {
                    group.AddProperty("NI_DigiPat_Version", TdmsPropertyDataType.String, version);
                }
                if (mode != null)
                {
                    group.AddProperty("NI_DigiPat_WaveformMode", TdmsPropertyDataType.String, mode);
                }
                if (sampleWidth != null)
                {
                    group.AddProperty("NI_DigiPat_SampleWidth", TdmsPropertyDataType.U32, sampleWidth.Value);
                }
                group.AddProperty("NI_DigiPat_DataMapping", TdmsPropertyDataType.String, "SiteUnique");
                for (int site = 0; site < sites.Length; site++)
                {
                    group.AddChannel("Site" + site, TdmsDataType.U32).AppendData(sites[site]);
                }
            }
            return path;
        }
    }
}
