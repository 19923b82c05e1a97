using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using NationalInstruments.DynamicProperties;
using NationalInstruments.PatternBasedDigital.Model.Resources;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Class defining an axis setup.
    /// </summary>
    public class ShmooAxisSetup : Content
    {
        private const string ElementName = "ShmooAxisSetup";

        /// <summary>
        /// Namespace that all Shmoo Axis Setup xml elements will belong to.
        /// </summary>
        public const string NamespaceName = "http://www.ni.com/PatternBasedDigital";

        /// <inheritdoc/>
        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, NamespaceName); }
        }

        string _name = string.Empty;
        ShmooType _shmooType;
        string _specVariable = string.Empty;
        /// <summary>
        /// One map per instance. Types that map to the same info object share one Start and Stop,
        /// so changing ShmooType changes which Start and Stop are visible.
        /// </summary>
        readonly Dictionary<ShmooType, ShmooTypeCategoryInfo> _shmooTypeToCategoryInfo;
        UnitAwareNumericValue _startValueForLoading;
        UnitAwareNumericValue _stopValueForLoading;
        bool _isParsing;
        int _numberOfSteps = DefaultNumberOfSteps;
        string _timeSets = string.Empty;
        string _pinItems = string.Empty;

        private const int DefaultNumberOfSteps = 100;

        /// <summary>
        ///  Constructor for Shmoo axis setup
        /// </summary>
        public ShmooAxisSetup()
        {
            _shmooTypeToCategoryInfo = new Dictionary<ShmooType, ShmooTypeCategoryInfo>();
            // Vih, Vil, Voh, Vol and Vterm share this single object, so they share one Start and
            // Stop. Vf has its own object even though its range text is the same.
            var vInfo = new ShmooTypeCategoryInfo("V", "0 V", "6 V", 6, null);
            var vfInfo = new ShmooTypeCategoryInfo("V", "0 V", "6 V", null, "G6");
            var ifInfo = new ShmooTypeCategoryInfo("A", "0 uA", "128 uA", null, "G6");
            var secInfo = new ShmooTypeCategoryInfo("s", "0 ns", "50 ns", 12, null);
            var singleNumberInfo = new ShmooTypeCategoryInfo(null, "0", "1", null, "G8");
            var noneInfo = new ShmooTypeCategoryInfo(null, "0", "0", null, null);

            // Every enum member needs a case. A member added without one makes this constructor
            // throw, and then no ShmooAxisSetup can be created.
            foreach (ShmooType type in Enum.GetValues(typeof(ShmooType)))
            {
                switch (type)
                {
                    case ShmooType.None:
                        _shmooTypeToCategoryInfo.Add(type, noneInfo);
                        break;
                    case ShmooType.Vih:
                    case ShmooType.Vil:
                    case ShmooType.Voh:
                    case ShmooType.Vol:
                    case ShmooType.Vterm:
                        _shmooTypeToCategoryInfo.Add(type, vInfo);
                        break;
                    case ShmooType.Vf:
                        _shmooTypeToCategoryInfo.Add(type, vfInfo);
                        break;
                    case ShmooType.If:
                        _shmooTypeToCategoryInfo.Add(type, ifInfo);
                        break;
                    case ShmooType.Period:
                    case ShmooType.DriveOn:
                    case ShmooType.DriveData:
                    case ShmooType.DriveReturn:
                    case ShmooType.DriveData2:
                    case ShmooType.DriveReturn2:
                    case ShmooType.DriveOff:
                    case ShmooType.CompareStrobe:
                    case ShmooType.CompareStrobe2:
                        _shmooTypeToCategoryInfo.Add(type, secInfo);
                        break;
                    case ShmooType.Spec:
                        _shmooTypeToCategoryInfo.Add(type, singleNumberInfo);
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// Helper method to get the ShmooTypeCategoryInfo based on the current ShmooType.
        /// </summary>
        ShmooTypeCategoryInfo ShmooTypeCategoryInfo
        {
            get
            {
                // This lookup follows the current ShmooType, so after a type change Start and Stop
                // are read from the new category.
                return _shmooTypeToCategoryInfo[_shmooType];
            }
        }

        /// <summary>
        /// Create a ShmooAxisSetup
        /// </summary>
        /// <param name="elementCreateInfo">ElementCreateInfo for the ShmooAxisSetup being created</param>
        /// <returns>Returns ShmooAxisSetup element</returns>
        [XmlParserFactoryMethod(ElementName, NamespaceName)]
        public static ShmooAxisSetup Create(IElementCreateInfo elementCreateInfo)
        {
            // Init runs on both paths, so the parse fixup is registered however the instance was
            // created.
            ShmooAxisSetup newAxis = elementCreateInfo.Host != null ? elementCreateInfo.Host.CreateInstance<ShmooAxisSetup>() : new ShmooAxisSetup();
            newAxis.Init(elementCreateInfo);
            return newAxis;
        }


        /// <inheritdoc/>
        protected override void Init(IElementCreateInfo info)
        {
            base.Init(info);

            if (info.ForParse)
            {
                // This must be set before any property is applied from XML, so the Start and Stop
                // symbol setters buffer their values instead of writing to a category.
                _isParsing = true;
                // When the Shmoo Type is Spec or Vf, the specified start and stop values need
                // to be displayed in the UI as a ratio of percentages.  In the example below, the start and stop values
                // are converted to percentages before they are saved and the ShmooType is not specified until further
                // down in the XML.
                //  <ShmooAxisSetup>
                //      <Start nptype="String">15.000000000000002 %</Start>
                //      <Stop nptype="String">176.66666666666669 %</Stop>
                //      <ShmooType nptype="StringEnum">Spec</ShmooType>
                //  </ShmooAxisSetup>
                // This shows how the Start and Stop are order dependent on the Shmoo Type, so they are
                // applied in a post parse fixup.

                info.FixupRegistrar.RegisterPostParseFixup(this, FixupStartStopForShmooTypeOrderDependency);
            }
        }

        private void FixupStartStopForShmooTypeOrderDependency(Element element, IElementServices services)
        {
            // A null buffer means the value was not in the XML, and the category's default stays.
            // Loaded values go straight into the category, so they get no validation, no
            // transaction entry and no base-unit sync.
            if (_startValueForLoading != null)
            {
                ShmooTypeCategoryInfo.Start = _startValueForLoading;
            }
            if (_stopValueForLoading != null)
            {
                ShmooTypeCategoryInfo.Stop = _stopValueForLoading;
            }
            // From here on, the Start and Stop symbol setters go through the validating,
            // transactional properties.
            _isParsing = false;
        }

        /// <summary>
        /// Gets or sets the name of the axis setup.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                if (_name != value)
                {
                    string oldValue = _name;
                    _name = value;
                    // The field is updated before enlisting. The revert callback writes the field
                    // directly, so undo and redo do not enlist again.
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Name",
                        oldValue,
                        value,
                        (c, tr) => { _name = c; },
                        TransactionHints.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the enum value of the ShmooType.
        /// </summary>
        public ShmooType ShmooType
        {
            get
            {
                return _shmooType;
            }

            set
            {
                if (_shmooType != value)
                {
                    ShmooType oldValue = _shmooType;
                    _shmooType = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "ShmooType",
                        oldValue,
                        value,
                        (c, tr) => { _shmooType = c; },
                        TransactionHints.None);
                }
            }
        }

        /// <summary>
        /// Gets or sets the SpecVariable property of this axis setup. If it is a empty string, it means that user will be swept manually instead of changing spec variable.
        /// </summary>
        public string SpecVariable
        {
            get
            {
                return _specVariable;
            }
            set
            {
                if (_specVariable != value)
                {
                    string oldValue = _specVariable;
                    _specVariable = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "SpecVariable",
                        oldValue,
                        value,
                        (c, tr) => { _specVariable = c; },
                        TransactionHints.None);
                }
            }
        }

        /// <summary>
        /// This setter goes through the Name property, so it compares values and enlists a
        /// transaction item.
        /// </summary>
        public static readonly PropertySymbol NamePropertySymbol = ExposeStaticProperty<ShmooAxisSetup>(
            "Name",
            element => element.Name,
            (element, value) => { element.Name = (string)value; },
            PropertySerializers.StringSerializer,
            string.Empty);

        public static readonly PropertySymbol ShmooTypePropertySymbol = ExposeStaticProperty<ShmooAxisSetup>(
            "ShmooType",
            element => element.ShmooType,
            (element, value) => { element.ShmooType = (ShmooType)value; },
            PropertySerializers.CreateEnumSerializer<ShmooType>(),
            ShmooType.None);

        public static readonly PropertySymbol SpecVariablePropertySymbol = ExposeStaticProperty<ShmooAxisSetup>(
            "SpecVariable",
            element => element.SpecVariable,
            (element, value) => { element.SpecVariable = (string)value; },
            PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// Invariant culture keeps the stored text the same on every machine locale. A false result
        /// from TryParse is reported back to the serializer as a failed parse.
        /// </summary>
        static internal readonly IElementPropertySerializer UnitAwareNumericPropertySerializer =
            PropertySerializerHelpers.CreateSerializerForImmutableType<UnitAwareNumericValue>(
                value => value.ToString(CultureInfo.InvariantCulture),
                (string representation, out UnitAwareNumericValue value) =>
                {
                    return UnitAwareNumericValue.TryParse(representation, CultureInfo.InvariantCulture, out value);
                });

        public static readonly PropertySymbol StartPropertySymbol = ExposeStaticProperty<ShmooAxisSetup>(
            "Start",
            element => element.ShmooTypeCategoryInfo.Start,
            (element, value) =>
            {
                // Aside from user use, the Start property is also used by the Shmoo parser
                // to load the serialized value.  The ShmooTypeCategoryInfo.Start conversions
                // are dependent on the ShmooTypeCategoryInfo.ShmooType, which will be deserialized
                // after the Start but before regular post parse fixups.
                // While parsing, the values are buffered until the post parse fixup is done.
                if (element._isParsing)
                {
                    // Buffered because ShmooType is read later in the XML, and the category that
                    // should receive this value is not known yet.
                    element._startValueForLoading = (UnitAwareNumericValue)value;
                }
                else
                {
                    element.Start = (UnitAwareNumericValue)value;
                }
            },
            UnitAwareNumericPropertySerializer,
            null);

        public static readonly PropertySymbol StopPropertySymbol = ExposeStaticProperty<ShmooAxisSetup>(
            "Stop",
            element => element.ShmooTypeCategoryInfo.Stop,
            (element, value) =>
            {
                // Aside from user use, the Stop property is also used by the Shmoo parser
                // to load the serialized value.  The ShmooTypeCategoryInfo.Stop conversions
                // are dependent on the ShmooTypeCategoryInfo.ShmooType, which will be deserialized
                // after the Stop but before regular post parse fixups.
                // While parsing, the values are buffered until the post parse fixup is done.
                if (element._isParsing)
                {
                    // Buffered for the same reason as Start: the owning category depends on a
                    // ShmooType that has not been read yet.
                    element._stopValueForLoading = (UnitAwareNumericValue)value;
                }
                else
                {
                    element.Stop = (UnitAwareNumericValue)value;
                }
            },
            UnitAwareNumericPropertySerializer,
            null);

        private void UpdateBaseUnitsIfNeeded(UnitAwareNumericValue valueToBaseOn)
        {
            string baseUnit = valueToBaseOn.BaseUnit;
            // This keeps Start and Stop in the base unit of the value just assigned. The nested
            // property set does not recurse further, because both units already match when it
            // calls back in.
            if (Start.BaseUnit != baseUnit)
            {
                Start = Start.CreateWithNewBaseUnit(baseUnit);
            }
            if (Stop.BaseUnit != baseUnit)
            {
                Stop = Stop.CreateWithNewBaseUnit(baseUnit);
            }
        }

        /// <summary>
        /// Gets or sets the starting point.
        /// </summary>
        public UnitAwareNumericValue Start
        {
            get
            {
                return ShmooTypeCategoryInfo.Start;
            }

            set
            {
                if (value != ShmooTypeCategoryInfo.Start)
                {
                    // Validation runs before anything changes, so a rejected value leaves both the
                    // category and the transaction untouched.
                    ValidationUtilities.ValidateHasRequiredBaseUnit(value, ShmooTypeCategoryInfo.RequiredBaseUnit);
                    UnitAwareNumericValue oldValue = ShmooTypeCategoryInfo.Start;
                    ShmooTypeCategoryInfo.Start = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Start",
                        oldValue,
                        value,
                        (c, tr) => { ShmooTypeCategoryInfo.Start = c; },
                        TransactionHints.None);
                    // This runs after enlisting, so converting the other bound's unit is recorded
                    // as a separate Start or Stop change.
                    UpdateBaseUnitsIfNeeded(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stopping point.
        /// </summary>
        public UnitAwareNumericValue Stop
        {
            get
            {
                return ShmooTypeCategoryInfo.Stop;
            }

            set
            {
                if (ShmooTypeCategoryInfo.Stop != value)
                {
                    // Same order as Start: validate, assign, enlist, then align the units of the
                    // other bound.
                    ValidationUtilities.ValidateHasRequiredBaseUnit(value, ShmooTypeCategoryInfo.RequiredBaseUnit);
                    UnitAwareNumericValue oldValue = ShmooTypeCategoryInfo.Stop;
                    ShmooTypeCategoryInfo.Stop = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "Stop",
                        oldValue,
                        value,
                        (c, tr) => { ShmooTypeCategoryInfo.Stop = c; },
                        TransactionHints.None);
                    UpdateBaseUnitsIfNeeded(value);
                }
            }
        }

        /// <summary>
        /// Gets the value display precision for the ShmooType.
        /// </summary>
        public int? ValueDisplayPrecision
        {
            get
            {
                return ShmooTypeCategoryInfo.ValueDisplayPrecision;
            }
        }

        /// <summary>
        /// Gets the value display format for the ShmooType.
        /// </summary>
        public string ValueDisplayFormat
        {
            get
            {
                return ShmooTypeCategoryInfo.ValueDisplayFormat;
            }
        }

        /// <summary>
        /// Gets or sets the number of steps.
        /// </summary>
        public int NumberOfSteps
        {
            get
            {
                return _numberOfSteps;
            }

            set
            {
                if (_numberOfSteps != value)
                {
                    int oldValue = _numberOfSteps;
                    _numberOfSteps = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "NumberOfSteps",
                        oldValue,
                        value,
                        (c, tr) => { _numberOfSteps = c; },
                        TransactionHints.None);
                }
            }
        }

        /// <summary>
        /// Unlike NumberOfSteps, this setter writes the field directly, so values applied through
        /// the symbol are not enlisted in a transaction.
        /// </summary>
        public static readonly PropertySymbol NumberOfStepsPropertySymbol = ExposeStaticProperty<ShmooAxisSetup>(
            "NumberOfSteps",
            element => element._numberOfSteps,
            (element, value) => { element._numberOfSteps = (int)value; },
            PropertySerializers.IntegerSerializer,
            DefaultNumberOfSteps);

        /// <summary>
        /// Gets or sets the comma separated list of time sets.
        /// </summary>
        public string TimeSets
        {
            get
            {
                return _timeSets;
            }
            set
            {
                // Validation runs even when the value is unchanged, and it throws before any
                // assignment.
                ValidationUtilities.ValidateCommaSeparatedIdentifiersList(value);
                if (_timeSets != value)
                {
                    string oldValue = _timeSets;
                    _timeSets = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "TimeSets",
                        oldValue,
                        value,
                        (c, tr) => { _timeSets = c; },
                        TransactionHints.None);
                }
            }
        }

        /// <summary>
        /// The field is written directly, so the comma-separated list check in TimeSets is not
        /// applied on this path.
        /// </summary>
        public static readonly PropertySymbol TimeSetsPropertySymbol = ExposeStaticProperty<ShmooAxisSetup>(
            "TimeSets",
            element => element._timeSets,
            (element, value) => { element._timeSets = (string)value; },
            PropertySerializers.StringSerializer,
            string.Empty);

        /// <summary>
        /// Gets or sets the comma separated list of pin names or pin groups.
        /// </summary>
        public string PinItems
        {
            get
            {
                return _pinItems;
            }
            set
            {
                // Validation runs even when the value is unchanged, and it throws before any
                // assignment.
                ValidationUtilities.ValidateCommaSeparatedIdentifiersList(value);
                if (_pinItems != value)
                {
                    string oldValue = _pinItems;
                    _pinItems = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "PinItems",
                        oldValue,
                        value,
                        (c, tr) => { _pinItems = c; },
                        TransactionHints.None);
                }
            }
        }

        /// <summary>
        /// The field is written directly, so the PinItems list check and transaction enlistment are
        /// not applied on this path.
        /// </summary>
        public static readonly PropertySymbol PinItemsPropertySymbol = ExposeStaticProperty<ShmooAxisSetup>(
            "PinItems",
            element => element._pinItems,
            (element, value) => { element._pinItems = (string)value; },
            PropertySerializers.StringSerializer,
            string.Empty);
    }
}
