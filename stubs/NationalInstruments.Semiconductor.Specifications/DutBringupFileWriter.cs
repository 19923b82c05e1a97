// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): writes a DUT bring-up configuration as XML.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using static NationalInstruments.Semiconductor.Specifications.SpecificationsXml;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// Writes a <see cref="FormulaBasedDutBringupConfiguration"/> as XML: &lt;DutBringup&gt; with its relay, continuity and power-sequence parts.
    /// </summary>
    public class DutBringupFileWriter
    {
        /// <summary>
        /// Writes the configuration to <paramref name="stream"/> and leaves it open.
        /// </summary>
        public void WriteDutBringup(FormulaBasedDutBringupConfiguration configuration, Stream stream)
        {
            var relays = configuration.RelayConfiguration;
            var continuity = configuration.ContinuityTest;
            var root = new XElement(
                "DutBringup",
                Attr("comment", configuration.Comment),
                Attr("dutBringupPatternName", configuration.DutBringupPatternName),
                new XElement(
                    "RelayConfiguration",
                    Attr("name", relays.RelayConfigurationName),
                    Attr("postDelay", relays.PostDelay?.ToString(CultureInfo.InvariantCulture))),
                new XElement(
                    "ContinuityTest",
                    FormulaElement("ApertureTime", continuity.ApertureTime, false),
                    FormulaElement("SettlingTime", continuity.SettlingTime, false),
                    continuity.ContinuityTestItems.Select(x => new XElement(
                        "ContinuityTestItem",
                        Attr("pin", x.Pin),
                        Attr("site", x.Site),
                        FormulaElement("CurrentLevel", x.CurrentLevel, false),
                        FormulaElement("VoltageLimit", x.VoltageLimit, false),
                        FormulaElement("MaxVoltageDrop", x.MaxVoltageDrop, false),
                        FormulaElement("MinVoltageDrop", x.MinVoltageDrop, false)))),
                new XElement(
                    "PowerSequence",
                    configuration.PowerSequence.PowerSequenceItems.Select(x => new XElement(
                        "PowerSequenceItem",
                        Attr("pin", x.Pin),
                        Attr("comment", x.Comment),
                        FormulaElement("PostSourceDelay", x.PostSourceDelay, false)))));
            Write(root, stream);
        }
    }
}
