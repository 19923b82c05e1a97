/*
 * Tests a shmoo setup and the results grid built from it, how axis points and labels follow each
 * shmoo type, and the schema's forward mutations on an old-format document. InitializeForNewShmoo
 * sizes the results from the setup's axes and run sites; per-site grid cells then take failure
 * counts, flags and errors.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    public class ShmooTests
    {
        /// <summary>
        /// Parsing with the invariant culture keeps texts such as 1 V readable whatever the machine
        /// culture.
        /// </summary>
        private static UnitAwareNumericValue Value(string text) => UnitAwareNumericValue.Parse(text, CultureInfo.InvariantCulture);

        [Fact]
        public void SetUpShmoo_ThenRecordResults()
        {
            var shmoo = Shmoo.Create(ElementCreateInfo.ForNew);
            var x = shmoo.XAxis;
            var y = shmoo.YAxis;
            x.ShmooType = ShmooType.Vih;
            ShmooAxisSetup.StartPropertySymbol.SetValue(x, Value("1 V"));
            ShmooAxisSetup.StopPropertySymbol.SetValue(x, Value("2 V"));
            x.NumberOfSteps = 4;
            x.TimeSets = "ts1";
            x.PinItems = "pin0, Pins_1";
            // Vih takes volts, so a time value is rejected; an invalid pin name is likewise
            // rejected and the earlier pin list kept.
            Assert.Throws<ModelInputValidationException>(() => x.Start = Value("1 ns"));
            Assert.Throws<ModelInputValidationException>(() => x.PinItems = "pin0, 1pin");
            Assert.Equal("pin0, Pins_1", x.PinItems);
            // The Y start is left at its default, which the points below show to be 0.
            y.ShmooType = ShmooType.Period;
            y.Stop = Value("45 ns");
            y.NumberOfSteps = 3;
            shmoo.ShmooPlotMode = ShmooPlotMode.ProgressiveResolution;
            shmoo.HighFailThreshold = 10;
            shmoo.SettlingTime = Value("2 ms");
            Assert.Throws<ModelInputValidationException>(() => shmoo.SettlingTime = Value("2 mV"));

            var results = ShmooResults.Create(ElementCreateInfo.ForNew);
            Assert.True(results.InitializeForNewShmoo(shmoo, "Vih", "Period", 3, new[] { 0, 2 }, "pat"));
            // X runs from 1 V to 2 V in 4 steps of 0.25 V, giving 5 points; Y runs from 0 to 45 ns
            // in 3 steps of 15 ns, giving 4 points, rounded to 12 digits to drop floating-point
            // noise.
            Assert.Equal(new[] { 1, 1.25, 1.5, 1.75, 2 }, results.XAxisPoints);
            Assert.Equal(new[] { 0, 15e-9, 30e-9, 45e-9 }, results.YAxisPoints.Select(p => Math.Round(p, 12)));
            Assert.Equal("Vih (V), step size: 250 mV", results.XAxisLabel);
            Assert.Equal("Period (ns), step size: 15 ns", results.YAxisLabel);
            Assert.Equal("1.25 V", results.XAxisData.GetDisplayValueOfPoint(1));
            Assert.Equal("Period: 30 ns", results.YAxisData.GetSimpleLabeledDisplayValueOfPoint(2));
            // Three sites were run but only sites 0 and 2 were listed, so site 1 has no results.
            Assert.Equal((3, true, false), (results.NumSitesWhenRun, results.HasResultsForSite(2), results.HasResultsForSite(1)));

            results.SetFailureInfo(2, 4, 2, 7, 123);
            results.SetFailureCount(2, 0, 0, 3);
            results.GetFailureInfo(2, 4, 2, out long failures, out long firstFailedCycle);
            // Site 2 holds 7 failures at grid point (4, 2) and 3 at (0, 0); its maximum failure
            // count is the larger, 7.
            Assert.Equal((7L, 123L, 3L, 7L), (failures, firstFailedCycle, results.GetFailureCount(2, 0, 0), results.GetMaxFailureCount(2)));
            // The flags act as bits: setting 1 and then adding 2 holds both, and removing 1 leaves
            // 2 alone.
            var a = (ShmooDataFlags)1;
            var b = (ShmooDataFlags)2;
            results.SetShmooDataFlags(0, 1, 1, a);
            results.AddShmooDataFlags(0, 1, 1, b);
            Assert.True(results.HasShmooDataFlags(0, 1, 1, a | b));
            results.RemoveShmooDataFlags(0, 1, 1, a);
            Assert.Equal(b, results.GetShmooDataFlags(0, 1, 1));
            results.SetError(0, 3, 0, "timeout");
            Assert.Equal("timeout", results.GetError(0, 3, 0));

            x.NumberOfSteps = 9999;
            y.NumberOfSteps = 1000;
            // With 9999 X steps and 1000 Y steps initialization returns false and leaves the
            // earlier results as they were: same pattern, still 5 X points.
            Assert.False(results.InitializeForNewShmoo(shmoo, "Vih", "Period", 1, new[] { 0 }, "other"));
            Assert.Equal(("pat", 5), (results.PatternName, results.XAxisPoints.Count));
        }

        /// <summary>
        /// Seven steps give 8 points from 0 to the type's default stop. For Vil the step is 6/7 V,
        /// shown as 0.857143 V, and Spec values carry no unit. None disables the axis and leaves
        /// the single point 0.
        /// </summary>
        [Theory]
        [InlineData(ShmooType.None, false, "", 0, "0")]
        [InlineData(ShmooType.Vil, true, "Vil (V), step size: 857.143 mV", 6, "0.857143 V")]
        [InlineData(ShmooType.Vf, true, "Vf (V), step size: 857.143 mV", 6, "0.857143 V")]
        [InlineData(ShmooType.If, true, "If (µA), step size: 18.2857 µA", 128e-6, "18.2857 µA")]
        [InlineData(ShmooType.CompareStrobe, true, "CompareStrobe (ns), step size: 7.143 ns", 50e-9, "7.143 ns")]
        [InlineData(ShmooType.Spec, true, "Spec, step size: 142.85714 m", 1, "0.14285714")]
        public void AxisPoints_FollowTheTypeCategory(ShmooType type, bool enabled, string label, double stop, string secondPoint)
        {
            var shmoo = Shmoo.Create(ElementCreateInfo.ForNew);
            shmoo.XAxis.ShmooType = type;
            shmoo.XAxis.NumberOfSteps = 7;
            var results = ShmooResults.Create(ElementCreateInfo.ForNew);
            Assert.True(results.InitializeForNewShmoo(shmoo, type.ToString(), "", 1, new[] { 0 }, "pat"));
            var points = results.XAxisPoints;
            Assert.Equal((enabled, label), (results.XAxisEnabled, results.XAxisLabel));
            Assert.Equal((enabled ? 8 : 1, 0d, stop), (points.Count, points[0], points[points.Count - 1]));
            // Math.Min picks point 0 when the axis has only that one point.
            Assert.Equal(secondPoint, results.XAxisData.GetDisplayValueOfPoint(Math.Min(1, points.Count - 1)));
        }

        [Fact]
        public void Schema_UpgradesOldFiles()
        {
            var schema = new CompositionHost().CreateInstance<PatternBasedDigitalNamespaceSchema>();
            Assert.Equal(VersionExtensions.Parse("5.3.1f0"), schema.Version);
            Assert.Equal(VersionExtensions.Parse("4.5.0d0"), schema.OldestCompatibleVersion);
            var mutations = schema.Mutations.ToList();
            Assert.Equal(new[] { "4.0.0d0", "4.5.0f0", "4.6.0f0" }.Select(VersionExtensions.Parse), mutations.Select(m => m.Version));

            XNamespace ns = schema.NamespaceName;
            // The p prefix is bound to the schema's namespace, so the namespaced lookups below
            // find these elements; the X-Axis setup has no ShmooType and carries a StepSize.
            var root = XElement.Parse(
                "<Project xmlns:p='http://www.ni.com/PatternBasedDigital'>" +
                "<Envoy><p:SystemInfoDefinition /></Envoy>" +
                "<Envoy><p:Shmoo><p:ShmooAxisSetup Name='X-Axis' StepSize='0.1' /><p:ShmooAxisSetup ShmooType='Spec' /></p:Shmoo></Envoy>" +
                "</Project>");
            foreach (var mutation in mutations)
            {
                // Every mutation changes this document on its first run, adds no element, and
                // finds nothing more to change on a second run.
                Assert.True(mutation.MutateForward(ref root, out var added));
                Assert.Null(added);
                Assert.False(mutation.MutateForward(ref root, out added));
            }

            var axes = root.Descendants(ns + "ShmooAxisSetup").ToList();
            // After all mutations the typeless X axis reads Vih, Spec is kept, each StepSize is
            // gone, and the Envoy holding the system info element has been removed.
            Assert.Equal(new[] { "Vih", "Spec" }, axes.Select(a => (string)a.Attribute("ShmooType")));
            Assert.All(axes, a => Assert.Null(a.Attribute("StepSize")));
            Assert.Single(root.Elements("Envoy"));
            Assert.Empty(root.Descendants(ns + "SystemInfoDefinition"));
        }
    }
}
