// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): an immutable number with a base unit and an SI prefix for display.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// An immutable number with a base unit ("s", "V", "A", or none) and the SI prefix it is shown with, e.g. "10 µs".
    /// </summary>
    public sealed class UnitAwareNumericValue : IFormattable
    {
        // SI prefixes and their powers of ten; "u" and the Greek mu are read as the micro sign.
        private static readonly string[] Prefixes = { "p", "n", "µ", "m", string.Empty, "k", "M", "G", "T" };
        private static readonly int[] Exponents = { -12, -9, -6, -3, 0, 3, 6, 9, 12 };
        private static readonly double[] PowersOfThousand = { 1, 1e3, 1e6, 1e9, 1e12 };

        /// <summary>
        /// Initializes a new value given in base units, shown with the best-fit SI prefix.
        /// </summary>
        public UnitAwareNumericValue(double valueInBaseUnits, string baseUnit)
            : this(valueInBaseUnits, baseUnit, null, true)
        {
        }

        /// <summary>
        /// Initializes a new value. <paramref name="siPrefix"/> null picks the best-fit prefix;
        /// <paramref name="valueIsInBaseUnits"/> tells whether <paramref name="value"/> is in base units or in prefixed units.
        /// </summary>
        public UnitAwareNumericValue(double value, string baseUnit, string siPrefix, bool valueIsInBaseUnits)
        {
            BaseUnit = baseUnit ?? string.Empty;
            SIPrefix = siPrefix == null ? GetBestFitSIPrefix(valueIsInBaseUnits ? value : 0) : NormalizePrefix(siPrefix);
            int exponent = Exponents[IndexOfPrefix(SIPrefix)];
            NumericValueInBaseUnits = valueIsInBaseUnits ? value : Scale(value, exponent);
            ValueInPrefixedUnits = valueIsInBaseUnits ? Scale(value, -exponent) : value;
        }

        /// <summary>Gets the base unit ("" when the value has none).</summary>
        public string BaseUnit { get; }

        /// <summary>Gets the SI prefix the value is shown with ("" for none; micro is "µ").</summary>
        public string SIPrefix { get; }

        /// <summary>Gets the factor the SI prefix stands for (1e-6 for "µ", 1 for none).</summary>
        public double SIPrefixScalingValue => Scale(1, Exponents[IndexOfPrefix(SIPrefix)]);

        /// <summary>Gets the number in base units.</summary>
        public double NumericValueInBaseUnits { get; }

        /// <summary>Gets the number in the units of <see cref="SIPrefix"/>.</summary>
        private double ValueInPrefixedUnits { get; }

        /// <summary>
        /// Gets the SI prefix that shows <paramref name="valueInBaseUnits"/> with 1 to 999 before the decimal point ("" for 0).
        /// </summary>
        public static string GetBestFitSIPrefix(double valueInBaseUnits)
        {
            double magnitude = Math.Abs(valueInBaseUnits);
            if (magnitude == 0 || double.IsNaN(magnitude) || double.IsInfinity(magnitude))
            {
                return string.Empty;
            }

            int index = 0;
            while (index < Prefixes.Length - 1 && magnitude >= Scale(1, Exponents[index + 1]))
            {
                index++;
            }

            return Prefixes[index];
        }

        /// <summary>
        /// Parses a number with an optional SI-prefixed unit, e.g. "10 µs", "2 mA", "1.8V", "0".
        /// </summary>
        /// <exception cref="FormatException">The text is not such a number.</exception>
        public static UnitAwareNumericValue Parse(string text, IFormatProvider provider)
        {
            UnitAwareNumericValue result;
            if (!TryParse(text, provider, out result))
            {
                throw new FormatException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a number with an optional unit.", text));
            }

            return result;
        }

        /// <summary>
        /// Tries to parse a number with an optional SI-prefixed unit; returns false (and null) when the text is not one.
        /// </summary>
        public static bool TryParse(string text, IFormatProvider provider, out UnitAwareNumericValue result)
        {
            result = null;
            if (text == null)
            {
                return false;
            }

            var numberFormat = NumberFormatInfo.GetInstance(provider);
            var match = Regex.Match(
                text,
                @"^\s*([+-]?(?:\d+(?:" + Regex.Escape(numberFormat.NumberDecimalSeparator) + @"\d*)?|" + Regex.Escape(numberFormat.NumberDecimalSeparator) + @"\d+)(?:[eE][+-]?\d+)?)\s*([^\s\d]*)\s*$");
            double number;
            if (!match.Success || !double.TryParse(match.Groups[1].Value, NumberStyles.Float, numberFormat, out number))
            {
                return false;
            }

            string unit = match.Groups[2].Value;
            string prefix = string.Empty;
            if (unit.Length > 1 && Array.IndexOf(Prefixes, NormalizePrefix(unit.Substring(0, 1))) >= 0)
            {
                prefix = NormalizePrefix(unit.Substring(0, 1));
                unit = unit.Substring(1);
            }

            result = new UnitAwareNumericValue(number, unit, prefix, false);
            return true;
        }

        /// <summary>
        /// Returns the same number and prefix with another base unit.
        /// </summary>
        public UnitAwareNumericValue CreateWithNewBaseUnit(string baseUnit)
        {
            return new UnitAwareNumericValue(ValueInPrefixedUnits, baseUnit, SIPrefix, false);
        }

        /// <summary>
        /// Formats the value as number, space, prefix and unit, e.g. "10 µs"; the number round-trips with <see cref="Parse"/>.
        /// </summary>
        public override string ToString()
        {
            return ToString(null, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Formats the value with the number format of <paramref name="provider"/>.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return ToString(null, provider);
        }

        /// <summary>
        /// Formats the value with a standard numeric format string for the number in prefixed units;
        /// null gives the number as a person writes it (15 digits) where that parses back to the same value, else round-trip.
        /// </summary>
        public string ToString(string format, IFormatProvider provider)
        {
            string number = ValueInPrefixedUnits.ToString(format ?? "G15", provider);
            if (format == null && Scale(double.Parse(number, provider), Exponents[IndexOfPrefix(SIPrefix)]) != NumericValueInBaseUnits)
            {
                number = ValueInPrefixedUnits.ToString("R", provider);
            }

            string unit = SIPrefix + BaseUnit;
            return unit.Length == 0 ? number : number + " " + unit;
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            var other = obj as UnitAwareNumericValue;
            return other != null
                && other.NumericValueInBaseUnits.Equals(NumericValueInBaseUnits)
                && other.BaseUnit == BaseUnit
                && other.SIPrefix == SIPrefix;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return NumericValueInBaseUnits.GetHashCode() ^ BaseUnit.GetHashCode() ^ SIPrefix.GetHashCode();
        }

        /// <summary>Value equality (null-safe): same base-unit number, unit and prefix.</summary>
        public static bool operator ==(UnitAwareNumericValue left, UnitAwareNumericValue right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        /// <summary>Value inequality (null-safe).</summary>
        public static bool operator !=(UnitAwareNumericValue left, UnitAwareNumericValue right)
        {
            return !(left == right);
        }

        /// <summary>Compares the numbers in base units.</summary>
        public static bool operator >(UnitAwareNumericValue left, UnitAwareNumericValue right)
        {
            return left.NumericValueInBaseUnits > right.NumericValueInBaseUnits;
        }

        /// <summary>Compares the numbers in base units.</summary>
        public static bool operator <(UnitAwareNumericValue left, UnitAwareNumericValue right)
        {
            return left.NumericValueInBaseUnits < right.NumericValueInBaseUnits;
        }

        private static string NormalizePrefix(string prefix)
        {
            return prefix == "u" || prefix == "\u03BC" ? "µ" : prefix;
        }

        private static int IndexOfPrefix(string prefix)
        {
            int index = Array.IndexOf(Prefixes, prefix);
            if (index < 0)
            {
                throw new ArgumentException("Unknown SI prefix: " + prefix, nameof(prefix));
            }

            return index;
        }

        // Multiplies or divides by an exact power of ten, so that "500 µs" gives the same double as 500e-6.
        private static double Scale(double value, int exponent)
        {
            double factor = PowersOfThousand[Math.Abs(exponent) / 3];
            return exponent < 0 ? value / factor : value * factor;
        }
    }
}
