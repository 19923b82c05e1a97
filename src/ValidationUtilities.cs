namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;
    using System.Globalization;
    using NationalInstruments.PatternBasedDigital.Model.Resources;
    using NationalInstruments.Semiconductor.Specifications;

    /// <summary>
    /// Checks of values the user enters in the models; each throws a <see cref="ModelInputValidationException"/> when the check fails.
    /// </summary>
    public static class ValidationUtilities
    {
        /// <summary>
        /// Checks that a value is given in the required base unit.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <param name="requiredBaseUnit">The required base unit, for example "s"; null accepts any unit.</param>
        public static void ValidateHasRequiredBaseUnit(UnitAwareNumericValue value, string requiredBaseUnit)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // The comparison is ordinal and case-sensitive. A null BaseUnit is compared as an
            // empty string, so it never matches a non-empty required unit.
            if (requiredBaseUnit != null && !string.Equals(value.BaseUnit ?? string.Empty, requiredBaseUnit, StringComparison.Ordinal))
            {
                throw new ModelInputValidationException(
                    string.Format(CultureInfo.CurrentCulture, LocalizedStrings.ParserCommandArgumentInvalid, value, requiredBaseUnit));
            }
        }

        /// <summary>
        /// Checks that a value is greater than zero.
        /// </summary>
        /// <param name="value">The value to check.</param>
        public static void ValidateMustBePositive(UnitAwareNumericValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // The negated form rejects zero, and also NaN when the value is floating point.
            if (!(value.NumericValueInBaseUnits > 0))
            {
                throw new ModelInputValidationException(
                    string.Format(CultureInfo.CurrentCulture, LocalizedStrings.ContinuityTestError_ValueMustBePositive, value));
            }
        }

        /// <summary>
        /// Checks that a value is zero or greater.
        /// </summary>
        /// <param name="value">The value to check.</param>
        public static void ValidateMustBeNonNegative(UnitAwareNumericValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // Zero passes. The negated form also rejects NaN when the value is floating point.
            if (!(value.NumericValueInBaseUnits >= 0))
            {
                throw new ModelInputValidationException(
                    string.Format(CultureInfo.CurrentCulture, LocalizedStrings.ValueCannotBeNegative, value));
            }
        }

        /// <summary>
        /// Checks that a text is a comma separated list of identifiers, for example "pin0, pin1". An empty or null text is an empty list.
        /// </summary>
        /// <param name="value">The text to check.</param>
        public static void ValidateCommaSeparatedIdentifiersList(string value)
        {
            // Only a blank whole text is skipped. An empty item, such as the one after a trailing
            // comma, is still passed to ValidateIdentifier.
            if (string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            foreach (var item in value.Split(','))
            {
                PatternDefinition.ValidateIdentifier(item.Trim());
            }
        }
    }
}
