/*
 * Checks that the digital, PPMU and power level-set lists of a pin-levels sheet behave alike once
 * the sheet sits in a loaded document. In one user transaction, sets are added, reordered and
 * edited. The test then checks their order, the resolved value of an edited level formula, the
 * saved text and which edits change the serialized state. A small helper finds a level formula of
 * a set by its display name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NationalInstruments.Composition;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    [Collection(FormulaResolverCollection.Name)]
    public class PinLevelsTests
    {
        // The three level-set lists have the same members on different types; dynamic runs the same path on each.
        [Theory]
        [InlineData("Digital", "Vih", "1.8 V", 1.8, "TerminationMode", TerminationMode.Vterm)]
        [InlineData("Ppmu", "If (Current)", "2 mA", 0.002, null, null)]
        [InlineData("Power", "Ic (Current)", "2 mA", 0.002, "Sense", DCPowerMeasurementSense.Remote)]
        public void PinLevelSets_EditedInLoadedDocument_ResolveSaveAndSerializeState(string kind, string levelName, string levelDefinition, double expectedValue, string optionName, object optionValue)
        {
            var definition = PinLevelsDefinition.Create(new ElementCreateInfo(new CompositionHost()));
            var sheet = definition.PinLevelSheet;
            var envoy = new Envoy("Levels.digilevels", definition);
            new FormulaProviderManagementServiceFactory().CreateServiceFor(envoy);
            envoy.RaiseModelLoaded();
            // The cast to object gives the conditional expression one type, since the three list
            // properties have different types; dynamic then binds each later call at run time.
            dynamic sets = kind == "Digital" ? sheet.DigitalPinLevelSetsModel : kind == "Ppmu" ? (object)sheet.PpmuPinLevelSetsModel : sheet.PowerPinLevelSetsModel;

            dynamic first, second, third;
            using (var transaction = envoy.TransactionManager.BeginTransaction("Edit", TransactionPurpose.User))
            {
                first = sets.AddNewPinLevelSet();
                second = sets.AddNewPinLevelSet();
                third = sets.AddNewPinLevelSet();
                // Order trace: after the three adds the list is first, second, third; removing
                // third and inserting it at 0 gives third, first, second; moving first with a null
                // target puts it last, giving the third, second, first checked below.
                sets.RemovePinLevelSet(third);
                sets.InsertPinLevelSet(0, third);
                sets.MoveItem(first, null);
                first.Pin = "clk";
                first.Comment = "clock levels";
                Level(first, levelName).Definition = levelDefinition;
                transaction.Commit();
            }

            IEnumerable<object> order = sets.PinLevelSets;
            Assert.Equal(new object[] { third, second, first }, order);
            Assert.Equal(expectedValue, Level(first, levelName).Value, 12);

            var saved = new MemoryStream();
            sheet.Save(saved);
            string text = Encoding.UTF8.GetString(saved.ToArray());
            Assert.Contains("clock levels", text);
            Assert.Contains(levelDefinition, text);

            string state = sheet.GetSerializedState();
            // The comment is left out of the serialized state, so the state stays equal, while a
            // level definition is part of it.
            first.Comment = "other comment";
            Assert.Equal(state, sheet.GetSerializedState());
            Level(first, levelName).Definition = "0";
            Assert.NotEqual(state, sheet.GetSerializedState());
            if (optionName != null)
            {
                // PPMU rows pass no option; the other rows set a mode or sense property by name
                // through reflection, because that property differs by kind.
                state = sheet.GetSerializedState();
                ((object)first).GetType().GetProperty(optionName).SetValue(first, optionValue);
                Assert.NotEqual(state, sheet.GetSerializedState());
            }

            Assert.Throws<ModelInputValidationException>(() => { first.Pin = "clk out"; });
        }

        private static FormulaReference Level(object pinLevelSet, string displayName)
        {
            // Single throws when no formula, or more than one, has the given display name.
            return ((IPinLevelSet)pinLevelSet).FormulaReferences.Single(x => x.DisplayName == displayName);
        }
    }
}
