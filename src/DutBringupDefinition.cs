namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;
    using NationalInstruments.Core;
    using NationalInstruments.SourceModel;
    using NationalInstruments.SourceModel.Persistence;

    /// <summary>
    /// Definition of a DUT bringup file, holding a <see cref="DutBringupModel"/>.
    /// </summary>
    public class DutBringupDefinition : ReferencedFileDefinition
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DutBringupDefinition"/> class.
        /// </summary>
        public DutBringupDefinition() // for MEF
        {
        }
        #endregion

        #region Element Overrides
        /// <inheritdoc/>
        [ExportDefinitionFactory(ElementName, NiPbdNamespace.Element)]
        [XmlParserFactoryMethod(ElementName, NiPbdNamespace.Element)]
        [StaticBindingKeywords(FormulaProviderManagementService.FormulaProviderOwnerBindingKeyword)]
        public static DutBringupDefinition Create(IElementCreateInfo info)
        {
            // Create is the only factory; the attributes on it register it for parsing and for
            // definition creation under the element name in the NiPbdNamespace element namespace.
            var definition = new DutBringupDefinition();
            definition.Init(info);
            return definition;
        }

        /// <inheritdoc/>
        protected override void Init(IElementCreateInfo info)
        {
            // Base initialization runs before the model is added, so the definition is set up when
            // its child is attached.
            base.Init(info);
            // Each definition set up through Init gets exactly one DutBringupModel; the property
            // below returns the first one, or null if none is present.
            AddComponent(DutBringupModel.Create(info));
        }

        #endregion

        #region Public
        /// <summary>
        /// Gets Dut Bringup Model from definition.
        /// </summary>
        /// <returns>Dut Bringup Model.</returns>
        public DutBringupModel DutBringupModel
        {
            get { return this.Components.OfType<DutBringupModel>().FirstOrDefault(); }
        }

        /// <inheritdoc/>
        protected override void OnFirstAttach()
        {
            base.OnFirstAttach();

            // We do not allow concurrent edits on the definition since the IO can create new ReferenceElements
            // at (almost) any time and an ongoing background edit would not know about them.
            TransactionManager.BackgroundEditsAllowed = false;
        }
        #endregion

        /// <inheritdoc/>
        public override XName XmlElementName => XName.Get(ElementName, NiPbdNamespace.Element);

        /// <inheritdoc/>
        public override BindingKeyword ModelDefinitionType => ModelDefinitionTypeBindingKeyword;

        /// <summary>
        /// Gets a BindingKeyword reflecting this definition type.
        /// </summary>
        public static readonly BindingKeyword ModelDefinitionTypeBindingKeyword = new BindingKeyword(ModelDefinitionTypeString, NiPbdNamespace.Element);

        /// <summary>
        /// String constant of the definition type.
        /// </summary>
        public const string ModelDefinitionTypeString = ElementName;

        /// <summary>
        /// This one name is the XML element name, the model definition type string and the binding
        /// keyword name, so changing it changes all three together.
        /// </summary>
        private const string ElementName = "DutBringupDefinition";
    }
}
