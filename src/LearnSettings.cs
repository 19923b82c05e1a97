using System.Xml.Linq;
using NationalInstruments.Core;
using NationalInstruments.Composition;
using NationalInstruments.DynamicProperties;
using NationalInstruments.PatternBasedDigital.Model.Compiler.Definitions;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Learn tool settings.
    /// </summary>
    public class LearnSettings : UserSetting
    {
        /// <summary>
        /// Name of the IUserSetting this element exposes.
        /// </summary>
        public const string ElementName = "Learn";

        /// <summary>
        /// Backing field for ReplaceWith property symbol.
        /// </summary>
        private LearnReplaceWith _replaceWith;

        /// <summary>
        /// Backing field for ConflictResolution.
        /// </summary>
        private LearnConflictResolution _conflictResolution;

        /// <summary>
        /// Backing field for WhichPinStates property.
        /// </summary>
        private LearnWhichPinStates _whichPinStates;

        /// <summary>
        /// IUserSetting XML element name
        /// </summary>
        public override XName XmlElementName => XName.Get(ElementName, PatternBasedDigitalNamespaceConstants.Namespace);

        /// <summary>
        /// Factory Method for LearnSettings which is shared by both loading as well as
        /// creating new instance of the element.
        /// </summary>
        /// <param name="elementCreateInfo">IElementCreateInfo contains information for loading/creating the element.</param>
        /// <returns>Newly created (or parsed) substitute.</returns>
        [XmlParserFactoryMethod(ElementName, PatternBasedDigitalNamespaceConstants.Namespace)]
        public static LearnSettings Create(IElementCreateInfo elementCreateInfo)
        {
            // This one path serves both loading and fresh creation. Init applies elementCreateInfo
            // after the parameterless constructor has run.
            var setting = new LearnSettings();
            setting.Init(elementCreateInfo);
            return setting;
        }

        /// <summary>
        /// Backing filed for VectorCommentPrefix property.
        /// </summary>
        private string _vectorCommentPrefix = "Learned";

        /// <summary>
        /// Initializes a new instance of the <see cref="LearnSettings"/> class.
        /// </summary>
        public LearnSettings()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LearnSettings"/> class.
        /// </summary>
        /// <param name="project">Project element</param>
        public LearnSettings(Project project)
            : base(project)
        {
        }

        /// <summary>
        /// Gets Learn user settings
        /// </summary>
        /// <param name="host">Composition host</param>
        /// <returns>LearnSettings</returns>
        public static LearnSettings GetLearnSettings(ICompositionHost host)
        {
            var project = host.GetSharedExportedValue<IDocumentManager>().ActiveProject;
            LearnSettings learnSettings = null;
            // Returns null when there is no active project or the active project is the default
            // one, so callers must handle null.
            if (project != null && !project.IsDefault)
            {
                // The "as" cast also yields null when the setting stored under this name is not a
                // LearnSettings. In that case a new instance replaces it.
                learnSettings = project.GetUserSetting(ElementName) as LearnSettings;
                if (learnSettings == null)
                {
                    // The new instance is stored on the project so later calls return this same
                    // object rather than a fresh one with default values.
                    learnSettings = new LearnSettings(project);
                    project.SetUserSetting(learnSettings);
                }
            }

            return learnSettings;
        }

        /// <summary>
        /// Gets or sets the learn option when the source is File CSV and the vector header already exists in the file.
        /// </summary>
        /// <returns>Learn option selected by the user.</returns>
        public LearnReplaceWith ReplaceWith
        {
            get
            {
                return _replaceWith;
            }

            set
            {
                // Equal values return early, so a no-op assignment enlists nothing into the
                // transaction.
                if (_replaceWith != value)
                {
                    var oldItem = _replaceWith;
                    // The field is set before enlisting. The callback writes the field directly
                    // instead of going through this setter, so applying an undo or redo does not
                    // enlist another item.
                    _replaceWith = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(ReplaceWith),
                        oldItem,
                        value,
                        (c, _) => { _replaceWith = c; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the learn option when the driver has sent a request to learn while a previous learn operation is active.
        /// </summary>
        /// <returns>Learn option selected by the user.</returns>
        public LearnConflictResolution ConflictResolution
        {
            get
            {
                return _conflictResolution;
            }

            set
            {
                // This follows the same compare, assign and enlist pattern as ReplaceWith, and its
                // callback likewise bypasses the setter.
                if (_conflictResolution != value)
                {
                    var oldItem = _conflictResolution;
                    _conflictResolution = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(ConflictResolution),
                        oldItem,
                        value,
                        (c, _) => { _conflictResolution = c; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the learn option which shows which pin states need to be learned
        /// </summary>
        /// <returns>Learn option selected by the user.</returns>
        public LearnWhichPinStates WhichPinStates
        {
            get
            {
                return _whichPinStates;
            }

            set
            {
                // This follows the same compare, assign and enlist pattern as ReplaceWith, and its
                // callback likewise bypasses the setter.
                if (_whichPinStates != value)
                {
                    var oldItem = _whichPinStates;
                    _whichPinStates = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(WhichPinStates),
                        oldItem,
                        value,
                        (c, _) => { _whichPinStates = c; });
                }
            }
        }

        /// <summary>
        /// Gets or sets the vector comment prefix.
        /// </summary>
        /// <returns>Vector comment prefix.</returns>
        public string VectorCommentPrefix
        {
            get
            {
                // "Learned" is both the field's initial value and the default given to
                // VectorCommentPrefixPropertySymbol. Changing one without the other makes a new
                // instance differ from the declared default.
                return _vectorCommentPrefix;
            }

            set
            {
                // The != operator on strings compares contents, so assigning an equal string
                // enlists nothing.
                if (_vectorCommentPrefix != value)
                {
                    var oldItem = _vectorCommentPrefix;
                    _vectorCommentPrefix = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(VectorCommentPrefix),
                        oldItem,
                        value,
                        (c, _) => { _vectorCommentPrefix = c; });
                }
            }
        }

        /// <summary>
        /// Backing field for ReplaceWithPropertySymbol.
        /// </summary>
        public static readonly PropertySymbol ReplaceWithPropertySymbol = ExposeStaticProperty(
            nameof(ReplaceWith),
            (LearnSettings obj) => obj.ReplaceWith,
            (obj, value) => obj.ReplaceWith = (LearnReplaceWith)value,
            PropertySerializers.CreateEnumSerializer<LearnReplaceWith>(),
            LearnReplaceWith.ActualFromHRAM);

        /// <summary>
        /// Backing field for ConflictResolutionPropertySymbol.
        /// </summary>
        public static readonly PropertySymbol ConflictResolutionPropertySymbol =
            ExposeStaticProperty(
                nameof(ConflictResolution),
                (LearnSettings obj) => obj.ConflictResolution,
                (obj, value) => obj.ConflictResolution = (LearnConflictResolution)value,
                PropertySerializers.CreateEnumSerializer<LearnConflictResolution>(),
                LearnConflictResolution.Stop);

        /// <summary>
        /// Backing field for <see cref="WhichPinStates"/> PropertySymbol
        /// </summary>
        public static readonly PropertySymbol WhichPinStatesPropertySymbol =
            ExposeStaticProperty(
                nameof(WhichPinStates),
                (LearnSettings obj) => obj.WhichPinStates,
                (obj, value) => obj.WhichPinStates = (LearnWhichPinStates)value,
                PropertySerializers.CreateEnumSerializer<LearnWhichPinStates>(),
                LearnWhichPinStates.All);

        /// <summary>
        /// Backing field for the VectorCommentPrefix PropertySymbol
        /// </summary>
        public static readonly PropertySymbol VectorCommentPrefixPropertySymbol = ExposeStaticProperty(
            nameof(VectorCommentPrefix),
            (LearnSettings obj) => obj.VectorCommentPrefix,
            (obj, value) => obj.VectorCommentPrefix = (string)value,
            PropertySerializers.StringSerializer,
            "Learned");
    }
}
