using NationalInstruments.PatternBasedDigital.Model.Resources;
using NationalInstruments.Semiconductor.Specifications;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// This class is the representation of an axis.
    /// </summary>
    public class AxisData
    {
        /// <summary>
        /// Creates a default axis with name = string.empty, points = empty list, displaySiPrefix = string.empty
        /// </summary>
        public AxisData() : this(string.Empty, new List<double>(), 1, string.Empty, string.Empty, null, null, true)
        {
        }

        /// <summary>
        /// Constructs an inspection axis.
        /// </summary>
        /// <param name="variableName">Spec variable name. </param>
        /// <param name="points">Points on the axis.</param>
        /// <param name="displaySIPrefixScalingValue">Display scaling value when SI prefix is applied.</param>
        /// <param name="siPrefix">SI prefix applied to points.</param>
        /// <param name="baseUnit">Units of the points.</param>
        /// <param name="valueDisplayPrecision">Number of digits after the decimal point to display.</param>
        /// <param name="valueDisplayFormat">Standard format string for the actual value displayed.</param>
        /// <param name="enabled">Whether the axis is enabled or not.</param>
        public AxisData(string variableName, IReadOnlyList<double> points, double displaySIPrefixScalingValue, string siPrefix, string baseUnit, int? valueDisplayPrecision, string valueDisplayFormat, bool enabled)
        {
            Label = variableName;
            if (!string.IsNullOrEmpty(siPrefix) || !String.IsNullOrEmpty(baseUnit))
            {
                // The unit suffix is added when either the prefix or the unit is non-empty, so a
                // name "Vdd" with prefix "m" and unit "V" becomes "Vdd (mV)".
                Label += " (" + siPrefix + baseUnit + ")";
            }
            // SimpleLabel keeps the bare variable name, with no units or step size.
            SimpleLabel = variableName;
            Points = points;
            DisplaySIPrefixScalingValue = displaySIPrefixScalingValue;
            SIPrefix = siPrefix;
            BaseUnit = baseUnit;
            ValueDisplayPrecision = valueDisplayPrecision;
            ValueDisplayFormat = valueDisplayFormat;
            Enabled = enabled;
        }

        /// <summary>
        /// Constructor for making an inspection axis that also includes step size in the label
        /// </summary>
        /// <param name="variableName">Spec variable name. </param>
        /// <param name="points">Points on the axis.</param>
        /// <param name="displaySIPrefixScalingValue">Display scaling value when SI prefix is applied.</param>
        /// <param name="siPrefix">SI prefix applied to points.</param>
        /// <param name="baseUnit">Units of the points.</param>
        /// <param name="valueDisplayPrecision">Number of digits after the decimal point to display.</param>
        /// <param name="valueDisplayFormat">Standard format string for the actual value displayed.</param>
        /// <param name="enabled">Whether the axis is enabled or not.</param>
        /// <param name="stepSize">Difference between endpoints divided by distance traversed</param>
        public AxisData(string variableName, IReadOnlyList<double> points, double displaySIPrefixScalingValue, string siPrefix, string baseUnit, int? valueDisplayPrecision, string valueDisplayFormat, bool enabled, double stepSize)
            : this(variableName, points, displaySIPrefixScalingValue, siPrefix, baseUnit, valueDisplayPrecision, valueDisplayFormat, enabled)
        {
            // The separator is added only when there is already text, so an axis with no name and
            // no units gets a label that is just the step size text.
            if (!string.IsNullOrEmpty(Label))
            {
                Label += ", ";
            }

            if (valueDisplayPrecision != null)
            {
                // The step size is rounded to the same number of decimals as the points.
                // Math.Round accepts only 0 to 15 digits and throws outside that range.
                stepSize = Math.Round(stepSize, valueDisplayPrecision.Value);
            }

            // The step size gets its own best-fit SI prefix rather than the axis SIPrefix, so its
            // prefix can differ from the one shown on the points.
            var stepSizeUnitAware = new UnitAwareNumericValue(stepSize, BaseUnit, UnitAwareNumericValue.GetBestFitSIPrefix(stepSize), true);
            Label += string.Format(CultureInfo.CurrentCulture, LocalizedStrings.ShmooStepSizeLabel, stepSizeUnitAware.ToString(valueDisplayFormat, CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Returns the display value of the point at the given index
        /// </summary>
        /// <param name="index">index of the point</param>
        /// <returns>the display value of the point at the given index</returns>
        public string GetDisplayValueOfPoint(int index)
        {
            // The index must be between 0 and Points.Count - 1.
            double value = Points[index];
            if (ValueDisplayPrecision != null)
            {
                // With a precision of 2, a point of 1.23456 is shown as 1.23. A null precision
                // leaves the value unrounded.
                value = Math.Round(value, ValueDisplayPrecision.Value);
            }
            // The points are formatted with the axis SIPrefix as given, so they must already be
            // scaled to that prefix.
            return new UnitAwareNumericValue(value, BaseUnit, SIPrefix, true).ToString(ValueDisplayFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// If a shmoo task is cancelled, the axes will be depicted differently (simple labeling).
        /// </summary>
        /// <param name="index">index of the point</param>
        /// <returns>the modified display value of the point at the given index</returns>
        public string GetSimpleLabeledDisplayValueOfPoint(int index)
        {
            // The point value carries its own unit, so the bare name is used here instead of
            // Label.
            return SimpleLabel + ": " + GetDisplayValueOfPoint(index);
        }
        /// <summary>
        /// Gets the label for the axis.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string Label { get; private set; }

        /// <summary>
        /// Gets the simple label for the axis.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        public string SimpleLabel { get; private set; }

        /// <summary>
        /// Gets the points for this axes.
        /// </summary>
        /// <value>
        /// The points.
        /// </value>
        public IReadOnlyList<double> Points { get; private set; }

        /// <summary>
        /// Gets the displaySIPrefix number that user wants to scale to when process an spec axis.
        /// </summary>
        public double DisplaySIPrefixScalingValue { get; private set; }

        /// <summary>
        /// Gets the si prefix used for this axis.
        /// </summary>
        public string SIPrefix{ get; private set; }

        /// <summary>
        /// Gets the base unit used for this axis.
        /// </summary>
        public string BaseUnit { get; private set; }
        /// <summary>
        /// Gets the value display precision for this axis.
        /// </summary>
        public int? ValueDisplayPrecision { get; }
        /// <summary>
        /// Value display format for this axis
        /// </summary>
        public string ValueDisplayFormat { get; }

        /// <summary>
        /// Gets a boolean value indicating if the axis is enabled or not.
        /// </summary>
        public bool Enabled { get; private set; }
    }
}
