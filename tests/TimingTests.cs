/*
 * Tests the timing sheet of a loaded timing document and the formula resolver behind its time
 * sets. It covers editing and ordering in transactions and which edge formulas are active. It also
 * covers deferred resolver refresh and the unregistering of formulas when a time set is removed or
 * the model or project closes. Two helpers load a document with a formula provider service and add
 * a time set in a committed transaction.
 */
using System.IO;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    /// <summary>
    /// The tests that use the process-wide <see cref="FormulaManager.Resolver"/> run alone, so that no other test defers or refreshes it meanwhile.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class FormulaResolverCollection
    {
        /// <summary>
        /// Both this file's tests and the pin levels tests name this collection in their Collection
        /// attribute.
        /// </summary>
        public const string Name = "FormulaResolver";
    }

    [Collection(FormulaResolverCollection.Name)]
    public class TimingTests
    {
        [Fact]
        public void TimingSheet_EditedInLoadedDocument_ResolvesSavesAndSerializesState()
        {
            var definition = TimingDefinition.Create(new ElementCreateInfo(new CompositionHost()));
            var sheet = definition.TimingSheet;
            // This time set is defined before the document is loaded, and its period already reads
            // 10 ns right after the load.
            var first = sheet.AddNewTimeSet();
            first.Period.Definition = "10 ns";
            var envoy = new Envoy("Timing.digitiming", definition);
            new FormulaProviderManagementServiceFactory().CreateServiceFor(envoy);
            envoy.RaiseModelLoaded();
            Assert.Equal(10e-9, first.Period.Value, 15);

            int valueChanges = 0;
            // Counting starts after the load, so only raises caused by the edits below are seen.
            sheet.TimeSetFormulaValueChanged += () => valueChanges++;
            TimeSet second, third;
            using (var transaction = envoy.TransactionManager.BeginTransaction("Edit", TransactionPurpose.User))
            {
                second = sheet.AddNewTimeSet();
                // Built from formula-based parts: a set named slow with a 1 µs period, and an edge
                // for pin data in that set.
                third = new TimeSet(new FormulaBasedTimeSet("slow", "1 µs", string.Empty), new FormulaBasedPinEdge("data", "slow", string.Empty));
                sheet.InsertTimeSet(0, third);
                // Order trace: first, second after the adds; inserting third at 0 gives third,
                // first, second; moving first with a null target puts it last, giving third,
                // second, first.
                sheet.MoveItem(first, null);
                second.Name = "fast";
                second.PinItem = "clk";
                second.EdgeMultiplier = EdgeMultiplier.Two;
                second.DriveFormat = DriveFormat.RL;
                second.Comment = "clock";
                second.DriveOn.Definition = "5 ns";
                transaction.Commit();
            }

            Assert.Equal(new[] { third, second, first }, sheet.TimeSets);
            Assert.Equal(10e-9, second.Period.Value, 15);
            Assert.Equal(5e-9, second.DriveOn.Value, 15);
            Assert.Equal(1e-6, third.Period.Value, 15);
            Assert.Equal(3, valueChanges);

            var saved = new MemoryStream();
            sheet.Save(saved);
            string text = System.Text.Encoding.UTF8.GetString(saved.ToArray());
            Assert.Contains("fast", text);
            Assert.Contains("clock", text);
            Assert.Contains("5 ns", text);

            string state = sheet.GetSerializedState();
            // The comment is left out of the serialized state while the drive format is part of
            // it.
            second.Comment = "other comment";
            Assert.Equal(state, sheet.GetSerializedState());
            second.DriveFormat = DriveFormat.NR;
            Assert.NotEqual(state, sheet.GetSerializedState());

            Assert.Throws<ModelInputValidationException>(() => second.Name = "9 bad");
            // A formula that can't be parsed doesn't throw; it records an error and its value
            // becomes NaN.
            second.DriveOff.Definition = "ten ns";
            Assert.NotNull(second.DriveOff.Error);
            Assert.True(double.IsNaN(second.DriveOff.Value));
        }

        /// <summary>
        /// Canonical order is Drive On, Drive Data, Drive Return, Drive Data2, Drive Return2, Drive
        /// Off, Compare Strobe, Compare Strobe2. NR has no return edge while RL and SBC add one.
        /// Multiplier Two adds a second data and strobe edge, plus a second return with SBC.
        /// </summary>
        [Theory]
        [InlineData(EdgeMultiplier.One, DriveFormat.NR, "Drive On,Drive Data,Drive Off,Compare Strobe")]
        [InlineData(EdgeMultiplier.One, DriveFormat.RL, "Drive On,Drive Data,Drive Return,Drive Off,Compare Strobe")]
        [InlineData(EdgeMultiplier.Two, DriveFormat.NR, "Drive On,Drive Data,Drive Data2,Drive Off,Compare Strobe,Compare Strobe2")]
        [InlineData(EdgeMultiplier.Two, DriveFormat.SBC, "Drive On,Drive Data,Drive Return,Drive Data2,Drive Return2,Drive Off,Compare Strobe,Compare Strobe2")]
        public void FormulasOfActiveEdges_FollowEdgeMultiplierAndDriveFormat(EdgeMultiplier edgeMultiplier, DriveFormat driveFormat, string expected)
        {
            // A bare sheet outside any document is enough, since only the list of active formulas
            // is read.
            var timeSet = new TimingSheet().AddNewTimeSet();
            timeSet.EdgeMultiplier = edgeMultiplier;
            timeSet.DriveFormat = driveFormat;

            Assert.Equal(expected, string.Join(",", timeSet.FormulasOfActiveEdgesInCanonicalOrder.Select(x => x.DisplayName)));
        }

        [Fact]
        public void AutoDeferFormulaResolverRefresh_HoldsRefreshUntilOutermostScopeEnds()
        {
            var envoy = LoadTimingDocument(out var sheet);
            var timeSet = AddTimeSet(envoy, sheet);

            // The inner scope ends before the commit, yet the period is still dirty afterwards:
            // the refresh waits for the outermost scope, the transaction wrapper, and the value
            // resolves only once that ends.
            using (var transaction = new BeginTransactionAndCommitWithAutoDeferFormulaResolverRefresh(sheet, "Edit", TransactionPurpose.User))
            {
                using (new AutoDeferFormulaResolverRefresh())
                {
                    timeSet.Period.Definition = "20 ns";
                }

                Assert.True(timeSet.Period.IsDirty);
                transaction.Commit();
            }

            Assert.False(timeSet.Period.IsDirty);
            Assert.Equal(20e-9, timeSet.Period.Value, 15);
        }

        [Fact]
        public void RemoveTimeSet_InTransaction_UnregistersItsFormulas()
        {
            var envoy = LoadTimingDocument(out var sheet);
            var timeSet = AddTimeSet(envoy, sheet);
            // Set outside any transaction; the final 10 ns value shows it was resolved while the
            // time set was still registered.
            timeSet.Period.Definition = "10 ns";

            using (var transaction = envoy.TransactionManager.BeginTransaction("Remove", TransactionPurpose.User))
            {
                sheet.RemoveTimeSet(timeSet);
                transaction.Commit();
            }

            // After removal the new definition only marks the formula dirty; the value stays 10 ns
            // because nothing refreshes it any more.
            timeSet.Period.Definition = "30 ns";
            Assert.True(timeSet.Period.IsDirty);
            Assert.Equal(10e-9, timeSet.Period.Value, 15);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ClosingModelOrProject_UnregistersAllFormulas(bool projectClose)
        {
            var envoy = LoadTimingDocument(out var sheet);
            var timeSet = AddTimeSet(envoy, sheet);
            timeSet.Period.Definition = "10 ns";

            // Either event unregisters the formulas, checked the same way as after removal.
            if (projectClose)
            {
                envoy.RaiseProjectClose();
            }
            else
            {
                envoy.RaiseModelClosing();
            }

            timeSet.Period.Definition = "30 ns";
            Assert.True(timeSet.Period.IsDirty);
            Assert.Equal(10e-9, timeSet.Period.Value, 15);
        }

        private static Envoy LoadTimingDocument(out TimingSheet sheet)
        {
            var definition = TimingDefinition.Create(new ElementCreateInfo(new CompositionHost()));
            sheet = definition.TimingSheet;
            var envoy = new Envoy("Timing.digitiming", definition);
            new FormulaProviderManagementServiceFactory().CreateServiceFor(envoy);
            // Same setup as the first test: the formula service is attached to the envoy before
            // the model-loaded event is raised.
            envoy.RaiseModelLoaded();
            return envoy;
        }

        private static TimeSet AddTimeSet(Envoy envoy, TimingSheet sheet)
        {
            using (var transaction = envoy.TransactionManager.BeginTransaction("Add", TransactionPurpose.User))
            {
                // Returning inside the using still disposes the transaction, after it has been
                // committed.
                var timeSet = sheet.AddNewTimeSet();
                transaction.Commit();
                return timeSet;
            }
        }
    }
}
