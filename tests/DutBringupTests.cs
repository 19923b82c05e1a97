using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.PatternBasedDigital.Model;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using Xunit;

namespace NationalInstruments.PatternBasedDigital.Model.Tests
{
    [Collection(FormulaResolverCollection.Name)]
    public class DutBringupTests
    {
        private static UnitAwareNumericValue Value(string text) => UnitAwareNumericValue.Parse(text, CultureInfo.InvariantCulture);

        [Fact]
        public void DutBringup_EditedAsTheHostDoes_ResolvesFormulasAndSavesTheConfiguration()
        {
            var definition = DutBringupDefinition.Create(ElementCreateInfo.ForNew);
            var envoy = new Envoy("Bringup", definition);
            new FormulaProviderManagementServiceFactory().CreateServiceFor(envoy);
            envoy.RaiseModelLoaded();
            var model = definition.DutBringupModel;
            var continuity = model.ContinuityModel;
            var sequence = model.PowerSequenceModel;

            ContinuityItemModel vdd, io, dropped;
            PowerSequenceItemModel first, second, third;
            var transaction = envoy.TransactionManager.BeginTransaction("edit", TransactionPurpose.User);
            model.Name = "Bringup";
            model.Comment = "first bring-up";
            model.DutBringupPatternName = "bringup_pattern";
            model.RelayConfigurationModel.RelayConfigurationName = "ConnectAll";
            model.RelayConfigurationModel.RelayConfigurationDelay = Value("10 ms");
            continuity.ApertureTime = Value("20 µs");
            var tooLong = Assert.Throws<ModelInputValidationException>(() => continuity.SettlingTime = Value("6 s"));
            Assert.Equal("The settling time 6 s exceeds the maximum settling time of 5 s.", tooLong.Message);
            continuity.SettlingTime = Value("1 ms");
            vdd = continuity.AddNewItem();
            dropped = continuity.AddNewItem();
            io = continuity.AddNewItem();
            continuity.RemoveItem(dropped);
            continuity.MoveItem(io, vdd);
            vdd.PinItem = "VDD";
            vdd.SitesAsString = "-1";
            vdd.CurrentLevel.Definition = "5 µA";
            io.PinItem = "IO0";
            io.SitesAsString = "0, 2";
            first = sequence.AddNewPowerSequenceItem();
            second = sequence.AddNewPowerSequenceItem();
            third = sequence.AddPowerSequenceItem(new FormulaBasedPowerSequenceItemConfiguration("VCC", "1 ms", "core"));
            sequence.RemovePowerSequenceItem(second);
            sequence.InsertPowerSequenceItem(0, second);
            sequence.MoveItem(first, null);
            first.PinItem = "VDD";
            first.PostSourceDelay.Definition = "2 ms";
            sequence.RemovePowerSequenceItem(second);
            transaction.Commit();
            transaction.Dispose();

            Assert.Equal(new[] { io, vdd }, continuity.ContinuityItems);
            Assert.Equal(new[] { 0, 2 }, io.Sites);
            Assert.Equal("System", vdd.SitesAsString);
            vdd.SitesAsString = vdd.SitesAsString;
            Assert.Equal(5e-6, vdd.CurrentLevel.Value, 12);
            Assert.Equal(new[] { third, first }, sequence.PowerSequenceItems);
            Assert.Equal(0.002, first.PostSourceDelay.Value, 12);
            Assert.Equal(0.001, third.PostSourceDelay.Value, 12);

            io.UpdateVoltageDrops(new Dictionary<string, UnitAwareNumericValue> { ["site0/IO0"] = Value("0.4 V") });
            Assert.Equal(0.4, io.ChannelNameToVoltageDrops["site0/IO0"].NumericValueInBaseUnits, 12);
            io.VoltageDropMax.Definition = "0.8 V";
            Assert.Empty(io.ChannelNameToVoltageDrops);
            io.UpdateVoltageDrops(new Dictionary<string, UnitAwareNumericValue> { ["site2/IO0"] = Value("0.3 V") });
            io.SitesAsString = "All Sites";
            Assert.Empty(io.ChannelNameToVoltageDrops);
            Assert.Empty(io.Sites);

            var stream = new MemoryStream();
            model.Save(stream);
            Assert.True(stream.CanRead);
            stream.Position = 0;
            var saved = XDocument.Load(stream).Root;
            Assert.Equal("first bring-up", (string)saved.Attribute("comment"));
            Assert.Equal("bringup_pattern", (string)saved.Attribute("dutBringupPatternName"));
            Assert.Equal("ConnectAll", (string)saved.Element("RelayConfiguration").Attribute("name"));
            Assert.Equal(0.01, Value((string)saved.Element("RelayConfiguration").Attribute("postDelay")).NumericValueInBaseUnits, 12);
            var savedContinuity = saved.Element("ContinuityTest");
            Assert.Equal(20e-6, Value((string)savedContinuity.Element("ApertureTime").Attribute("definition")).NumericValueInBaseUnits, 12);
            Assert.Equal(1e-3, Value((string)savedContinuity.Element("SettlingTime").Attribute("definition")).NumericValueInBaseUnits, 12);
            Assert.Equal(
                new[] { "IO0||0.8 V", "VDD|-1|5 µA" },
                savedContinuity.Elements("ContinuityTestItem").Select(x => (string)x.Attribute("pin") + "|" + (string)x.Attribute("site") + "|"
                    + (string)(x.Attribute("pin").Value == "IO0" ? x.Element("MaxVoltageDrop") : x.Element("CurrentLevel")).Attribute("definition")));
            Assert.Equal(
                new[] { "VCC|core|1 ms", "VDD||2 ms" },
                saved.Element("PowerSequence").Elements("PowerSequenceItem").Select(x => (string)x.Attribute("pin") + "|" + (string)x.Attribute("comment") + "|"
                    + (string)x.Element("PostSourceDelay").Attribute("definition")));
        }

        [Theory]
        [InlineData("RelayDelay", "-1 ms", false)]
        [InlineData("RelayDelay", "1 V", false)]
        [InlineData("RelayDelay", "0 ms", true)]
        [InlineData("ApertureTime", "0 s", false)]
        [InlineData("ApertureTime", "5 mV", false)]
        [InlineData("SettlingTime", "-1 µs", false)]
        [InlineData("SettlingTime", "2 A", false)]
        [InlineData("SettlingTime", "5 s", true)]
        [InlineData("VoltageDrop", "0.4 A", false)]
        [InlineData("PowerPin", "1VDD", false)]
        [InlineData("Sites", "0, x", false)]
        public void DutBringup_EnteredValue_IsRejectedUnlessValid(string field, string text, bool valid)
        {
            var model = DutBringupDefinition.Create(ElementCreateInfo.ForNew).DutBringupModel;
            var item = model.ContinuityModel.AddNewItem();
            var step = model.PowerSequenceModel.AddNewPowerSequenceItem();
            Func<object> read;
            Action write;
            switch (field)
            {
                case "RelayDelay":
                    read = () => model.RelayConfigurationModel.RelayConfigurationDelay;
                    write = () => model.RelayConfigurationModel.RelayConfigurationDelay = Value(text);
                    break;
                case "ApertureTime":
                    read = () => model.ContinuityModel.ApertureTime;
                    write = () => model.ContinuityModel.ApertureTime = Value(text);
                    break;
                case "SettlingTime":
                    read = () => model.ContinuityModel.SettlingTime;
                    write = () => model.ContinuityModel.SettlingTime = Value(text);
                    break;
                case "VoltageDrop":
                    read = () => item.ChannelNameToVoltageDrops.Values.SingleOrDefault();
                    write = () => item.UpdateVoltageDrops(new Dictionary<string, UnitAwareNumericValue> { ["IO0"] = Value(text) });
                    break;
                case "PowerPin":
                    read = () => step.PinItem;
                    write = () => step.PinItem = text;
                    break;
                default:
                    read = () => item.SitesAsString;
                    write = () => item.SitesAsString = text;
                    break;
            }

            var before = read();
            var error = Record.Exception(write);

            if (valid)
            {
                Assert.Null(error);
                Assert.Equal(Value(text), read());
            }
            else
            {
                Assert.IsType(field == "Sites" ? typeof(ArgumentException) : typeof(ModelInputValidationException), error);
                Assert.Equal(before, read());
            }
        }

        [Fact]
        public void PinMapExtensions_OnLoadedPinMap_FindGroupsHoldingTheName()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, @"<PinMap xmlns=""http://www.ni.com/TestStand/SemiconductorModule/PinMap.xsd"">
  <Pins><DUTPin name=""A"" /><DUTPin name=""B"" /></Pins>
  <PinGroups>
    <PinGroup name=""Digital""><PinReference pin=""A"" /><PinReference pin=""B"" /></PinGroup>
    <PinGroup name=""Bus""><PinReference pin=""B"" /></PinGroup>
    <PinGroup name=""All""><PinReference pin=""Digital"" /></PinGroup>
  </PinGroups>
  <Relays><SiteRelay name=""R1"" /><SystemRelay name=""R2"" /></Relays>
  <RelayGroups>
    <RelayGroup name=""SiteRelays""><RelayReference relay=""R1"" /></RelayGroup>
    <RelayGroup name=""AllRelays""><RelayReference relay=""R1"" /><RelayReference relay=""R2"" /></RelayGroup>
  </RelayGroups>
</PinMap>");
                var pinMap = new PinMapLoader().LoadPinMap(path);

                Assert.Equal(new[] { "Digital", "All" }, pinMap.GetPinGroupsContainingPin("A"));
                Assert.Equal(new[] { "AllRelays" }, pinMap.GetRelayGroupsContainingRelay("R2"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
