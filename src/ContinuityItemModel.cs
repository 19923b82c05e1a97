namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NationalInstruments.Core;
    using NationalInstruments.PatternBasedDigital.Model.Resources;
    using NationalInstruments.Semiconductor.Specifications;
    using NationalInstruments.SourceModel;

    /// <summary>
    /// Represents all parameters and content of a single continuity test item within
    /// the Continuity Test user interface.
    /// </summary>
    public class ContinuityItemModel : Content, IFormulaProvider
    {
        #region Public Constants
        /// <summary>
        /// The default current level.
        /// </summary>
        public static readonly string DefaultCurrentLevel = "2 µA";
        /// <summary>
        /// The default voltage limit.
        /// </summary>
        public static readonly string DefaultVoltageLimit = "1 V";
        /// <summary>
        /// The default maximum voltage drop.
        /// </summary>
        public static readonly string DefaultVoltageDropMax = "1 V";
        /// <summary>
        /// The default minimum voltage drop.
        /// </summary>
        public static readonly string DefaultVoltageDropMin = "0 V";

        /// <summary>
        /// The default pin selection.
        /// </summary>
        public const string DefaultPinName = "pin_name";
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the default site.
        /// </summary>
        public static string DefaultSitesList
        {
            get { return LocalizedStrings.Continuity_AllSites; }
        }

        /// <summary>
        /// Gets the keyword system pin.
        /// </summary>
        public static string SystemPinKeyword
        {
            get { return LocalizedStrings.SystemPinKeyword; }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Holds the child components of the current model.
        /// </summary>
        private readonly OwnerComponentCollection _components;

        /// <summary>
        /// Cache of the calculated voltage drops.
        /// </summary>
        private readonly Dictionary<string, UnitAwareNumericValue> _channelNameToVoltageDrops =
            new Dictionary<string, UnitAwareNumericValue>();
        #endregion

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the ContinuityItemModel class.
        /// </summary>
        /// <param name="configuration">The backing model object.</param>
        public ContinuityItemModel(FormulaBasedContinuityTestItem configuration)
        {
            // Created before the AddComponent calls below, which run inside this constructor and
            // add to this collection.
            _components = new OwnerComponentCollection(this);

            Configuration = configuration;

            // Each of the four formula references gets InvalidateVoltageDrops as its callback.
            // These components are also the only source of Formulas.
            AddComponent(CurrentLevel = new FormulaReference(configuration.CurrentLevel, "Current Level", InvalidateVoltageDrops));
            AddComponent(VoltageLimit = new FormulaReference(configuration.VoltageLimit, "Voltage Limit", InvalidateVoltageDrops));
            AddComponent(VoltageDropMax = new FormulaReference(configuration.MaxVoltageDrop, "Max Voltage Drop", InvalidateVoltageDrops));
            AddComponent(VoltageDropMin = new FormulaReference(configuration.MinVoltageDrop, "Min Voltage Drop", InvalidateVoltageDrops));
        }
        #endregion

        #region NationalInstruments.SourceModel.Content overrides

        /// <summary>
        /// Gets an <see cref="IEnumerable{OwnerComponentCollection}"/> containing the components which are children 
        /// of the current model as per the content-of relationship in the model. For  example, a TestCase has a 
        /// PinMap reference as its component – this relationship defines a child-parent relationship.
        /// </summary>
        public override IEnumerable<Element> Components
        {
            get { return _components; }
        }
        #endregion

        #region Configuration

        /// <summary>
        /// Gets backing object.
        /// </summary>
        public FormulaBasedContinuityTestItem Configuration { get; }
        #endregion

        #region Sites

        /// <summary>
        /// Gets all sites which should be tested in this test item.
        /// </summary>
        public IEnumerable<int> Sites => Configuration.SiteAsIntegers;

        /// <summary>
        /// Gets or sets the sites, separated by ',' which should be tested.
        /// </summary>
        public string SitesAsString
        {
            get
            {
                if (!string.IsNullOrEmpty(Configuration.Site))
                {
                    // "-1" is the stored form of the system pin keyword, so the getter maps it
                    // back. An empty store reads as the default sites text, which keeps the setter
                    // and getter round-tripping.
                    if (Configuration.Site == "-1")
                    {
                        return SystemPinKeyword;
                    }
                    else
                    {
                        return Configuration.Site;
                    }
                }
                else
                {
                    return DefaultSitesList;
                }
            }
            set
            {
                var originalSitesAsString = Configuration.Site;

                // Empty input, or a list where any comma-separated entry names the default sites,
                // is stored as an empty string. The system pin keyword is stored as "-1", and
                // anything else is stored as typed. For example, "1, <all sites text>, 3" stores
                // an empty string, so sites 1 and 3 are dropped.
                Configuration.Site = string.IsNullOrEmpty(value) || SiteSpecifiesDefaultSites(value)
                    ? String.Empty : value == SystemPinKeyword ? "-1" : value;

                // Compared after normalisation, so typing another spelling of the default sites
                // while the store is already empty adds no undo entry and keeps the cached drops.
                if (Configuration.Site != originalSitesAsString)
                {
                    // The undo callback writes the store directly and does not invalidate. The
                    // cache is restored by the separate entry that InvalidateVoltageDrops enlists.
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(SitesAsString), originalSitesAsString, Configuration.Site, (c, _) => Configuration.Site = c);

                    InvalidateVoltageDrops();
                }
            }
        }

        private static bool SiteSpecifiesDefaultSites(string site)
        {
            // Matching ignores case and surrounding spaces, and one matching entry is enough.
            return site.ToUpperInvariant().Split(',').Select(x => x.Trim()).Any(
                x => x == DefaultSitesList.ToUpperInvariant());
        }
        #endregion

        #region PinItem

        /// <summary>
        /// Gets or sets the selected pin name for further tests.
        /// </summary>
        public string PinItem
        {
            get { return Configuration.Pin; }
            set
            {
                // An equal pin name adds no undo entry and keeps the cached drops.
                if (Configuration.Pin != value)
                {
                    var originalPin = Configuration.Pin;
                    Configuration.Pin = value;
                    TransactionRecruiter.EnlistPropertyItem(this, nameof(PinItem), originalPin, value, (c, _) => Configuration.Pin = c);
                    InvalidateVoltageDrops();
                }
            }
        }
        #endregion

        #region CurrentLevel

        /// <summary>
        /// Gets the current level.
        /// </summary>
        public FormulaReference CurrentLevel { get; }

        #endregion

        #region VoltageLimit

        /// <summary>
        /// Gets the voltage limit.
        /// </summary>
        public FormulaReference VoltageLimit { get; }
        #endregion

        #region VoltageDropCache

        /// <summary>
        /// Gets the calculated voltage drops.
        /// </summary>
        public IReadOnlyDictionary<string, UnitAwareNumericValue> ChannelNameToVoltageDrops => _channelNameToVoltageDrops;

        /// <summary>
        /// Overwrites the <see cref="ChannelNameToVoltageDrops"/>.
        /// </summary>
        /// <param name="voltageDrops">The calculated voltage drops.</param>
        public void UpdateVoltageDrops(Dictionary<string, UnitAwareNumericValue> voltageDrops)
        {
            // Passing the cache itself is skipped, because Clear would empty the source before
            // AddRange copies it. Every value is checked for volts before the cache is touched,
            // and this replacement is not enlisted for undo.
            if (voltageDrops != _channelNameToVoltageDrops)
            {
                voltageDrops.ForEach(x => ValidationUtilities.ValidateHasRequiredBaseUnit(x.Value, "V"));
                _channelNameToVoltageDrops.Clear();
                _channelNameToVoltageDrops.AddRange(voltageDrops);
            }
        }
        #endregion

        #region MaxVoltageDrop

        /// <summary>
        /// Gets the max voltage drop.
        /// </summary>
        public FormulaReference VoltageDropMax { get; }
        #endregion

        #region MinVoltageDrop

        /// <summary>
        /// Gets the min voltage drop.
        /// </summary>
        public FormulaReference VoltageDropMin { get; }
        #endregion

        #region Public Methods

        /// <summary>
        /// Invalidates all voltage drops.
        /// </summary>
        public void InvalidateVoltageDrops()
        {
            // Store current result
            var oldResult = _channelNameToVoltageDrops.ToDictionary(
               x => x.Key,
               x => x.Value);

            // The snapshot above is a separate dictionary, so clearing the live cache here does
            // not empty it.
            _channelNameToVoltageDrops.Clear();

            // Enlist that the result is obsolete
            TransactionRecruiter.EnlistNonPersistedElementChange(
                this,
                nameof(InvalidateVoltageDrops) + "_DummyProperty",
                oldResult,
                new Dictionary<string, UnitAwareNumericValue>(),
                (_, reason) =>
                {
                    // Undo puts the snapshot back. Redo clears the cache again, matching the empty
                    // dictionary enlisted as the new value.
                    if (reason == TransactionItemCallbackReason.Undone)
                    {
                        _channelNameToVoltageDrops.Clear();
                        _channelNameToVoltageDrops.AddRange(oldResult);
                    }
                    else if (reason == TransactionItemCallbackReason.Redone)
                    {
                        _channelNameToVoltageDrops.Clear();
                    }
                });
        }
        #endregion

        #region IFormulaProvider implementation

        public FormulaResolver OwningFormulaResolver { get; set; }

        public bool VariablesAreReferenceable => false;

        /// <summary>
        /// Yields the formulas of the four references added in the constructor, in the order they
        /// were added.
        /// </summary>
        public IEnumerable<Formula> Formulas => Components.OfType<FormulaReference>().Select(x => x.Formula);
        #endregion
    }
}
