// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): writes a pin levels sheet as XML.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using static NationalInstruments.Semiconductor.Specifications.SpecificationsXml;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// Writes a <see cref="FormulaBasedPinLevelsSheet"/> as XML: &lt;PinLevelsSheet&gt; with digital, PPMU and power level sets.
    /// </summary>
    public class PinLevelsFileWriter
    {
        /// <summary>
        /// Gets or sets whether only what affects instruments is written (no sheet name, no comments).
        /// </summary>
        public bool InstrumentAffectingSettingsOnly { get; set; }

        /// <summary>
        /// Writes the sheet to <paramref name="stream"/> and leaves it open.
        /// </summary>
        public void WritePinLevels(FormulaBasedPinLevelsSheet pinLevelsSheet, Stream stream)
        {
            bool all = !InstrumentAffectingSettingsOnly;
            bool only = InstrumentAffectingSettingsOnly;
            var root = new XElement(
                "PinLevelsSheet",
                Attr("name", pinLevelsSheet.Name, all),
                Attr("comment", pinLevelsSheet.Comment, all),
                pinLevelsSheet.DigitalPinLevelSets.Select(x => new XElement(
                    "DigitalPinLevelSet",
                    Attr("pin", x.Pin),
                    Attr("terminationMode", x.TerminationMode),
                    Attr("comment", x.Comment, all),
                    FormulaElement("Vih", x.Vih, only),
                    FormulaElement("Vil", x.Vil, only),
                    FormulaElement("Voh", x.Voh, only),
                    FormulaElement("Vol", x.Vol, only),
                    FormulaElement("Vterm", x.Vterm, only),
                    FormulaElement("Vcom", x.Vcom, only),
                    FormulaElement("Iol", x.Iol, only),
                    FormulaElement("Ioh", x.Ioh, only))),
                pinLevelsSheet.PpmuPinLevelSets.Select(x => new XElement(
                    "PpmuPinLevelSet",
                    Attr("pin", x.Pin),
                    Attr("comment", x.Comment, all),
                    FormulaElement("Vf", x.Vf, only),
                    FormulaElement("If", x.If, only),
                    FormulaElement("Vch", x.Vch, only),
                    FormulaElement("Vcl", x.Vcl, only),
                    FormulaElement("IRange", x.IRange, only))),
                pinLevelsSheet.PowerPinLevelSets.Select(x => new XElement(
                    "PowerPinLevelSet",
                    Attr("pin", x.Pin),
                    Attr("sense", x.Sense),
                    Attr("comment", x.Comment, all),
                    FormulaElement("Vf", x.Vf, only),
                    FormulaElement("Ic", x.Ic, only),
                    FormulaElement("If", x.If, only),
                    FormulaElement("Vc", x.Vc, only),
                    FormulaElement("IRange", x.IRange, only),
                    FormulaElement("VRange", x.VRange, only))));
            Write(root, stream);
        }
    }
}
