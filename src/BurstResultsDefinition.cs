/*
 * Defines the model definition that owns a single BurstResults component, plus helpers to add and
 * reach a shared, project-wide instance through an envoy named BurstResults. Each Init builds a
 * fresh BurstResults child, whether the definition comes from the factory or from the XML parser.
 * Generation leaves that child out, so its contents are rebuilt rather than saved.
 * GetSharedBurstResults goes through GetSharedEnvoy and the envoy's reference definition to reach
 * that child.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

using NationalInstruments.Core;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    public class BurstResultsDefinition : Definition, INotifyPropertyChanged
    {
        /// <summary>
        /// The public type string is the same text as the XML element name, so the binding keyword
        /// and the persisted element share one identifier.
        /// </summary>
        public const string ModelDefinitionTypeString = ElementName;

        public static readonly BindingKeyword ModelDefinitionTypeBindingKeyword = new BindingKeyword(ModelDefinitionTypeString, "http://www.ni.com/PatternBasedDigital");

        private const string ElementName = "BurstResultsDefinition";
        private const string EnvoyName = "BurstResults";

        public override XName XmlElementName => XName.Get(ElementName, "http://www.ni.com/PatternBasedDigital");

        public override BindingKeyword ModelDefinitionType => ModelDefinitionTypeBindingKeyword;

        [ExportDefinitionFactory(ElementName, "http://www.ni.com/PatternBasedDigital")]
        [SourceModel.Persistence.XmlParserFactoryMethod(ElementName, "http://www.ni.com/PatternBasedDigital")]
        public static BurstResultsDefinition Create(IElementCreateInfo info)
        {
            var result = new BurstResultsDefinition();
            result.Init(info);
            return result;
        }

        protected override void Init(IElementCreateInfo info)
        {
            base.Init(info);
            // The child is created standalone and then owned through AddComponent, so every
            // instance starts with exactly one BurstResults.
            var burstResults = BurstResults.Create(ElementCreateInfo.ForNew);
            this.AddComponent(burstResults);
        }

        public override IEnumerable<Element> ComponentsForGenerate(SourceModel.Persistence.ElementGenerationOptions options)
        {
            // Filtering here keeps the BurstResults child out of the saved XML; on reload, Init
            // adds a new empty one instead.
            return base.ComponentsForGenerate(options).Where(element => !(element is BurstResults));
        }

        /// <summary>
        /// Gets the BurstResults child component of this definition.
        /// </summary>
        public BurstResults BurstResults
        {
            // Returns null when no BurstResults child is present; Init adds one.
            get { return Components.OfType<BurstResults>().FirstOrDefault(); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null dereference.
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Adds a shared envoy with this definition to the provided projecct.
        /// </summary>
        public static void CreateShared(SourceModel.Envoys.Project project)
        {
            SingletonDefinitionUtilities.CreateSharedSingletonDefinition(
                project,
                BurstResultsDefinition.ModelDefinitionTypeBindingKeyword,
                EnvoyName);
        }

        /// <summary>
        /// Gets the shared envoy
        /// </summary>
        public static SourceModel.Envoys.Envoy GetSharedEnvoy(Composition.ICompositionHost host)
        {
            return SingletonDefinitionUtilities.GetSharedSingletonEnvoy(
                host,
                EnvoyName);
        }

        /// <summary>
        /// Gets the Burst Results component from the shared definition.
        /// </summary>
        public static BurstResults GetSharedBurstResults(Composition.ICompositionHost host)
        {
            // The cast and member access expect an existing shared envoy whose reference
            // definition is a BurstResultsDefinition, such as the one CreateShared adds.
            return ((BurstResultsDefinition)GetSharedEnvoy(host).ReferenceDefinition).BurstResults;
        }

        protected override void OnFirstAttach()
        {
            base.OnFirstAttach();
            // This is set after the base attach, so once attached, this definition's transaction
            // manager does not allow background edits.
            TransactionManager.BackgroundEditsAllowed = false;
        }
    }
}
