using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using System.Xml.Linq;
using NationalInstruments.Composition;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    [ParsableNamespaceSchema(ParsableNamespaceName, CurrentVersion)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class PatternBasedDigitalNamespaceSchema : NamespaceSchema, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// This is used by the attribute, NamespaceName and XmlNamespace alike. Changing it changes
        /// the namespace identity written into files.
        /// </summary>
        public const string ParsableNamespaceName = "http://www.ni.com/PatternBasedDigital";
        
        /// <summary>Version of this parsable namespace. To update this, you must:
        /// <para>1) Update this version property to the new version.</para>
        /// <para>2) Create and export a new PatternBasedDigitalXXXMutation class.</para>
        /// </summary>
        public const string CurrentVersion = "5.3.1f0";  

        private IXmlMutation[] _mutations;

        [Import] internal ICompositionHost Host { get; set; }
        
        public PatternBasedDigitalNamespaceSchema() : base(Assembly.GetExecutingAssembly())
        {
            // Parsed from CurrentVersion so the attribute and the Version property cannot
            // disagree.
            Version = VersionExtensions.Parse(CurrentVersion);
            // This is set independently of CurrentVersion. Bumping CurrentVersion does not move
            // this lower bound.
            OldestCompatibleVersion = VersionExtensions.Parse("4.5.0d0");
        }

        public override string NamespaceName => ParsableNamespaceName;

        public override string FeatureSetName => "Digital Pattern Editor";

        /// <summary>
        /// All IXmlMutation derived classes are enumerated here. This object must be created in
        /// an OnImportsSatisfied call to prevent a possible stack overflow.
        /// </summary>
        public override IEnumerable<IXmlMutation> Mutations => _mutations;

        public void OnImportsSatisfied()
        {
            // Mutations returns null until this runs. A new mutation added for a version bump
            // belongs in this array.
            _mutations = new IXmlMutation[]
            {
                new ShmooTypeDefaultValueChangeMutation(),
                new ShmooTypeRemoveStepSizeMutation(),
                new RemoveSystemInfoDefinitionSingletonFromProjectMutation()
            };
        }        

        public static readonly XNamespace XmlNamespace = XNamespace.Get(ParsableNamespaceName);
    }
}
