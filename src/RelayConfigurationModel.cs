/*
 * Holds a relay configuration's name and delay and records each real change with the transaction
 * recruiter, passing a callback that writes the field directly so the old value can be put back.
 * Setting the delay to null resets it to a shared zero-second default, while any other delay must
 * have base unit "s" and be non-negative.
 */
using NationalInstruments.DynamicProperties;
using NationalInstruments.Semiconductor.Specifications;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Holds a relay configuration name and delay for standard code-generation.
    /// </summary>
    public sealed class RelayConfigurationModel : Content
    {
        private string _relayConfigurationName = string.Empty;
        /// <summary>
        /// Shared by every instance; it is both the starting delay and the value a null assignment
        /// is replaced with.
        /// </summary>
        private static readonly UnitAwareNumericValue _defaultRelayConfigurationDelay = new UnitAwareNumericValue(0.0, "s", null, true);
        private UnitAwareNumericValue _relayConfigurationDelay = _defaultRelayConfigurationDelay;

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string RelayConfigurationName
        {
            get { return _relayConfigurationName; }

            set
            {
                // An equal value returns early, so an assignment that changes nothing records no
                // transaction entry.
                if (_relayConfigurationName != value)
                {
                    string oldValue = _relayConfigurationName;
                    _relayConfigurationName = value;
                    // The callback assigns the field rather than the property, so restoring an old
                    // value skips the change check and enlists nothing new.
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(RelayConfigurationName),
                        oldValue,
                        value,
                        (c, _) => _relayConfigurationName = c,
                        TransactionHints.Semantic);
                }
            }
        }

        /// <summary>
        /// Gets or sets the delay.
        /// </summary>
        public UnitAwareNumericValue RelayConfigurationDelay
        {
            get
            {
                return _relayConfigurationDelay;
            }
            set
            {
                if (_relayConfigurationDelay != value)
                {
                    // Null is not rejected; it becomes the zero-second default before being
                    // stored.
                    if (value == null)
                    {
                        value = _defaultRelayConfigurationDelay;
                    }
                    else
                    {
                        // Both checks run before the field is written, so if either throws, the
                        // previous delay stays in place.
                        ValidationUtilities.ValidateHasRequiredBaseUnit(value, "s");
                        ValidationUtilities.ValidateMustBeNonNegative(value);
                    }

                    var oldValue = _relayConfigurationDelay;
                    _relayConfigurationDelay = value;
                    TransactionRecruiter.EnlistPropertyItem(
                        this,
                        nameof(RelayConfigurationDelay),
                        oldValue,
                        value,
                        (c, _) => _relayConfigurationDelay = c,
                        TransactionHints.Semantic);
                }
            }
        }
    }
}
