namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using NationalInstruments.PatternBasedDigital.Model.Resources;
    using NationalInstruments.Semiconductor.Specifications;
    using NationalInstruments.SourceModel;

    /// <summary>
    /// Represents all parameters and content of a single continuity test user interface instance.
    /// </summary>
    public class ContinuityModel : Content
    {
        #region Public Constants

        /// <summary>
        /// The maximum settling time value setable.
        /// </summary>
        private static readonly UnitAwareNumericValue MaxSettlingTimeInSeconds = new UnitAwareNumericValue(5.0, "s");

        /// <summary>
        /// The aperture time default value
        /// </summary>
        public static readonly string DefaultApertureTime = "10 µs";

        /// <summary>
        /// The settling time default value
        /// </summary>
        public static readonly string DefaultSettlingTime = "500 µs";
        #endregion

        #region Private Fields

        /// <summary>
        /// Holds the child components of the current model.
        /// </summary>
        private readonly OwnerComponentCollection _components;

        /// <summary>
        /// The Aperture Time measured in seconds.
        /// </summary>
        private UnitAwareNumericValue _apertureTime = UnitAwareNumericValue.Parse(DefaultApertureTime, CultureInfo.InvariantCulture);

        /// <summary>
        /// The Settling Time measured in seconds.
        /// </summary>
        private UnitAwareNumericValue _settlingTime = UnitAwareNumericValue.Parse(DefaultSettlingTime, CultureInfo.InvariantCulture);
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

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the ContinuityModel class.
        /// </summary>
        public ContinuityModel()
            : this(new FormulaBasedContinuityTestConfiguration(
                DefaultApertureTime,
                DefaultSettlingTime))
        {
        }

        /// <summary>
        /// Initializes a new instance of the ContinuityModel class.
        /// </summary>
        /// <param name="configuration">The backing model object.</param>
        public ContinuityModel(FormulaBasedContinuityTestConfiguration configuration)
        {
            _components = new OwnerComponentCollection(this);

            // Both values are parsed with the invariant culture and go through the property
            // setters. A stored aperture that is not positive, or a settling time that is
            // negative, not in seconds, or above 5 s, throws here. A value equal to the field
            // default adds no undo entry.
            ApertureTime = UnitAwareNumericValue.Parse(configuration.ApertureTime.Definition, CultureInfo.InvariantCulture);
            SettlingTime = UnitAwareNumericValue.Parse(configuration.SettlingTime.Definition, CultureInfo.InvariantCulture);

            // Items keep the configuration's order, which is the order MoveItem indexes into.
            foreach (var item in configuration.ContinuityTestItems)
            {
                AddItem(item);
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the continuity test items.
        /// </summary>
        public IEnumerable<ContinuityItemModel> ContinuityItems => _components.OfType<ContinuityItemModel>();
        #endregion

        #region Test Delays Events

        /// <summary>
        /// Gets or sets the aperture time measured in seconds.
        /// </summary>
        public UnitAwareNumericValue ApertureTime
        {
            get
            {
                return _apertureTime;
            }

            set
            {
                // An equal value skips validation and the undo entry.
                if (value != _apertureTime)
                {
                    // Validation runs before the field is assigned, so a rejected value leaves the
                    // old one in place and enlists nothing.
                    ValidationUtilities.ValidateMustBePositive(value);
                    ValidationUtilities.ValidateHasRequiredBaseUnit(value, "s");

                    var oldApertureTime = _apertureTime;
                    _apertureTime = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(ApertureTime),
                        oldApertureTime,
                        value,
                        (c, _) => _apertureTime = c);
                }
            }
        }

        /// <summary>
        /// Gets or sets the settling time measured in seconds.
        /// </summary>
        public UnitAwareNumericValue SettlingTime
        {
            get
            {
                return _settlingTime;
            }

            set
            {
                if (value != _settlingTime)
                {
                    // Zero is allowed here, unlike the aperture time, which must be positive.
                    ValidationUtilities.ValidateMustBeNonNegative(value);
                    ValidationUtilities.ValidateHasRequiredBaseUnit(value, "s");

                    // The limit is inclusive: 5 s is accepted and 5.1 s throws. The check comes
                    // after the unit check, so only values in seconds are compared.
                    if (value > MaxSettlingTimeInSeconds)
                    {
                        throw new ModelInputValidationException(
                            string.Format(
                                CultureInfo.CurrentCulture,
                                LocalizedStrings.ContinuityTestError_SettlingTimeTooLarge,
                                value,
                                MaxSettlingTimeInSeconds));
                    }

                    var oldSettlingTime = _settlingTime;
                    _settlingTime = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(SettlingTime),
                        oldSettlingTime,
                        value,
                        (c, _) => _settlingTime = c);
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a newly configured custom continuity test item to this object.
        /// </summary>
        /// <returns>The component which was added.</returns>
        public ContinuityItemModel AddNewItem()
        {
            // The empty site string reads back as the default sites list, and the pin name is the
            // same text as ContinuityItemModel.DefaultPinName.
            var internalItem = new FormulaBasedContinuityTestItem(
                "pin_name",
                string.Empty,
                ContinuityItemModel.DefaultCurrentLevel,
                ContinuityItemModel.DefaultVoltageLimit,
                ContinuityItemModel.DefaultVoltageDropMax,
                ContinuityItemModel.DefaultVoltageDropMin);

            return AddItem(internalItem);
        }

        /// <summary>
        /// Adds an already configured custom continuity test item to this object.
        /// </summary>
        /// <param name="internalItem">The internal item.</param>
        /// <returns>The component which was added. Is a view model.</returns>
        public ContinuityItemModel AddItem(FormulaBasedContinuityTestItem internalItem)
        {
            // The new view model wraps the item passed in rather than a copy, so its setters
            // change that item.
            var viModel = new ContinuityItemModel(internalItem);
            AddComponent(viModel);

            return viModel;
        }

        /// <summary>
        /// Removes an continuity test item.
        /// </summary>
        /// <param name="item">The item to remove.</param>
        public void RemoveItem(ContinuityItemModel item)
        {
            RemoveComponent(item);
        }

        /// <summary>
        /// Moves a item model above another item model. Or move to bottom if <paramref name="targetItemToMoveAbove"/> is <see langword="null" />.
        /// </summary>
        /// <param name="itemToMove">The item to move.</param>
        /// <param name="targetItemToMoveAbove">The item to move above.</param>
        public void MoveItem(Content itemToMove, Content targetItemToMoveAbove)
        {
            // A null target means the count of all components, which places the item after the
            // last one.
            var index = targetItemToMoveAbove == null
                ? Components.Count()
                : Components.IndexOf(targetItemToMoveAbove);
            MoveComponent(index, itemToMove);
        }
        #endregion
    }
}
