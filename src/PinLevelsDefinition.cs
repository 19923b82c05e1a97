using System.Linq;
using System.Xml.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// File definition that holds one PinLevelSheetModel as its component, added by Init.
    /// </summary>
    public class PinLevelsDefinition : ReferencedFileDefinition
    {
        /// <summary>
        /// Type name for the pin levels.
        /// </summary>
        public const string ModelDefinitionTypeString = "PinLevelsDefinition";

        /// <summary>
        /// Element name for the pin levels.
        /// </summary>
        private const string ElementName = "PinLevelsDefinition";

        /// <summary>
        /// XML namespace for the pin levels.
        /// </summary>
        private const string XmlNamespace = PatternBasedDigitalNamespaceSchema.ParsableNamespaceName;

        /// <inheritdoc />
        public override XName XmlElementName
        {
            // Built from the same constants as the XmlParserFactoryMethod attribute on Create, so
            // this name and the one registered for parsing stay the same.
            get { return XName.Get(ElementName, XmlNamespace); }
        }

        /// <summary>
        /// A static method that <see cref="SourceModel"/> uses to create
        /// a <see cref="PinLevelsDefinition"/> element. This method creates
        /// its own settings and passes them to <see cref="Init"/>.
        /// </summary>
        /// <param name="info">The element create info.</param>
        /// <returns>A pin levels definition.</returns>
        [ExportDefinitionFactory(ModelDefinitionTypeString)]
        [XmlParserFactoryMethod(ElementName, XmlNamespace)]
        [StaticBindingKeywords(FormulaProviderManagementService.FormulaProviderOwnerBindingKeyword)]
        public static PinLevelsDefinition Create(IElementCreateInfo info)
        {
            var def = new PinLevelsDefinition();
            def.Init(info);
            return def;
        }

        /// <inheritdoc />
        protected override void Init(IElementCreateInfo info)
        {
            base.Init(info);

            // Every instance gets a new sheet here, including ones made through Create for
            // parsing. PinLevelSheet returns the first such component, or null if there is none.
            var pinLevelSheetModel = PinLevelSheetModel.Create(ElementCreateInfo.ForNew);
            AddComponent(pinLevelSheetModel);
        }

        /// <summary>
        /// Gets the PinLevelSheetModel.
        /// </summary>
        public PinLevelSheetModel PinLevelSheet
        {
            get
            {
                return Components.OfType<PinLevelSheetModel>().FirstOrDefault();
            }
        }

        /// <inheritdoc/>
        protected override void OnFirstAttach()
        {
            base.OnFirstAttach();
            // From the first attach on, the transaction manager does not allow background edits.
            TransactionManager.BackgroundEditsAllowed = false;
        }
    }
}
