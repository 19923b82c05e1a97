// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): writes specification formulas as XML.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using static NationalInstruments.Semiconductor.Specifications.SpecificationsXml;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// Writes formulas as XML: &lt;Specifications&gt; with one &lt;Specification&gt; (symbol, definition) per formula.
    /// </summary>
    public class SpecificationsFileWriter
    {
        /// <summary>
        /// Gets or sets whether only what affects instruments is written (no comments).
        /// </summary>
        public bool InstrumentAffectingSettingsOnly { get; set; }

        /// <summary>
        /// Writes the formulas to <paramref name="stream"/> and leaves it open.
        /// </summary>
        /// <param name="formulas">The formulas.</param>
        /// <param name="specificationsNamespace">The namespace of the formulas' symbols ("" for none).</param>
        /// <param name="stream">The stream to write to.</param>
        public void WriteSpecifications(IEnumerable<Formula> formulas, string specificationsNamespace, Stream stream)
        {
            var root = new XElement(
                "Specifications",
                Attr("namespace", specificationsNamespace),
                formulas.Select(x => new XElement(
                    "Specification",
                    Attr("symbol", x.NamespacedSymbol),
                    FormulaElement("Specification", x, InstrumentAffectingSettingsOnly).Attributes())));
            Write(root, stream);
        }
    }
}
