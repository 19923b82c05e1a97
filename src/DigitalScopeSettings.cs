using NationalInstruments.Composition;
using System.Xml.Linq;
using NationalInstruments.Core;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.Shell;
using NationalInstruments.DynamicProperties;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Provides access to the digital scope settings, saves/restores the data.
    /// </summary>
    public class DigitalScopeSettings : UserSetting
    {
        #region  Create Methods

        /// <summary>
        /// This name and the namespace below are used both for the parser factory and for the user
        /// setting lookup key. Changing either one would prevent previously saved settings from
        /// being found or parsed.
        /// </summary>
        public const string ElementName = "DigitalScope";

        private const string NamespaceUri = "http://www.ni.com/PatternBasedDigital";

        /// <inheritdoc cref="Element.XmlElementName" />
        public override XName XmlElementName => XName.Get(ElementName, NamespaceUri);

        /// <summary>
        /// Creates a new instance of DigitalScopeSettings as part of defining a class that
        /// maps to an element of this name in an Xml document.
        /// </summary>
        [XmlParserFactoryMethod(ElementName, NamespaceUri)]
        public static DigitalScopeSettings Create(IElementCreateInfo elementCreateInfo)
        {
            var digitalScopeSettings = new DigitalScopeSettings();
            // Init must run before the instance is handed back to the parser.
            digitalScopeSettings.Init(elementCreateInfo);
            return digitalScopeSettings;
        }

        #endregion  // Create Methods

        #region Fields

        /// <summary>
        /// Each field default here must match the default given to its property symbol: empty
        /// strings, -1, 1, 300, 0.025, 0 and false.
        /// </summary>
        private string _patternName = string.Empty;

        private string _pinItems = string.Empty;

        /// <summary>
        /// -1 means no halt vector.
        /// </summary>
        private long _haltVectorNumber = -1;

        private int _numberOfCycles = 1;

        /// <summary>
        /// This value is persisted under the name "NumberOfSamples", not "NumberOfSteps". Changing
        /// that name would stop existing saved values from being read back.
        /// </summary>
        private int _numberOfSteps = 300;

        private double _voltageResolution = 0.025;

        private long _startVectorNumber;

        private long _cycleOffset;

        private bool _alwaysShowSampledPoints = false;

        private bool _showLevelsAtCursors = false;

        private bool _showExpectedWaveformsOnTop = false;

        #endregion

        /// <summary>
        /// Creates a new instance of DigitalScopeSettings.
        /// </summary>
        public DigitalScopeSettings()
        {
        }

        /// <summary>
        /// Creates a new instance of DigitalScopeSettings for the given project.
        /// </summary>
        /// <param name="project">The project that owns the settings.</param>
        public DigitalScopeSettings(Project project)
            : base(project)
        {
        }

        #region Property Symbols

        /// <summary>
        /// Represents the symbol for the PatternName property.
        /// </summary>
        public static readonly PropertySymbol PatternNamePropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("PatternName",
                obj => obj.PatternName,
                (obj, value) => obj.PatternName = (string)value,
                PropertySerializers.StringSerializer,
                string.Empty);

        /// <summary>
        /// Represents the symbol for the PinItems property.
        /// </summary>
        public static readonly PropertySymbol PinItemsPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("PinItems",
                obj => obj.PinItems,
                (obj, value) => obj.PinItems = (string)value,
                PropertySerializers.StringSerializer,
                string.Empty);

        /// <summary>
        /// Represents the symbol for the StartVectorNumber property.
        /// </summary>
        public static readonly PropertySymbol
            StartVectorNumberPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("StartVectorNumber",
                obj => obj.StartVectorNumber,
                (obj, value) => obj.StartVectorNumber = (long)value,
                PropertySerializers.LongSerializer,
                0L);

        /// <summary>
        /// Represents the symbol for the HaltVectorNumber property.
        /// </summary>
        public static readonly PropertySymbol
            HaltVectorNumberPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("HaltVectorNumber",
                obj => obj.HaltVectorNumber,
                (obj, value) => obj.HaltVectorNumber = (long)value,
                PropertySerializers.LongSerializer,
                -1L);

        /// <summary>
        /// Represents the symbol for the CycleOffset property.
        /// </summary>
        public static readonly PropertySymbol CycleOffsetPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("CycleOffset",
                obj => obj.CycleOffset,
                (obj, value) => obj.CycleOffset = (long)value,
                PropertySerializers.LongSerializer,
                0L);

        /// <summary>
        /// Represents the symbol for the NumberOfCycles property.
        /// </summary>
        public static readonly PropertySymbol
            NumberOfCyclesPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("NumberOfCycles",
                obj => obj.NumberOfCycles,
                (obj, value) => obj.NumberOfCycles = (int)value,
                PropertySerializers.IntegerSerializer,
                1);

        /// <summary>
        /// Represents the symbol for the NumberOfSteps property.
        /// </summary>
        public static readonly PropertySymbol NumberOfStepsPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("NumberOfSamples",
                obj => obj.NumberOfSteps,
                (obj, value) => obj.NumberOfSteps = (int)value,
                PropertySerializers.IntegerSerializer,
                300);

        /// <summary>
        /// Represents the symbol for the VoltageResolution property.
        /// </summary>
        public static readonly PropertySymbol
            VoltageResolutionPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("VoltageResolution",
                obj => obj.VoltageResolution,
                (obj, value) => obj.VoltageResolution = (double)value,
                PropertySerializers.DoubleSerializer,
                0.025);

        /// <summary>
        /// Represents the symbol for the AlwaysShowSampledPoints property.
        /// </summary>
        public static readonly PropertySymbol
            AlwaysShowSampledPointsPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("AlwaysShowSampledPoints",
                obj => obj.AlwaysShowSampledPoints,
                (obj, value) => obj.AlwaysShowSampledPoints = (bool)value,
                PropertySerializers.BooleanSerializer,
                false);

        /// <summary>
        /// Represents the symbol for the ShowLevelsAtCursors property.
        /// </summary>
        public static readonly PropertySymbol
            ShowLevelsAtCursorsPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("ShowLevelsAtCursors",
                obj => obj.ShowLevelsAtCursors,
                (obj, value) => obj.ShowLevelsAtCursors = (bool)value,
                PropertySerializers.BooleanSerializer,
                false);

        /// <summary>
        /// Represents the symbol for the ShowExpectedWaveformsOnTop property.
        /// </summary>
        public static readonly PropertySymbol ShowExpectedWaveformsOnTopPropertySymbol =
            ExposeStaticProperty<DigitalScopeSettings>("ShowExpectedWaveformsOnTop",
                obj => obj.ShowExpectedWaveformsOnTop,
                (obj, value) => obj.ShowExpectedWaveformsOnTop = (bool)value,
                PropertySerializers.BooleanSerializer,
                false);

        #endregion

        #region Instance Methods

        /// <summary>
        /// Gets DigitalScopeSettings.
        /// </summary>
        /// <param name="host">MEF CompositionContainer.</param>
        /// <returns>DigitalScopeSettings element.</returns>
        public static DigitalScopeSettings GetDigitalScopeSettings(ICompositionHost host)
        {
            var activeProject = host.GetSharedExportedValue<IDocumentManager>().ActiveProject;
            DigitalScopeSettings digitalScopeSettings = null;
            // Returns null when there is no active project or the active project is the default
            // one, so callers must handle null.
            if (activeProject != null && !activeProject.IsDefault)
            {
                // The cast uses "as", so a stored setting of another type under this element name
                // is treated as missing and replaced.
                digitalScopeSettings = activeProject.GetUserSetting(ElementName) as DigitalScopeSettings;
                if (digitalScopeSettings == null)
                {
                    // The new instance is registered on the project so that later calls return
                    // this same instance instead of creating another.
                    digitalScopeSettings = new DigitalScopeSettings(activeProject);
                    activeProject.SetUserSetting(digitalScopeSettings);
                }
            }
            return digitalScopeSettings;
        }

        /// <summary>
        /// Updates Digital Scope Configuration.
        /// </summary>
        /// <param name="patternName">The name of the pattern.</param>
        /// <param name="startVectorNumber">The start vector number.</param>
        /// <param name="cycleOffset">The cycle offset relative to the start vector.</param>
        /// <param name="numberOfCycles">The number of cycles.</param>
        /// <param name="pinItems">The pin items as comma separated names.</param>
        public void UpdateDigitalScopeConfiguration(
            string patternName,
            long startVectorNumber,
            long cycleOffset,
            long numberOfCycles,
            string pinItems)
        {
            // A negative start vector leaves the start, the cycle offset and the cycle count as
            // they were, so the offset is only ever applied together with a valid start vector.
            if (startVectorNumber >= 0)
            {
                StartVectorNumber = startVectorNumber;
                CycleOffset = cycleOffset;

                // The count arrives as a long but is stored as an int, so it is clamped to
                // 1..int.MaxValue. For example, 0 or -5 becomes 1, and 3000000000 becomes
                // 2147483647.
                if (numberOfCycles <= 0)
                {
                    NumberOfCycles = 1;
                }
                else if (numberOfCycles > int.MaxValue)
                {
                    NumberOfCycles = int.MaxValue;
                }
                else
                {
                    NumberOfCycles = (int)numberOfCycles;
                }
            }

            // Null or empty pin items keep the current list, so this method can never clear it.
            if (!string.IsNullOrEmpty(pinItems))
            {
                PinItems = pinItems;
            }

            // Null or empty pattern names keep the current name, so this method can never clear
            // it.
            if (!string.IsNullOrEmpty(patternName))
            {
                PatternName = patternName;
            }

            // Every update clears the halt point back to -1, meaning no stop, even when nothing
            // else was applied.
            HaltVectorNumber = -1;
        }

        #endregion  // Instance Methods

        /// <summary>
        /// Gets or sets a value indicating whether to always show sample points.
        /// </summary>
        public bool AlwaysShowSampledPoints
        {
            get { return _alwaysShowSampledPoints; }
            set
            {
                // The change check stops assignments of an equal value from enlisting a
                // transaction item.
                if (_alwaysShowSampledPoints != value)
                {
                    var oldValue = _alwaysShowSampledPoints;
                    _alwaysShowSampledPoints = value;
                    // The undo/redo callback writes the field directly, not the property, so
                    // replaying a transaction does not enlist a new item.
                    TransactionRecruiter.EnlistPropertyItem(this,
                        "AlwaysShowSampledPoints",
                        oldValue,
                        value,
                        (c, _) => _alwaysShowSampledPoints = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value whether to show the digital scope voltages at the
        /// cursors and not at the mouse point.
        /// </summary>
        public bool ShowLevelsAtCursors
        {
            get { return _showLevelsAtCursors; }
            set
            {
                if (_showLevelsAtCursors != value)
                {
                    bool oldValue = _showLevelsAtCursors;
                    _showLevelsAtCursors = value;
                    TransactionRecruiter.EnlistPropertyItem(this,
                         "ShowLevelsAtCursors",
                         oldValue,
                         value,
                         (c, _) => _showLevelsAtCursors = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value whether to show the expected waveform on top.
        /// </summary>
        public bool ShowExpectedWaveformsOnTop
        {
            get { return _showExpectedWaveformsOnTop; }
            set
            {
                if (_showExpectedWaveformsOnTop != value)
                {
                    bool oldValue = _showExpectedWaveformsOnTop;
                    _showExpectedWaveformsOnTop = value;
                    TransactionRecruiter.EnlistPropertyItem(this,
                         "ShowExpectedWaveformsOnTop",
                         oldValue,
                         value,
                         (c, _) => _showExpectedWaveformsOnTop = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the pattern file name.
        /// </summary>
        public string PatternName
        {
            get { return _patternName; }
            set
            {
                // The strings are compared by value, so setting an equal string enlists nothing.
                if (_patternName != value)
                {
                    var oldValue = _patternName;
                    _patternName = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "PatternName",
                        oldValue,
                        value,
                        (c, _) => _patternName = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the pin items.
        /// </summary>
        public string PinItems
        {
            get { return _pinItems; }
            set
            {
                // Validation runs before the change check, so every assignment is validated,
                // including one that repeats the current value.
                ValidationUtilities.ValidateCommaSeparatedIdentifiersList(value);
                if (_pinItems != value)
                {
                    var oldValue = _pinItems;
                    _pinItems = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "PinItems",
                        oldValue,
                        value,
                        (c, _) => _pinItems = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the start vector number.
        /// </summary>
        public long StartVectorNumber
        {
            get { return _startVectorNumber; }
            set
            {
                if (_startVectorNumber != value)
                {
                    var oldValue = _startVectorNumber;
                    _startVectorNumber = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "StartVectorNumber",
                        oldValue,
                        value,
                        (c, _) => _startVectorNumber = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the stop after vector number, set -1 for no Stop.
        /// </summary>
        public long HaltVectorNumber
        {
            get { return _haltVectorNumber; }
            set
            {
                if (_haltVectorNumber != value)
                {
                    var oldValue = _haltVectorNumber;
                    _haltVectorNumber = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "HaltVectorNumber",
                        oldValue,
                        value,
                        (c, _) => _haltVectorNumber = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the cycle offset.
        /// </summary>
        public long CycleOffset
        {
            get { return _cycleOffset; }
            set
            {
                if (_cycleOffset != value)
                {
                    var oldValue = _cycleOffset;
                    _cycleOffset = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "CycleOffset",
                        oldValue,
                        value,
                        (c, _) => _cycleOffset = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of cycles.
        /// </summary>
        public int NumberOfCycles
        {
            get
            {
                return _numberOfCycles;
            }

            set
            {
                if (_numberOfCycles != value)
                {
                    var oldValue = _numberOfCycles;
                    _numberOfCycles = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "NumberOfCycles",
                        oldValue,
                        value,
                        (c, _) => _numberOfCycles = c);
                }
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
                    var oldValue = _numberOfSteps;
                    _numberOfSteps = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "NumberOfSteps",
                        oldValue,
                        value,
                        (c, _) => _numberOfSteps = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the voltage resolution.
        /// </summary>
        public double VoltageResolution
        {
            get
            {
                return _voltageResolution;
            }

            set
            {
                // Doubles are compared exactly, so any difference, however small, enlists a
                // transaction item.
                if (_voltageResolution != value)
                {
                    var oldValue = _voltageResolution;
                    _voltageResolution = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        "VoltageResolution",
                        oldValue,
                        value,
                        (c, _) => _voltageResolution = c);
                }
            }
        }
    }
}
