/*
 * Defines a referenced-file definition for a capture waveform that holds one CaptureWaveformModel
 * child. Each Init creates that child fresh, and CaptureWaveform exposes it. Once the definition
 * is first attached, background edits through its transaction manager are turned off.
 */
using System.Linq;
using System.Xml.Linq;

using NationalInstruments.Core;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Definition for a capture waveform
    /// </summary>
    public class CaptureWaveformDefinition : ReferencedFileDefinition
    {
        public const string ModelDefinitionTypeString = ElementName;

        private const string ElementName = "CaptureWaveformDefinition";

        public override XName XmlElementName => XName.Get(ElementName, "http://www.ni.com/PatternBasedDigital");
        
        /// <summary>
        /// Creates a new <see cref="CaptureWaveformDefinition"/>
        /// </summary>
        [ExportDefinitionFactory(ElementName)]
        [SourceModel.Persistence.XmlParserFactoryMethod(ElementName, "http://www.ni.com/PatternBasedDigital")]
        public static CaptureWaveformDefinition Create(IElementCreateInfo info)
        {
            var result = new CaptureWaveformDefinition();
            result.Init(info);
            return result;
        }

        /// <inheritdoc />
        protected override void Init(IElementCreateInfo info)
        {
            base.Init(info);

            // The child is created standalone and then owned through AddComponent, so
            // factory-built and parser-built instances both get one.
            var captureWaveform = CaptureWaveformModel.Create(ElementCreateInfo.ForNew);
            AddComponent(captureWaveform);
        }

        /// <summary>
        /// Returns null if no CaptureWaveformModel child is present.
        /// </summary>
        public CaptureWaveformModel CaptureWaveform => Components.OfType<CaptureWaveformModel>().FirstOrDefault();

        protected override void OnFirstAttach()
        {
            base.OnFirstAttach();
            // This runs after the base attach, so the setting applies to the attached definition's
            // transaction manager.
            TransactionManager.BackgroundEditsAllowed = false;
        }
    }
}
