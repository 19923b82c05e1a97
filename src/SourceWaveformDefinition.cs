using System.Linq;
using System.Xml.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Definition of source waveform, separated from the corresponding
    /// source waveform model to allow just putting the definition in
    /// a separate file as an option for storing source waveform data.
    /// </summary>
    public class SourceWaveformDefinition : ReferencedFileDefinition
    {
        /// <summary>
        /// Gets the XML element name to round trip this class.
        /// </summary>
        public override XName XmlElementName
        {
            // Must pair the same name and namespace as the XmlParserFactoryMethod on Create, or
            // saved definitions will not parse back into this class.
            get { return XName.Get(ElementName, DigitalDataModels.SourceNamespace); }
        }

        /// <summary>
        /// Creates a new instance of a <see cref="SourceWaveformDefinition"/>.
        /// </summary>
        /// <param name="info">The create information.</param>
        /// <returns>The new instance.</returns>
        [ExportDefinitionFactory(ElementName)]
        [XmlParserFactoryMethod(ElementName, DigitalDataModels.SourceNamespace)]
        public static SourceWaveformDefinition Create(IElementCreateInfo info)
        {
            var retVal = new SourceWaveformDefinition();
            retVal.Init(info);
            return retVal;
        }

        /// <inheritdoc />
        protected override void Init(IElementCreateInfo info)
        {
            base.Init(info);

            // Create a SourceWaveformModel because data operations requires this to be available.
            var sourceWaveformModel = SourceWaveformModel.Create(ElementCreateInfo.ForNew);
            AddComponent(sourceWaveformModel);
        }

        /// <summary>
        /// Gets the waveform model.
        /// </summary>
        public SourceWaveformModel SourceWaveform
        {
            get
            {
                // Init always adds one model, so this is null only if that component was later
                // removed; if several are present, the first is used.
                return Components.OfType<SourceWaveformModel>().FirstOrDefault();
            }
        }

        /// <inheritdoc />
        protected override void OnFirstAttach()
        {
            base.OnFirstAttach();

            // Set after the base call so that nothing done in base.OnFirstAttach can leave
            // background edits allowed; from first attach on, this definition's transaction
            // manager does not accept background edits.
            TransactionManager.BackgroundEditsAllowed = false;
        }

        /// <summary>
        /// The model definition type string for a source waveform.
        /// </summary>
        public const string ModelDefinitionTypeString = "SourceWaveformDefinition";

        /// <summary>
        /// The name of source waveform definition xml element.
        /// </summary>
        private const string ElementName = "SourceWaveformDefinition";
    }
}
