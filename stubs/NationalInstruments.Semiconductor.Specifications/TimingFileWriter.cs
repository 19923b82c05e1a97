// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): writes a timing sheet as XML.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using static NationalInstruments.Semiconductor.Specifications.SpecificationsXml;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// Writes a <see cref="FormulaBasedTimingSheet"/> as XML: &lt;TimingSheet&gt; with &lt;TimeSet&gt; and &lt;PinEdge&gt; elements.
    /// </summary>
    public class TimingFileWriter
    {
        /// <summary>
        /// Gets or sets whether only what affects instruments is written (no sheet name, no comments).
        /// </summary>
        public bool InstrumentAffectingSettingsOnly { get; set; }

        /// <summary>
        /// Writes the sheet to <paramref name="stream"/> and leaves it open.
        /// </summary>
        public void WriteTiming(FormulaBasedTimingSheet timingSheet, Stream stream)
        {
            bool all = !InstrumentAffectingSettingsOnly;
            var root = new XElement(
                "TimingSheet",
                Attr("name", timingSheet.Name, all),
                Attr("comment", timingSheet.Comment, all),
                timingSheet.TimeSets.Select(x => new XElement(
                    "TimeSet",
                    Attr("name", x.Name),
                    Attr("comment", x.Comment, all),
                    FormulaElement("Period", x.Period, InstrumentAffectingSettingsOnly))),
                timingSheet.PinEdges.Select(x => new XElement(
                    "PinEdge",
                    Attr("pin", x.Pin),
                    Attr("timeSet", x.TimeSetReference),
                    Attr("edgeMultiplier", x.EdgeMultiplier),
                    Attr("driveFormat", x.DriveFormat),
                    Attr("compareMode", x.CompareMode),
                    Attr("comment", x.Comment, all),
                    FormulaElement("DriveOn", x.DriveOn, InstrumentAffectingSettingsOnly),
                    FormulaElement("DriveData", x.DriveData, InstrumentAffectingSettingsOnly),
                    FormulaElement("DriveReturn", x.DriveReturn, InstrumentAffectingSettingsOnly),
                    FormulaElement("DriveData2", x.DriveData2, InstrumentAffectingSettingsOnly),
                    FormulaElement("DriveReturn2", x.DriveReturn2, InstrumentAffectingSettingsOnly),
                    FormulaElement("DriveOff", x.DriveOff, InstrumentAffectingSettingsOnly),
                    FormulaElement("CompareStrobe", x.CompareStrobe, InstrumentAffectingSettingsOnly),
                    FormulaElement("CompareStrobe2", x.CompareStrobe2, InstrumentAffectingSettingsOnly))));
            Write(root, stream);
        }
    }
}
