using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

using static NationalInstruments.SourceModel.Element;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Defines the values used in the system view, e.g. the filter strings, column layouts and sortings of its grids.
    /// </summary>
    [Export(typeof(SystemViewDefinition))]
    [ModelDefinitionType(ModelDefinitionTypeString, ModelDefinitionNamespace.PatternBasedDigital)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class SystemViewDefinition : Definition, INotifyPropertyChanged
    {
        #region static

        /// <summary>
        /// Pairs the type string with the PatternBasedDigital namespace. ModelDefinitionType
        /// returns this single instance.
        /// </summary>
        public static readonly BindingKeyword ModelDefinitionTypeBindingKeyword = new BindingKeyword(ModelDefinitionTypeString, ModelDefinitionNamespace.PatternBasedDigital);

        /// <summary>
        /// The four top-level symbols use fixed names that differ from the property names, so
        /// renaming Filter or its siblings leaves the symbol names unchanged. Each default matches
        /// its field initializer, here string.Empty.
        /// </summary>
        public static readonly PropertySymbol TopLevelFilterStringPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            "TopLevelFilterString",
            obj => obj.Filter,
            (obj, value) => obj.Filter = (string)value,
            PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// Default false, the same as the initial value of _topLevelFilterCaseSensitive.
        /// </summary>
        public static readonly PropertySymbol TopLevelFilterCaseSensitivePropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             "TopLevelFilterCaseSensitive",
             obj => obj.IsMatchCase,
             (obj, value) => obj.IsMatchCase = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Default false, the same as the initial value of _topLevelFilterWholeWordOnly.
        /// </summary>
        public static readonly PropertySymbol TopLevelFilterWholeWordOnlyPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             "TopLevelFilterWholeWordOnly",
             obj => obj.IsMatchWholeWord,
             (obj, value) => obj.IsMatchWholeWord = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// The symbol named TopLevelFilterExpanded reads and writes IsShowConfiguration. Its
        /// default true matches _topLevelFilterExpanded.
        /// </summary>
        public static readonly PropertySymbol TopLevelFilterExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             "TopLevelFilterExpanded",
             obj => obj.IsShowConfiguration,
             (obj, value) => obj.IsShowConfiguration = (bool)value,
             PropertySerializers.BooleanSerializer,
             true);

        /// <summary>
        /// From here on, symbol names come from nameof, so renaming a property renames its symbol
        /// too. String defaults are string.Empty, matching the field.
        /// </summary>
        public static readonly PropertySymbol RelayFilterStringPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(RelayFilterString),
            obj => obj.RelayFilterString,
            (obj, value) => obj.RelayFilterString = (string)value,
            PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// The setter casts to bool, so a value of another type throws. Default false.
        /// </summary>
        public static readonly PropertySymbol RelayFilterCaseSensitivePropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(RelayFilterCaseSensitive),
             obj => obj.RelayFilterCaseSensitive,
             (obj, value) => obj.RelayFilterCaseSensitive = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Whole-word matching is off by default, matching the field initializer.
        /// </summary>
        public static readonly PropertySymbol RelayFilterWholeWordOnlyPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(RelayFilterWholeWordOnly),
             obj => obj.RelayFilterWholeWordOnly,
             (obj, value) => obj.RelayFilterWholeWordOnly = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Sections start expanded: default true, the same as _relaySectionExpanded.
        /// </summary>
        public static readonly PropertySymbol RelaySectionExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(RelaySectionExpanded),
             obj => obj.RelaySectionExpanded,
             (obj, value) => obj.RelaySectionExpanded = (bool)value,
             PropertySerializers.BooleanSerializer,
             true);

        /// <summary>
        /// Filters start collapsed: default false, the same as _relayFilterExpanded.
        /// </summary>
        public static readonly PropertySymbol RelayFilterExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(RelayFilterExpanded),
             obj => obj.RelayFilterExpanded,
             (obj, value) => obj.RelayFilterExpanded = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Same string symbol pattern as the relay filter. Default string.Empty.
        /// </summary>
        public static readonly PropertySymbol DCPowerPinFilterStringPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(DCPowerPinFilterString),
            obj => obj.DCPowerPinFilterString,
            (obj, value) => obj.DCPowerPinFilterString = (string)value,
            PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// Default false, matching _dcPowerPinFilterCaseSensitive.
        /// </summary>
        public static readonly PropertySymbol DCPowerPinFilterCaseSensitivePropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DCPowerPinFilterCaseSensitive),
             obj => obj.DCPowerPinFilterCaseSensitive,
             (obj, value) => obj.DCPowerPinFilterCaseSensitive = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Default false, matching _dcPowerPinFilterWholeWordOnly.
        /// </summary>
        public static readonly PropertySymbol DCPowerPinFilterWholeWordOnlyPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DCPowerPinFilterWholeWordOnly),
             obj => obj.DCPowerPinFilterWholeWordOnly,
             (obj, value) => obj.DCPowerPinFilterWholeWordOnly = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Default true, matching _dcPowerPinSectionExpanded.
        /// </summary>
        public static readonly PropertySymbol DCPowerPinSectionExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DCPowerPinSectionExpanded),
             obj => obj.DCPowerPinSectionExpanded,
             (obj, value) => obj.DCPowerPinSectionExpanded = (bool)value,
             PropertySerializers.BooleanSerializer,
             true);

        /// <summary>
        /// Default false, matching _dcPowerPinFilterExpanded.
        /// </summary>
        public static readonly PropertySymbol DCPowerPinFilterExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DCPowerPinFilterExpanded),
             obj => obj.DCPowerPinFilterExpanded,
             (obj, value) => obj.DCPowerPinFilterExpanded = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Default string.Empty, matching _digitalPinFilterString.
        /// </summary>
        public static readonly PropertySymbol DigitalPinFilterStringPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(DigitalPinFilterString),
            obj => obj.DigitalPinFilterString,
            (obj, value) => obj.DigitalPinFilterString = (string)value,
            PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// Default false, matching _digitalPinFilterCaseSensitive.
        /// </summary>
        public static readonly PropertySymbol DigitalPinFilterCaseSensitivePropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DigitalPinFilterCaseSensitive),
             obj => obj.DigitalPinFilterCaseSensitive,
             (obj, value) => obj.DigitalPinFilterCaseSensitive = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Default false, matching _digitalPinFilterWholeWordOnly.
        /// </summary>
        public static readonly PropertySymbol DigitalPinFilterWholeWordOnlyPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DigitalPinFilterWholeWordOnly),
             obj => obj.DigitalPinFilterWholeWordOnly,
             (obj, value) => obj.DigitalPinFilterWholeWordOnly = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Default true, matching _digitalPinSectionExpanded.
        /// </summary>
        public static readonly PropertySymbol DigitalPinSectionExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DigitalPinSectionExpanded),
             obj => obj.DigitalPinSectionExpanded,
             (obj, value) => obj.DigitalPinSectionExpanded = (bool)value,
             PropertySerializers.BooleanSerializer,
             true);

        /// <summary>
        /// Default false, matching _digitalPinFilterExpanded.
        /// </summary>
        public static readonly PropertySymbol DigitalPinFilterExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DigitalPinFilterExpanded),
             obj => obj.DigitalPinFilterExpanded,
             (obj, value) => obj.DigitalPinFilterExpanded = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Default string.Empty, matching _sequencerFlagFilterString.
        /// </summary>
        public static readonly PropertySymbol SequencerFlagFilterStringPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerFlagFilterString),
            obj => obj.SequencerFlagFilterString,
            (obj, value) => obj.SequencerFlagFilterString = (string)value,
            PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// Default false, matching _sequencerFlagFilterCaseSensitive.
        /// </summary>
        public static readonly PropertySymbol SequencerFlagFilterCaseSensitivePropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerFlagFilterCaseSensitive),
            obj => obj.SequencerFlagFilterCaseSensitive,
            (obj, value) => obj.SequencerFlagFilterCaseSensitive = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// Default false, matching _sequencerFlagFilterWholeWordOnly.
        /// </summary>
        public static readonly PropertySymbol SequencerFlagFilterWholeWordOnlyPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerFlagFilterWholeWordOnly),
            obj => obj.SequencerFlagFilterWholeWordOnly,
            (obj, value) => obj.SequencerFlagFilterWholeWordOnly = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// Default true, matching _sequencerFlagSectionExpanded.
        /// </summary>
        public static readonly PropertySymbol SequencerFlagSectionExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerFlagSectionExpanded),
            obj => obj.SequencerFlagSectionExpanded,
            (obj, value) => obj.SequencerFlagSectionExpanded = (bool)value,
            PropertySerializers.BooleanSerializer,
            true);

        /// <summary>
        /// Default false, matching _sequencerFlagFilterExpanded.
        /// </summary>
        public static readonly PropertySymbol SequencerFlagFilterExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerFlagFilterExpanded),
            obj => obj.SequencerFlagFilterExpanded,
            (obj, value) => obj.SequencerFlagFilterExpanded = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// Default string.Empty, matching _sequencerRegisterFilterString.
        /// </summary>
        public static readonly PropertySymbol SequencerRegisterFilterStringPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerRegisterFilterString),
            obj => obj.SequencerRegisterFilterString,
            (obj, value) => obj.SequencerRegisterFilterString = (string)value,
            PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// Default false, matching _sequencerRegisterFilterCaseSensitive.
        /// </summary>
        public static readonly PropertySymbol SequencerRegisterFilterCaseSensitivePropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerRegisterFilterCaseSensitive),
            obj => obj.SequencerRegisterFilterCaseSensitive,
            (obj, value) => obj.SequencerRegisterFilterCaseSensitive = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// Default false, matching _sequencerRegisterFilterWholeWordOnly.
        /// </summary>
        public static readonly PropertySymbol SequencerRegisterFilterWholeWordOnlyPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerRegisterFilterWholeWordOnly),
            obj => obj.SequencerRegisterFilterWholeWordOnly,
            (obj, value) => obj.SequencerRegisterFilterWholeWordOnly = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// Default true, matching _sequencerRegisterSectionExpanded.
        /// </summary>
        public static readonly PropertySymbol SequencerRegisterSectionExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerRegisterSectionExpanded),
            obj => obj.SequencerRegisterSectionExpanded,
            (obj, value) => obj.SequencerRegisterSectionExpanded = (bool)value,
            PropertySerializers.BooleanSerializer,
            true);

        /// <summary>
        /// Default false, matching _sequencerRegisterFilterExpanded.
        /// </summary>
        public static readonly PropertySymbol SequencerRegisterFilterExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(SequencerRegisterFilterExpanded),
            obj => obj.SequencerRegisterFilterExpanded,
            (obj, value) => obj.SequencerRegisterFilterExpanded = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// Default string.Empty, matching _loadedPatternFilterString.
        /// </summary>
        public static readonly PropertySymbol LoadedPatternFilterStringPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(LoadedPatternFilterString),
            obj => obj.LoadedPatternFilterString,
            (obj, value) => obj.LoadedPatternFilterString = (string)value,
            PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// Default false, matching _loadedPatternFilterCaseSensitive.
        /// </summary>
        public static readonly PropertySymbol LoadedPatternFilterCaseSensitivePropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
            nameof(LoadedPatternFilterCaseSensitive),
            obj => obj.LoadedPatternFilterCaseSensitive,
            (obj, value) => obj.LoadedPatternFilterCaseSensitive = (bool)value,
            PropertySerializers.BooleanSerializer,
            false);

        /// <summary>
        /// Default false, matching _loadedPatternFilterWholeWordOnly.
        /// </summary>
        public static readonly PropertySymbol LoadedPatternFilterWholeWordOnlyPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(LoadedPatternFilterWholeWordOnly),
             obj => obj.LoadedPatternFilterWholeWordOnly,
             (obj, value) => obj.LoadedPatternFilterWholeWordOnly = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Default true, matching _loadedPatternSectionExpanded.
        /// </summary>
        public static readonly PropertySymbol LoadedPatternSectionExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(LoadedPatternSectionExpanded),
             obj => obj.LoadedPatternSectionExpanded,
             (obj, value) => obj.LoadedPatternSectionExpanded = (bool)value,
             PropertySerializers.BooleanSerializer,
             true);

        /// <summary>
        /// Default false, matching _loadedPatternFilterExpanded.
        /// </summary>
        public static readonly PropertySymbol LoadedPatternFilterExpandedPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(LoadedPatternFilterExpanded),
             obj => obj.LoadedPatternFilterExpanded,
             (obj, value) => obj.LoadedPatternFilterExpanded = (bool)value,
             PropertySerializers.BooleanSerializer,
             false);

        /// <summary>
        /// Column layouts go through ColumnInfo's enumerable serializer. The default is an empty
        /// list, like the field, and the property setter copies whatever sequence it receives.
        /// </summary>
        public static readonly PropertySymbol RelayColumnInfoPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(RelayColumnInfo),
             obj => obj.RelayColumnInfo,
             (obj, value) => obj.RelayColumnInfo = (IEnumerable<ColumnInfo>)value,
             ColumnInfo.EnumerableSerializer,
             new List<ColumnInfo>());

        /// <summary>
        /// Sort orders go through ColumnInfo's sort description serializer. The default is an empty
        /// list, like the field.
        /// </summary>
        public static readonly PropertySymbol RelaySortDescriptionsPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(RelaySortDescriptions),
             obj => obj.RelaySortDescriptions,
             (obj, value) => obj.RelaySortDescriptions = (IEnumerable<SortDescription>)value,
             ColumnInfo.SortDescriptionEnumerableSerializer,
             new List<SortDescription>());

        /// <summary>
        /// Same column layout pattern as the relay grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol DCPowerPinColumnInfoPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DCPowerPinColumnInfo),
             obj => obj.DCPowerPinColumnInfo,
             (obj, value) => obj.DCPowerPinColumnInfo = (IEnumerable<ColumnInfo>)value,
             ColumnInfo.EnumerableSerializer,
             new List<ColumnInfo>());

        /// <summary>
        /// Same sort pattern as the relay grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol DCPowerPinSortDescriptionsPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DCPowerPinSortDescriptions),
             obj => obj.DCPowerPinSortDescriptions,
             (obj, value) => obj.DCPowerPinSortDescriptions = (IEnumerable<SortDescription>)value,
             ColumnInfo.SortDescriptionEnumerableSerializer,
             new List<SortDescription>());

        /// <summary>
        /// Column layout for the digital pin grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol DigitalPinColumnInfoPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DigitalPinColumnInfo),
             obj => obj.DigitalPinColumnInfo,
             (obj, value) => obj.DigitalPinColumnInfo = (IEnumerable<ColumnInfo>)value,
             ColumnInfo.EnumerableSerializer,
             new List<ColumnInfo>());

        /// <summary>
        /// Sort order for the digital pin grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol DigitalPinSortDescriptionsPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(DigitalPinSortDescriptions),
             obj => obj.DigitalPinSortDescriptions,
             (obj, value) => obj.DigitalPinSortDescriptions = (IEnumerable<SortDescription>)value,
             ColumnInfo.SortDescriptionEnumerableSerializer,
             new List<SortDescription>());

        /// <summary>
        /// Column layout for the sequencer flag grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol SequencerFlagColumnInfoPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(SequencerFlagColumnInfo),
             obj => obj.SequencerFlagColumnInfo,
             (obj, value) => obj.SequencerFlagColumnInfo = (IEnumerable<ColumnInfo>)value,
             ColumnInfo.EnumerableSerializer,
             new List<ColumnInfo>());

        /// <summary>
        /// Sort order for the sequencer flag grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol SequencerFlagSortDescriptionsPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(SequencerFlagSortDescriptions),
             obj => obj.SequencerFlagSortDescriptions,
             (obj, value) => obj.SequencerFlagSortDescriptions = (IEnumerable<SortDescription>)value,
             ColumnInfo.SortDescriptionEnumerableSerializer,
             new List<SortDescription>());

        /// <summary>
        /// Column layout for the sequencer register grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol SequencerRegisterColumnInfoPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(SequencerRegisterColumnInfo),
             obj => obj.SequencerRegisterColumnInfo,
             (obj, value) => obj.SequencerRegisterColumnInfo = (IEnumerable<ColumnInfo>)value,
             ColumnInfo.EnumerableSerializer,
             new List<ColumnInfo>());

        /// <summary>
        /// Sort order for the sequencer register grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol SequencerRegisterSortDescriptionsPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(SequencerRegisterSortDescriptions),
             obj => obj.SequencerRegisterSortDescriptions,
             (obj, value) => obj.SequencerRegisterSortDescriptions = (IEnumerable<SortDescription>)value,
             ColumnInfo.SortDescriptionEnumerableSerializer,
             new List<SortDescription>());

        /// <summary>
        /// Column layout for the loaded pattern grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol LoadedPatternColumnInfoPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(LoadedPatternColumnInfo),
             obj => obj.LoadedPatternColumnInfo,
             (obj, value) => obj.LoadedPatternColumnInfo = (IEnumerable<ColumnInfo>)value,
             ColumnInfo.EnumerableSerializer,
             new List<ColumnInfo>());

        /// <summary>
        /// Sort order for the loaded pattern grid. The default is an empty list.
        /// </summary>
        public static readonly PropertySymbol LoadedPatternSortDescriptionsPropertySymbol = ExposeStaticProperty<SystemViewDefinition>(
             nameof(LoadedPatternSortDescriptions),
             obj => obj.LoadedPatternSortDescriptions,
             (obj, value) => obj.LoadedPatternSortDescriptions = (IEnumerable<SortDescription>)value,
             ColumnInfo.SortDescriptionEnumerableSerializer,
             new List<SortDescription>());

        /// <summary>
        /// The export attributes, the binding keyword and both factory attributes all use this
        /// string. Changing it changes the key every one of them registers under.
        /// </summary>
        public const string ModelDefinitionTypeString = "SystemViewDefinition";

        /// <summary>
        /// Same text as the type string but kept as a separate constant, so the XML element name
        /// can be changed independently.
        /// </summary>
        private const string ElementName = "SystemViewDefinition";

        /// <summary>
        /// Gets the name of the xml element used to persist this definition.
        /// </summary>
        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, ModelDefinitionNamespace.PatternBasedDigital); }
        }

        /// <summary>
        /// Gets the model definition type of this definition.
        /// </summary>
        public override BindingKeyword ModelDefinitionType
        {
            get { return ModelDefinitionTypeBindingKeyword; }
        }

        /// <summary>
        /// Registered as both the definition factory and the XML parser factory for this type, so
        /// new and parsed definitions are both built here. NonShared creation gives each request
        /// its own instance.
        /// </summary>
        [ExportDefinitionFactory(ModelDefinitionTypeString, ModelDefinitionNamespace.PatternBasedDigital)]
        [XmlParserFactoryMethod(ModelDefinitionTypeString, ModelDefinitionNamespace.PatternBasedDigital)]
        public static SystemViewDefinition Create(IElementCreateInfo info)
        {
            // Init runs on the new object before it is returned.
            var def = new SystemViewDefinition();
            def.Init(info);
            return def;
        }

        #region INotifyProperty Changed

        /// <summary>
        /// Provides implementation of INotifyPropertyChanged.  Must be explicitly invoked 
        /// unlike elements since this is a custom definition.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the property changed event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber leaving between the null
            // check and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// used to prevent undo/redo transactions from being initiated while
        /// opening the source file
        /// </summary>
        protected override void OnSourceFileBackgroundLoadComplete()
        {
            // The base handling runs first. Background edits on this definition's transaction
            // manager are then switched off once the file has finished loading.
            base.OnSourceFileBackgroundLoadComplete();
            TransactionManager.BackgroundEditsAllowed = false;
        }

        /// <summary>
        /// The struct constraint limits this to value types. SequenceEqual compares them with their
        /// own Equals, element by element and in order, so the same two columns in swapped order
        /// count as a change.
        /// </summary>
        private static bool ValueTypeOnlySequenceEqual<T>(IEnumerable<T> left, IEnumerable<T> right)
            where T : struct
        {
            // Two empty sequences are equal, so setting an empty list over an empty one enlists
            // nothing. Neither argument can be null here: the setters pass a fresh list, and the
            // fields start as empty lists.
            return left.SequenceEqual(right);
        }

        #endregion

        #region TopLevel

        /// <summary>
        /// Used to store the Filter XNames search string that the user typed in.  Since
        /// this is the only part of the SystemViewDefinition that isn't stored, this
        /// is stored and saved.
        /// </summary>
        private string _topLevelFilterString = string.Empty;

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        private bool _topLevelFilterCaseSensitive = false;

        /// <summary>
        /// Gets or sets whether or not the filter only filters on whole words.
        /// </summary>
        private bool _topLevelFilterWholeWordOnly = false;

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _topLevelFilterExpanded = true;

        /// <summary>
        /// Gets or sets the Filter that will be used for filtering the data used by the top level
        /// view.  It's a string in case it happens that the source item doesn't currently exist
        /// so that upon reload we can still reference something that used to be there.
        /// </summary>
        public string Filter
        {
            get { return _topLevelFilterString; }
            set
            {
                // Strings are compared by value, so setting the same text again enlists nothing.
                // Null and string.Empty count as different values.
                if (_topLevelFilterString != value)
                {
                    var oldValue = _topLevelFilterString;
                    // The field changes before enlisting, so the new value is visible at once. The
                    // recruiter receives both the old and the new value.
                    _topLevelFilterString = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(Filter),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo write the field directly rather than through the
                            // setter, so restoring a value never enlists a new item.
                            _topLevelFilterString = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the Filter is case sensitive.
        /// </summary>
        public bool IsMatchCase
        {
            get { return _topLevelFilterCaseSensitive; }
            set
            {
                // An unchanged value returns early, so repeated sets add nothing to the
                // transaction.
                if (_topLevelFilterCaseSensitive != value)
                {
                    var oldValue = _topLevelFilterCaseSensitive;
                    _topLevelFilterCaseSensitive = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(IsMatchCase),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly, without enlisting again.
                            _topLevelFilterCaseSensitive = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the Filter is a full-word only filter or not.  If a full 
       /// word filter, the pattern matches from word begin to word end, otherwise fuzzy matching
       /// can occur.
        /// </summary>
        public bool IsMatchWholeWord
        {
            get { return _topLevelFilterWholeWordOnly; }
            set
            {
                // Only a real change is enlisted.
                if (_topLevelFilterWholeWordOnly != value)
                {
                    var oldValue = _topLevelFilterWholeWordOnly;
                    _topLevelFilterWholeWordOnly = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(IsMatchWholeWord),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo bypass the setter, so no new item is recorded.
                            _topLevelFilterWholeWordOnly = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the configuration area is expanded or not.
        /// </summary>
        public bool IsShowConfiguration
        {
            get { return _topLevelFilterExpanded; }
            set
            {
                // An unchanged value returns early with nothing enlisted.
                if (_topLevelFilterExpanded != value)
                {
                    var oldValue = _topLevelFilterExpanded;
                    _topLevelFilterExpanded = value;

                    // The item is enlisted under the property name IsShowConfiguration, not the
                    // symbol name TopLevelFilterExpanded.
                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(IsShowConfiguration),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly, without enlisting again.
                            _topLevelFilterExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        #endregion TopLevel

        #region Relay
        #region Filter

        // The default filter strings are left as an empty string so that by default
        // these columns don't disappear by default.
        /// <summary>
        /// Used to store the Filter search string that the user typed in.  Since
        /// this is the only part of the SystemViewDefinition that isn't stored, this
        /// is stored and saved.
        /// </summary>
        private string _relayFilterString = string.Empty;

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        private bool _relayFilterCaseSensitive = false;

        /// <summary>
        /// Gets or sets whether or not the filter only filters on whole words.
        /// </summary>
        private bool _relayFilterWholeWordOnly = false;

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _relaySectionExpanded = true;

        /// <summary>
        /// Gets or sets the filter that will be used for filtering the data used by the Relay
        /// grid.  It's a string in case it happens that the source item doesn't currently exist
        /// so that upon reload we can still reference something that used to be there.
        /// </summary>
        public string RelayFilterString
        {
            get { return _relayFilterString; }
            set
            {
                // Compared by value: the same text enlists nothing, and null differs from
                // string.Empty.
                if (_relayFilterString != value)
                {
                    var oldValue = _relayFilterString;
                    // The field is updated before the change is enlisted.
                    _relayFilterString = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(RelayFilterString),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo set the field directly, so they record no further
                            // item.
                            _relayFilterString = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        public bool RelayFilterCaseSensitive
        {
            get { return _relayFilterCaseSensitive; }
            set
            {
                // An unchanged value returns early.
                if (_relayFilterCaseSensitive != value)
                {
                    var oldValue = _relayFilterCaseSensitive;
                    _relayFilterCaseSensitive = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(RelayFilterCaseSensitive),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly, without enlisting again.
                            _relayFilterCaseSensitive = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is a full-word only filter or not.  If a full 
        /// word filter, the pattern matches from word begin to word end, otherwise fuzzy matching
        /// can occur.
        /// </summary>
        public bool RelayFilterWholeWordOnly
        {
            get { return _relayFilterWholeWordOnly; }
            set
            {
                // Only a real change is enlisted.
                if (_relayFilterWholeWordOnly != value)
                {
                    var oldValue = _relayFilterWholeWordOnly;
                    _relayFilterWholeWordOnly = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(RelayFilterWholeWordOnly),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo bypass the setter.
                            _relayFilterWholeWordOnly = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the section is expanded or not.
        /// </summary>
        public bool RelaySectionExpanded
        {
            get { return _relaySectionExpanded; }
            set
            {
                // An unchanged value returns early.
                if (_relaySectionExpanded != value)
                {
                    var oldValue = _relaySectionExpanded;
                    _relaySectionExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(RelaySectionExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly, without enlisting again.
                            _relaySectionExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _relayFilterExpanded = false;

        /// <summary>
        /// Gets or sets whether or not the filter is expanded or not.
        /// </summary>
        public bool RelayFilterExpanded
        {
            get { return _relayFilterExpanded; }
            set
            {
                // Only a real change is enlisted.
                if (_relayFilterExpanded != value)
                {
                    var oldValue = _relayFilterExpanded;
                    _relayFilterExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(RelayFilterExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo bypass the setter.
                            _relayFilterExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the column info for the relay grid.
        /// </summary>
        public IEnumerable<ColumnInfo> RelayColumnInfo
        {
            // Returns the stored list itself, typed as IEnumerable. This class only ever replaces
            // the list and never edits it in place.
            get { return _relayColumnInfo; }
            set
            {
                // The incoming sequence is copied once, so later changes to the caller's
                // collection do not reach the stored value. A null value throws
                // ArgumentNullException from the List constructor.
                var newValue = new List<ColumnInfo>(value);
                // Contents equal element by element mean nothing is enlisted, even when the list
                // instance is a different one.
                if (!ValueTypeOnlySequenceEqual(newValue, _relayColumnInfo))
                {
                    // The old list goes to the transaction uncopied. It still holds the earlier
                    // contents because it is never modified after being stored.
                    var oldValue = _relayColumnInfo;
                    _relayColumnInfo = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(RelayColumnInfo),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Undo and redo put the recorded list instance back directly, without
                            // copying or enlisting.
                            _relayColumnInfo = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the sort description for the relay grid.
        /// </summary>
        public IEnumerable<SortDescription> RelaySortDescriptions
        {
            get { return _relaySortDescriptions; }
            set
            {
                // Copied for the same reason as the column info. Null throws.
                var newValue = new List<SortDescription>(value);
                // Same contents in the same order enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _relaySortDescriptions))
                {
                    var oldValue = _relaySortDescriptions;
                    _relaySortDescriptions = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(RelaySortDescriptions),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Restores the recorded list instance directly.
                            _relaySortDescriptions = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        #endregion Filter

        #region Column and Sort Info
        /// <summary>
        /// Models the stored grid configuration
        /// </summary>
        private List<ColumnInfo> _relayColumnInfo = new List<ColumnInfo>();

        /// <summary>
        /// Models the stored grid sortings
        /// </summary>
        private List<SortDescription> _relaySortDescriptions = new List<SortDescription>();
        #endregion Column and Sort Info
        #endregion Relay

        #region DCPowerPin
        #region Filter

        // The default filter strings are left as an empty string so that by default
        // these columns don't disappear by default.
        /// <summary>
        /// Used to store the Filter search string that the user typed in.  Since
        /// this is the only part of the SystemViewDefinition that isn't stored, this
        /// is stored and saved.
        /// </summary>
        private string _dcPowerPinFilterString = string.Empty;

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        private bool _dcPowerPinFilterCaseSensitive = false;

        /// <summary>
        /// Gets or sets whether or not the filter only filters on whole words.
        /// </summary>
        private bool _dcPowerPinFilterWholeWordOnly = false;

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _dcPowerPinSectionExpanded = true;

        /// <summary>
        /// Gets or sets the filter that will be used for filtering the data used by the 
        /// DCPowerPin grid.  It's a string in case it happens that the source item doesn't currently exist
        /// so that upon reload we can still reference something that used to be there.
        /// </summary>
        public string DCPowerPinFilterString
        {
            get { return _dcPowerPinFilterString; }
            set
            {
                // Compared by value: the same text enlists nothing.
                if (_dcPowerPinFilterString != value)
                {
                    var oldValue = _dcPowerPinFilterString;
                    // The field is updated before the change is enlisted.
                    _dcPowerPinFilterString = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DCPowerPinFilterString),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo set the field directly, without enlisting.
                            _dcPowerPinFilterString = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        public bool DCPowerPinFilterCaseSensitive
        {
            get { return _dcPowerPinFilterCaseSensitive; }
            set
            {
                // An unchanged value returns early.
                if (_dcPowerPinFilterCaseSensitive != value)
                {
                    var oldValue = _dcPowerPinFilterCaseSensitive;
                    _dcPowerPinFilterCaseSensitive = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DCPowerPinFilterCaseSensitive),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _dcPowerPinFilterCaseSensitive = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is a full-word only filter or not.  If a full 
        /// word filter, the pattern matches from word begin to word end, otherwise fuzzy matching
        /// can occur.
        /// </summary>
        public bool DCPowerPinFilterWholeWordOnly
        {
            get { return _dcPowerPinFilterWholeWordOnly; }
            set
            {
                // Only a real change is enlisted.
                if (_dcPowerPinFilterWholeWordOnly != value)
                {
                    var oldValue = _dcPowerPinFilterWholeWordOnly;
                    _dcPowerPinFilterWholeWordOnly = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DCPowerPinFilterWholeWordOnly),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _dcPowerPinFilterWholeWordOnly = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the section is expanded or not.
        /// </summary>
        public bool DCPowerPinSectionExpanded
        {
            get { return _dcPowerPinSectionExpanded; }
            set
            {
                // An unchanged value returns early.
                if (_dcPowerPinSectionExpanded != value)
                {
                    var oldValue = _dcPowerPinSectionExpanded;
                    _dcPowerPinSectionExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DCPowerPinSectionExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _dcPowerPinSectionExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _dcPowerPinFilterExpanded = false;

        /// <summary>
        /// Gets or sets whether or not the filter is expanded or not.
        /// </summary>
        public bool DCPowerPinFilterExpanded
        {
            get { return _dcPowerPinFilterExpanded; }
            set
            {
                // Only a real change is enlisted.
                if (_dcPowerPinFilterExpanded != value)
                {
                    var oldValue = _dcPowerPinFilterExpanded;
                    _dcPowerPinFilterExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DCPowerPinFilterExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _dcPowerPinFilterExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the column info for the DCPowerPin grid.
        /// </summary>
        public IEnumerable<ColumnInfo> DCPowerPinColumnInfo
        {
            get { return _dcPowerPinColumnInfo; }
            set
            {
                // A private copy keeps the stored layout separate from the caller's collection.
                // Null throws.
                var newValue = new List<ColumnInfo>(value);
                // Equal contents, compared element by element, enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _dcPowerPinColumnInfo))
                {
                    // The earlier list stays untouched, so it can serve as the undo value as is.
                    var oldValue = _dcPowerPinColumnInfo;
                    _dcPowerPinColumnInfo = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DCPowerPinColumnInfo),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Undo and redo restore the recorded instance without enlisting.
                            _dcPowerPinColumnInfo = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the sort description for the DCPowerPin grid.
        /// </summary>
        public IEnumerable<SortDescription> DCPowerPinSortDescriptions
        {
            get { return _dcPowerPinSortDescriptions; }
            set
            {
                // A private copy of the sort order. Null throws.
                var newValue = new List<SortDescription>(value);
                // The same sorts in the same order enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _dcPowerPinSortDescriptions))
                {
                    var oldValue = _dcPowerPinSortDescriptions;
                    _dcPowerPinSortDescriptions = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DCPowerPinSortDescriptions),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Restores the recorded instance directly.
                            _dcPowerPinSortDescriptions = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        #endregion Filter

        #region Column and Sort Info

        /// <summary>
        /// Models the stored grid configuration
        /// </summary>
        private List<ColumnInfo> _dcPowerPinColumnInfo = new List<ColumnInfo>();

        /// <summary>
        /// Models the stored grid sortings
        /// </summary>
        private List<SortDescription> _dcPowerPinSortDescriptions = new List<SortDescription>();
        #endregion Column and Sort Info
        #endregion DCPowerPin

        #region DigitalPin
        #region Filter

        // The default filter strings are left as an empty string so that by default
        // these columns don't disappear by default.
        /// <summary>
        /// Used to store the Filter search string that the user typed in.  Since
        /// this is the only part of the SystemViewDefinition that isn't stored, this
        /// is stored and saved.
        /// </summary>
        private string _digitalPinFilterString = string.Empty;

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        private bool _digitalPinFilterCaseSensitive = false;

        /// <summary>
        /// Gets or sets whether or not the filter only filters on whole words.
        /// </summary>
        private bool _digitalPinFilterWholeWordOnly = false;

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _digitalPinSectionExpanded = true;

        /// <summary>
        /// Gets or sets the filter that will be used for filtering the data used by the 
        /// DigitalPin grid.  It's a string in case it happens that the source item doesn't currently exist
        /// so that upon reload we can still reference something that used to be there.
        /// </summary>
        public string DigitalPinFilterString
        {
            get { return _digitalPinFilterString; }
            set
            {
                // Compared by value: the same text enlists nothing.
                if (_digitalPinFilterString != value)
                {
                    var oldValue = _digitalPinFilterString;
                    // The field is updated before the change is enlisted.
                    _digitalPinFilterString = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DigitalPinFilterString),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo set the field directly, without enlisting.
                            _digitalPinFilterString = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        public bool DigitalPinFilterCaseSensitive
        {
            get { return _digitalPinFilterCaseSensitive; }
            set
            {
                // An unchanged value returns early.
                if (_digitalPinFilterCaseSensitive != value)
                {
                    var oldValue = _digitalPinFilterCaseSensitive;
                    _digitalPinFilterCaseSensitive = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DigitalPinFilterCaseSensitive),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _digitalPinFilterCaseSensitive = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is a full-word only filter or not.  If a full 
        /// word filter, the pattern matches from word begin to word end, otherwise fuzzy matching
        /// can occur.
        /// </summary>
        public bool DigitalPinFilterWholeWordOnly
        {
            get { return _digitalPinFilterWholeWordOnly; }
            set
            {
                // Only a real change is enlisted.
                if (_digitalPinFilterWholeWordOnly != value)
                {
                    var oldValue = _digitalPinFilterWholeWordOnly;
                    _digitalPinFilterWholeWordOnly = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DigitalPinFilterWholeWordOnly),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _digitalPinFilterWholeWordOnly = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the section is expanded or not.
        /// </summary>
        public bool DigitalPinSectionExpanded
        {
            get { return _digitalPinSectionExpanded; }
            set
            {
                // An unchanged value returns early.
                if (_digitalPinSectionExpanded != value)
                {
                    var oldValue = _digitalPinSectionExpanded;
                    _digitalPinSectionExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DigitalPinSectionExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _digitalPinSectionExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _digitalPinFilterExpanded = false;

        /// <summary>
        /// Gets or sets whether or not the filter is expanded or not.
        /// </summary>
        public bool DigitalPinFilterExpanded
        {
            get { return _digitalPinFilterExpanded; }
            set
            {
                // Only a real change is enlisted.
                if (_digitalPinFilterExpanded != value)
                {
                    var oldValue = _digitalPinFilterExpanded;
                    _digitalPinFilterExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DigitalPinFilterExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _digitalPinFilterExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the column info for the DigitalPin grid.
        /// </summary>
        public IEnumerable<ColumnInfo> DigitalPinColumnInfo
        {
            get { return _digitalPinColumnInfo; }
            set
            {
                // A private copy keeps the stored layout separate from the caller's collection.
                // Null throws.
                var newValue = new List<ColumnInfo>(value);
                // Equal contents, compared element by element, enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _digitalPinColumnInfo))
                {
                    // The earlier list stays untouched, so it can serve as the undo value as is.
                    var oldValue = _digitalPinColumnInfo;
                    _digitalPinColumnInfo = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DigitalPinColumnInfo),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Undo and redo restore the recorded instance without enlisting.
                            _digitalPinColumnInfo = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the sort description for the DigitalPin grid.
        /// </summary>
        public IEnumerable<SortDescription> DigitalPinSortDescriptions
        {
            get { return _digitalPinSortDescriptions; }
            set
            {
                // A private copy of the sort order. Null throws.
                var newValue = new List<SortDescription>(value);
                // The same sorts in the same order enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _digitalPinSortDescriptions))
                {
                    var oldValue = _digitalPinSortDescriptions;
                    _digitalPinSortDescriptions = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(DigitalPinSortDescriptions),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Restores the recorded instance directly.
                            _digitalPinSortDescriptions = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        #endregion Filter

        #region Column and Sort Info

        /// <summary>
        /// Models the stored grid configuration
        /// </summary>
        private List<ColumnInfo> _digitalPinColumnInfo = new List<ColumnInfo>();

        /// <summary>
        /// Models the stored grid sortings
        /// </summary>
        private List<SortDescription> _digitalPinSortDescriptions = new List<SortDescription>();
        #endregion Column and Sort Info
        #endregion DigitalPin

        #region SequencerFlag
        #region Filter

        // The default filter strings are left as an empty string so that by default
        // these columns don't disappear by default.
        /// <summary>
        /// Used to store the Filter search string that the user typed in.  Since
        /// this is the only part of the SystemViewDefinition that isn't stored, this
        /// is stored and saved.
        /// </summary>
        private string _sequencerFlagFilterString = string.Empty;

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        private bool _sequencerFlagFilterCaseSensitive = false;

        /// <summary>
        /// Gets or sets whether or not the filter only filters on whole words.
        /// </summary>
        private bool _sequencerFlagFilterWholeWordOnly = false;

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _sequencerFlagSectionExpanded = true;

        /// <summary>
        /// Gets or sets the filter that will be used for filtering the data used by the 
        /// SequencerFlag grid.  It's a string in case it happens that the source item doesn't currently exist
        /// so that upon reload we can still reference something that used to be there.
        /// </summary>
        public string SequencerFlagFilterString
        {
            get { return _sequencerFlagFilterString; }
            set
            {
                // Compared by value: the same text enlists nothing.
                if (_sequencerFlagFilterString != value)
                {
                    var oldValue = _sequencerFlagFilterString;
                    // The field is updated before the change is enlisted.
                    _sequencerFlagFilterString = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerFlagFilterString),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo set the field directly, without enlisting.
                            _sequencerFlagFilterString = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        public bool SequencerFlagFilterCaseSensitive
        {
            get { return _sequencerFlagFilterCaseSensitive; }
            set
            {
                // An unchanged value returns early.
                if (_sequencerFlagFilterCaseSensitive != value)
                {
                    var oldValue = _sequencerFlagFilterCaseSensitive;
                    _sequencerFlagFilterCaseSensitive = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerFlagFilterCaseSensitive),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _sequencerFlagFilterCaseSensitive = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is a full-word only filter or not.  If a full 
        /// word filter, the pattern matches from word begin to word end, otherwise fuzzy matching
        /// can occur.
        /// </summary>
        public bool SequencerFlagFilterWholeWordOnly
        {
            get { return _sequencerFlagFilterWholeWordOnly; }
            set
            {
                // Only a real change is enlisted.
                if (_sequencerFlagFilterWholeWordOnly != value)
                {
                    var oldValue = _sequencerFlagFilterWholeWordOnly;
                    _sequencerFlagFilterWholeWordOnly = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerFlagFilterWholeWordOnly),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _sequencerFlagFilterWholeWordOnly = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the section is expanded or not.
        /// </summary>
        public bool SequencerFlagSectionExpanded
        {
            get { return _sequencerFlagSectionExpanded; }
            set
            {
                // An unchanged value returns early.
                if (_sequencerFlagSectionExpanded != value)
                {
                    var oldValue = _sequencerFlagSectionExpanded;
                    _sequencerFlagSectionExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerFlagSectionExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _sequencerFlagSectionExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _sequencerFlagFilterExpanded = false;

        /// <summary>
        /// Gets or sets whether or not the filter is expanded or not.
        /// </summary>
        public bool SequencerFlagFilterExpanded
        {
            get { return _sequencerFlagFilterExpanded; }
            set
            {
                // Only a real change is enlisted.
                if (_sequencerFlagFilterExpanded != value)
                {
                    var oldValue = _sequencerFlagFilterExpanded;
                    _sequencerFlagFilterExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerFlagFilterExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _sequencerFlagFilterExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        /// <summary>
        /// Gets or sets the column info for the SequencerFlag grid.
        /// </summary>
        public IEnumerable<ColumnInfo> SequencerFlagColumnInfo
        {
            get { return _sequencerFlagColumnInfo; }
            set
            {
                // A private copy keeps the stored layout separate from the caller's collection.
                // Null throws.
                var newValue = new List<ColumnInfo>(value);
                // Equal contents, compared element by element, enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _sequencerFlagColumnInfo))
                {
                    // The earlier list stays untouched, so it can serve as the undo value as is.
                    var oldValue = _sequencerFlagColumnInfo;
                    _sequencerFlagColumnInfo = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerFlagColumnInfo),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Undo and redo restore the recorded instance without enlisting.
                            _sequencerFlagColumnInfo = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the sort description for the SequencerFlag grid.
        /// </summary>
        public IEnumerable<SortDescription> SequencerFlagSortDescriptions
        {
            get { return _sequencerFlagSortDescriptions; }
            set
            {
                // A private copy of the sort order. Null throws.
                var newValue = new List<SortDescription>(value);
                // The same sorts in the same order enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _sequencerFlagSortDescriptions))
                {
                    var oldValue = _sequencerFlagSortDescriptions;
                    _sequencerFlagSortDescriptions = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerFlagSortDescriptions),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Restores the recorded instance directly.
                            _sequencerFlagSortDescriptions = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        #endregion Filter

        #region Column and Sort Info
        /// <summary>
        /// Models the stored grid configuration
        /// </summary>
        private List<ColumnInfo> _sequencerFlagColumnInfo = new List<ColumnInfo>();

        /// <summary>
        /// Models the stored grid sortings
        /// </summary>
        private List<SortDescription> _sequencerFlagSortDescriptions = new List<SortDescription>();
        #endregion Column and Sort Info
        #endregion SequencerFlag

        #region SequencerRegister
        #region Filter

        // The default filter strings are left as an empty string so that by default
        // these columns don't disappear by default.
        /// <summary>
        /// Used to store the Filter search string that the user typed in.  Since
        /// this is the only part of the SystemViewDefinition that isn't stored, this
        /// is stored and saved.
        /// </summary>
        private string _sequencerRegisterFilterString = string.Empty;

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        private bool _sequencerRegisterFilterCaseSensitive = false;

        /// <summary>
        /// Gets or sets whether or not the filter only filters on whole words.
        /// </summary>
        private bool _sequencerRegisterFilterWholeWordOnly = false;

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _sequencerRegisterSectionExpanded = true;

        /// <summary>
        /// Gets or sets the filter that will be used for filtering the data used by the 
        /// SequencerRegister grid.  It's a string in case it happens that the source item doesn't currently exist
        /// so that upon reload we can still reference something that used to be there.
        /// </summary>
        public string SequencerRegisterFilterString
        {
            get { return _sequencerRegisterFilterString; }
            set
            {
                // Compared by value: the same text enlists nothing.
                if (_sequencerRegisterFilterString != value)
                {
                    var oldValue = _sequencerRegisterFilterString;
                    // The field is updated before the change is enlisted.
                    _sequencerRegisterFilterString = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerRegisterFilterString),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo set the field directly, without enlisting.
                            _sequencerRegisterFilterString = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        public bool SequencerRegisterFilterCaseSensitive
        {
            get { return _sequencerRegisterFilterCaseSensitive; }
            set
            {
                // An unchanged value returns early.
                if (_sequencerRegisterFilterCaseSensitive != value)
                {
                    var oldValue = _sequencerRegisterFilterCaseSensitive;
                    _sequencerRegisterFilterCaseSensitive = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerRegisterFilterCaseSensitive),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _sequencerRegisterFilterCaseSensitive = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is a full-word only filter or not.  If a full 
        /// word filter, the pattern matches from word begin to word end, otherwise fuzzy matching
        /// can occur.
        /// </summary>
        public bool SequencerRegisterFilterWholeWordOnly
        {
            get { return _sequencerRegisterFilterWholeWordOnly; }
            set
            {
                // Only a real change is enlisted.
                if (_sequencerRegisterFilterWholeWordOnly != value)
                {
                    var oldValue = _sequencerRegisterFilterWholeWordOnly;
                    _sequencerRegisterFilterWholeWordOnly = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerRegisterFilterWholeWordOnly),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _sequencerRegisterFilterWholeWordOnly = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the section is expanded or not.
        /// </summary>
        public bool SequencerRegisterSectionExpanded
        {
            get { return _sequencerRegisterSectionExpanded; }
            set
            {
                // An unchanged value returns early.
                if (_sequencerRegisterSectionExpanded != value)
                {
                    var oldValue = _sequencerRegisterSectionExpanded;
                    _sequencerRegisterSectionExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerRegisterSectionExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _sequencerRegisterSectionExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _sequencerRegisterFilterExpanded = false;

        /// <summary>
        /// Gets or sets whether or not the filter is expanded or not.
        /// </summary>
        public bool SequencerRegisterFilterExpanded
        {
            get { return _sequencerRegisterFilterExpanded; }
            set
            {
                // Only a real change is enlisted.
                if (_sequencerRegisterFilterExpanded != value)
                {
                    var oldValue = _sequencerRegisterFilterExpanded;
                    _sequencerRegisterFilterExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerRegisterFilterExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _sequencerRegisterFilterExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        /// <summary>
        /// Gets or sets the column info for the SequencerRegister grid.
        /// </summary>
        public IEnumerable<ColumnInfo> SequencerRegisterColumnInfo
        {
            get { return _sequencerRegisterColumnInfo; }
            set
            {
                // A private copy keeps the stored layout separate from the caller's collection.
                // Null throws.
                var newValue = new List<ColumnInfo>(value);
                // Equal contents, compared element by element, enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _sequencerRegisterColumnInfo))
                {
                    // The earlier list stays untouched, so it can serve as the undo value as is.
                    var oldValue = _sequencerRegisterColumnInfo;
                    _sequencerRegisterColumnInfo = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerRegisterColumnInfo),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Undo and redo restore the recorded instance without enlisting.
                            _sequencerRegisterColumnInfo = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the sort description for the SequencerRegister grid.
        /// </summary>
        public IEnumerable<SortDescription> SequencerRegisterSortDescriptions
        {
            get { return _sequencerRegisterSortDescriptions; }
            set
            {
                // A private copy of the sort order. Null throws.
                var newValue = new List<SortDescription>(value);
                // The same sorts in the same order enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _sequencerRegisterSortDescriptions))
                {
                    var oldValue = _sequencerRegisterSortDescriptions;
                    _sequencerRegisterSortDescriptions = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(SequencerRegisterSortDescriptions),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Restores the recorded instance directly.
                            _sequencerRegisterSortDescriptions = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        #endregion Filter

        #region Column and Sort Info
        /// <summary>
        /// Models the stored grid configuration
        /// </summary>
        private List<ColumnInfo> _sequencerRegisterColumnInfo = new List<ColumnInfo>();

        /// <summary>
        /// Models the stored grid sortings
        /// </summary>
        private List<SortDescription> _sequencerRegisterSortDescriptions = new List<SortDescription>();
        #endregion Column and Sort Info
        #endregion SequencerRegister

        #region LoadedPattern
        #region Filter

        // The default filter strings are left as an empty string so that by default
        // these columns don't disappear by default.
        /// <summary>
        /// Used to store the Filter search string that the user typed in.  Since
        /// this is the only part of the SystemViewDefinition that isn't stored, this
        /// is stored and saved.
        /// </summary>
        private string _loadedPatternFilterString = string.Empty;

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        private bool _loadedPatternFilterCaseSensitive = false;

        /// <summary>
        /// Gets or sets whether or not the filter only filters on whole words.
        /// </summary>
        private bool _loadedPatternFilterWholeWordOnly = false;

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _loadedPatternSectionExpanded = true;

        /// <summary>
        /// Gets or sets the filter that will be used for filtering the data used by the 
        /// LoadedPattern grid.  It's a string in case it happens that the source item doesn't currently exist
        /// so that upon reload we can still reference something that used to be there.
        /// </summary>
        public string LoadedPatternFilterString
        {
            get { return _loadedPatternFilterString; }
            set
            {
                // Compared by value: the same text enlists nothing.
                if (_loadedPatternFilterString != value)
                {
                    var oldValue = _loadedPatternFilterString;
                    // The field is updated before the change is enlisted.
                    _loadedPatternFilterString = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(LoadedPatternFilterString),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Undo and redo set the field directly, without enlisting.
                            _loadedPatternFilterString = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is case sensitive.
        /// </summary>
        public bool LoadedPatternFilterCaseSensitive
        {
            get { return _loadedPatternFilterCaseSensitive; }
            set
            {
                // An unchanged value returns early.
                if (_loadedPatternFilterCaseSensitive != value)
                {
                    var oldValue = _loadedPatternFilterCaseSensitive;
                    _loadedPatternFilterCaseSensitive = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(LoadedPatternFilterCaseSensitive),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _loadedPatternFilterCaseSensitive = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the filter is a full-word only filter or not.  If a full 
        /// word filter, the pattern matches from word begin to word end, otherwise fuzzy matching
        /// can occur.
        /// </summary>
        public bool LoadedPatternFilterWholeWordOnly
        {
            get { return _loadedPatternFilterWholeWordOnly; }
            set
            {
                // Only a real change is enlisted.
                if (_loadedPatternFilterWholeWordOnly != value)
                {
                    var oldValue = _loadedPatternFilterWholeWordOnly;
                    _loadedPatternFilterWholeWordOnly = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(LoadedPatternFilterWholeWordOnly),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _loadedPatternFilterWholeWordOnly = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether or not the section is expanded or not.
        /// </summary>
        public bool LoadedPatternSectionExpanded
        {
            get { return _loadedPatternSectionExpanded; }
            set
            {
                // An unchanged value returns early.
                if (_loadedPatternSectionExpanded != value)
                {
                    var oldValue = _loadedPatternSectionExpanded;
                    _loadedPatternSectionExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(LoadedPatternSectionExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _loadedPatternSectionExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether configuration area is expanded or not.  This parameter is also
        /// used to set the filter's initial page, too.  If true, the filter page will
        /// be made active.  Otherwise, the configuration page us used instead.
        /// </summary>
        private bool _loadedPatternFilterExpanded = false;

        /// <summary>
        /// Gets or sets whether or not the filter is expanded or not.
        /// </summary>
        public bool LoadedPatternFilterExpanded
        {
            get { return _loadedPatternFilterExpanded; }
            set
            {
                // Only a real change is enlisted.
                if (_loadedPatternFilterExpanded != value)
                {
                    var oldValue = _loadedPatternFilterExpanded;
                    _loadedPatternFilterExpanded = value;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(LoadedPatternFilterExpanded),
                        oldValue,
                        value,
                        (c, reason) =>
                        {
                            // Restores the field directly.
                            _loadedPatternFilterExpanded = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        /// <summary>
        /// Gets or sets the column info for the LoadedPattern grid.
        /// </summary>
        public IEnumerable<ColumnInfo> LoadedPatternColumnInfo
        {
            get { return _loadedPatternColumnInfo; }
            set
            {
                // A private copy keeps the stored layout separate from the caller's collection.
                // Null throws.
                var newValue = new List<ColumnInfo>(value);
                // Equal contents, compared element by element, enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _loadedPatternColumnInfo))
                {
                    // The earlier list stays untouched, so it can serve as the undo value as is.
                    var oldValue = _loadedPatternColumnInfo;
                    _loadedPatternColumnInfo = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(LoadedPatternColumnInfo),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Undo and redo restore the recorded instance without enlisting.
                            _loadedPatternColumnInfo = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the sort description for the LoadedPattern grid.
        /// </summary>
        public IEnumerable<SortDescription> LoadedPatternSortDescriptions
        {
            get { return _loadedPatternSortDescriptions; }
            set
            {
                // A private copy of the sort order. Null throws.
                var newValue = new List<SortDescription>(value);
                // The same sorts in the same order enlist nothing.
                if (!ValueTypeOnlySequenceEqual(newValue, _loadedPatternSortDescriptions))
                {
                    var oldValue = _loadedPatternSortDescriptions;
                    _loadedPatternSortDescriptions = newValue;

                    TransactionRecruiter.EnlistPropertyItem(this,
                        nameof(LoadedPatternSortDescriptions),
                        oldValue,
                        newValue,
                        (c, reason) =>
                        {
                            // Restores the recorded instance directly.
                            _loadedPatternSortDescriptions = c;
                        },
                        FlagsObject<TransactionHints>.None);
                }
            }
        }
        #endregion Filter

        #region Column and Sort Info

        /// <summary>
        /// Models the stored grid configuration
        /// </summary>
        private List<ColumnInfo> _loadedPatternColumnInfo = new List<ColumnInfo>();

        /// <summary>
        /// Models the stored grid sortings
        /// </summary>
        private List<SortDescription> _loadedPatternSortDescriptions = new List<SortDescription>();
        #endregion Column and Sort Info
        #endregion LoadedPattern
    }
}
