/*
 * Covers several stored settings. Digital scope settings are tied to the active project and kept
 * in range by their update method. A TDR configuration is edited in place and read back. System
 * view properties are copied between two views only through each property's serializer, and column
 * serializers skip malformed entries.
 */
using System;
using System.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void DigitalScopeSettings_OfTheActiveProject_StoreTheScopeConfiguration()
        {
            var host = new CompositionHost();
            var documentManager = new DocumentManager();
            host.AddExportedValue<IDocumentManager>(documentManager);
            // With no project, and then with the default project active, there are no scope
            // settings; a non-default project yields them, and repeated calls return the same
            // instance.
            Assert.Null(DigitalScopeSettings.GetDigitalScopeSettings(host));
            documentManager.ActiveProject = new Project(host, isDefault: true);
            Assert.Null(DigitalScopeSettings.GetDigitalScopeSettings(host));
            documentManager.ActiveProject = new Project(host);

            var settings = DigitalScopeSettings.GetDigitalScopeSettings(host);
            Assert.Same(settings, DigitalScopeSettings.GetDigitalScopeSettings(host));

            settings.HaltVectorNumber = 40;
            // The update resets the halt vector number set just before: it reads -1 afterwards,
            // not 40.
            settings.UpdateDigitalScopeConfiguration("burst", 12, 3, 64, "pins, clk");
            settings.NumberOfSteps = 100;
            settings.VoltageResolution = 0.01;
            settings.ShowLevelsAtCursors = true;

            Assert.Equal(("burst", "pins, clk", 12L, 3L, 64, -1L), (settings.PatternName, settings.PinItems, settings.StartVectorNumber, settings.CycleOffset, settings.NumberOfCycles, settings.HaltVectorNumber));
            Assert.Equal((100, 0.01, true, false), (settings.NumberOfSteps, settings.VoltageResolution, settings.ShowLevelsAtCursors, settings.AlwaysShowSampledPoints));
            // An invalid pin list throws and leaves the previous list in place.
            Assert.Throws<ModelInputValidationException>(() => settings.PinItems = "clk,2x");
            Assert.Equal("pins, clk", settings.PinItems);
            // An empty pattern name and null pin items do not overwrite the stored pattern and
            // pins.
            settings.UpdateDigitalScopeConfiguration(string.Empty, 0, 0, 1, null);
            Assert.Equal(("burst", "pins, clk"), (settings.PatternName, settings.PinItems));
        }

        /// <summary>
        /// Cycles below one become 1, and cycles past int range clamp, so 3000000000 gives
        /// 2147483647. A negative start is not taken; in that row the 64 cycles are not taken
        /// either, so start and cycles stay at 0 and 1.
        /// </summary>
        [Theory]
        [InlineData(5L, 0L, 5L, 1)]
        [InlineData(5L, 3000000000L, 5L, int.MaxValue)]
        [InlineData(-1L, 64L, 0L, 1)]
        public void UpdateDigitalScopeConfiguration_KeepsCyclesInRangeAndIgnoresNegativeStart(long start, long cycles, long expectedStart, int expectedCycles)
        {
            var settings = new DigitalScopeSettings();
            settings.UpdateDigitalScopeConfiguration("p", start, 2, cycles, "a");
            Assert.Equal((expectedStart, expectedCycles), (settings.StartVectorNumber, settings.NumberOfCycles));
        }

        [Fact]
        public void TdrConfiguration_InitializeEditAndGetBack()
        {
            var initial = new TdrConfiguration();
            initial.AddTdrPinInfo("PXI1Slot2", 0, new UnitAwareNumericValue(1e-9, "s"), true);
            initial.AddTdrPinInfo("PXI1Slot2", 1, new UnitAwareNumericValue(2e-9, "s"), false);
            var tdr = TdrConfigurationWithTransactions.Create(ElementCreateInfo.ForNew);
            // This entry exists before Initialize and is gone afterwards, so Initialize replaces
            // the pin list rather than adding to it.
            tdr.AddTdrPinInfo("Old", 9, new UnitAwareNumericValue(0, "s"), true);

            tdr.Initialize(initial);
            tdr.AddTdrPinInfo("PXI1Slot3", 5, new UnitAwareNumericValue(3e-9, "s"), true);
            // The lookup matches the instrument name regardless of case and takes the channel as
            // text; edits on the returned entry show up in the configuration read back below.
            var pin = tdr.GetTdrPinInfo("pxi1slot2", "1");
            pin.Enabled = true;
            pin.TdrValue = new UnitAwareNumericValue(4e-9, "s");
            tdr.RemoveTdrPinInfo("PXI1Slot2", 0);
            tdr.Comments = "calibrated";

            Assert.Null(tdr.GetTdrPinInfo("Old", "9"));
            Assert.Throws<InvalidOperationException>(() => tdr.RemoveTdrPinInfo("PXI1Slot2", 0));
            var result = tdr.GetTdrConfiguration();
            Assert.Equal("calibrated", result.Comment);
            // The invariant format keeps the 4E-09 text independent of the machine culture; the
            // removed channel-0 entry is absent and the added PXI1Slot3 entry follows the edited
            // one.
            Assert.Equal(
                new[] { "PXI1Slot2/1/4E-09/True", "PXI1Slot3/5/3E-09/True" },
                result.TdrPinInfos.Select(p => FormattableString.Invariant($"{p.Instrument}/{p.Channel}/{p.TdrValue.NumericValueInBaseUnits}/{p.Enabled}")));
        }

        [Fact]
        public void SystemViewDefinition_KeepsFilterSectionAndColumnSettingsThroughItsSerializers()
        {
            var view = SystemViewDefinition.Create(ElementCreateInfo.ForNew);
            view.Filter = "clk";
            view.DigitalPinFilterCaseSensitive = true;
            view.LoadedPatternSectionExpanded = false;
            view.DigitalPinColumnInfo = new[] { new ColumnInfo("Name", 1), new ColumnInfo("Site", 0) };
            var sorting = SystemViewDefinition.RelaySortDescriptionsPropertySymbol;
            // The sort setting is built from text by its own serializer, the same path that later
            // copies it to the second view.
            Assert.True(sorting.Serializer.TryDeserialize("Name:Descending", out object sortDescriptions));
            sorting.SetValue(view, sortDescriptions);

            var copy = SystemViewDefinition.Create(ElementCreateInfo.ForNew);
            foreach (var symbol in new[] { SystemViewDefinition.TopLevelFilterStringPropertySymbol, SystemViewDefinition.DigitalPinFilterCaseSensitivePropertySymbol, SystemViewDefinition.LoadedPatternSectionExpandedPropertySymbol, SystemViewDefinition.DigitalPinColumnInfoPropertySymbol, sorting })
            {
                // Each value goes to text and back before it lands on the copy, so the comparisons
                // below check the serializers as much as the setters.
                Assert.True(symbol.Serializer.TryDeserialize(symbol.Serializer.Serialize(symbol.GetValue(view)), out object value));
                symbol.SetValue(copy, value);
            }

            Assert.Equal(("clk", true, false), (copy.Filter, copy.DigitalPinFilterCaseSensitive, copy.LoadedPatternSectionExpanded));
            // Array equality compares the ColumnInfo items with their Equals, so this passes only
            // if items with the same name and number compare equal.
            Assert.Equal(new[] { new ColumnInfo("Name", 1), new ColumnInfo("Site", 0) }, copy.DigitalPinColumnInfo);
            Assert.Equal("Name:Descending", sorting.Serializer.Serialize(sorting.GetValue(copy)));
        }

        /// <summary>
        /// Deserializing still succeeds with bad entries and drops them. In the first row Site
        /// lacks a number and Pin:x has a non-number. In the second row Name lacks a direction and
        /// Sideways is not one.
        /// </summary>
        [Theory]
        [InlineData(false, "Name:1,Site,Pin:x,Slot:2", "Name:1,Slot:2")]
        [InlineData(true, "Name,Site:Sideways,Pin:Descending", "Pin:Descending")]
        public void ColumnSerializers_DropMalformedEntries(bool sortDescriptions, string text, string expected)
        {
            var serializer = sortDescriptions ? ColumnInfo.SortDescriptionEnumerableSerializer : ColumnInfo.EnumerableSerializer;
            Assert.True(serializer.TryDeserialize(text, out object value));
            Assert.Equal(expected, serializer.Serialize(value));
        }
    }
}
