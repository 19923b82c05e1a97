// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the XML helpers the sheet writers share.
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// Builds the plain XML the file writers write, and writes it to a stream that stays open.
    /// </summary>
    internal static class SpecificationsXml
    {
        /// <summary>
        /// Returns an attribute, or null (nothing) when <paramref name="include"/> is false.
        /// </summary>
        public static XAttribute Attr(string name, object value, bool include = true)
        {
            return include ? new XAttribute(name, value == null ? string.Empty : string.Format(CultureInfo.InvariantCulture, "{0}", value)) : null;
        }

        /// <summary>
        /// Returns an element holding a formula's definition, and its comment unless only instrument-affecting settings are written.
        /// </summary>
        public static XElement FormulaElement(string name, Formula formula, bool instrumentAffectingSettingsOnly)
        {
            return new XElement(
                name,
                Attr("definition", formula.Definition),
                Attr("comment", formula.Comment, !instrumentAffectingSettingsOnly && !string.IsNullOrEmpty(formula.Comment)));
        }

        /// <summary>
        /// Writes <paramref name="root"/> as an XML document (UTF-8, no byte order mark) at the stream's position and leaves the stream open.
        /// </summary>
        public static void Write(XElement root, Stream stream)
        {
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                new XDocument(root).Save(writer);
            }
        }
    }
}
