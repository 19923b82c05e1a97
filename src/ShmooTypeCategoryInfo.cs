using System.Globalization;
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.PatternBasedDigital.Model
{
	/// <summary>
	/// This class contains information about a given category of ShmooType that can be (for example) shown in the UI.
	/// Represents a logical grouping of shmoo types that can be used in a single UI element.
	/// </summary>
	public class ShmooTypeCategoryInfo
	{
		/// <summary>
		/// Creates an instance of ShmooTypeCategoryInfo.
		/// </summary>
		/// <param name="requiredBaseUnit">The required base unit for this shmoo type category.</param>
		/// <param name="defaultStart">A string representation of a UnitAwareNumericValue that represents a default starting value.</param>
		/// <param name="defaultStop">A string representation of a UnitAwareNumericValue that represents a default stopping value.</param>
		/// <param name="valueDisplayPrecision">An int or null indicating the display precision to use.</param>
		/// <param name="valueDisplayFormat">A string of the value display format.</param>
		public ShmooTypeCategoryInfo(string requiredBaseUnit, string defaultStart, string defaultStop, int? valueDisplayPrecision, string valueDisplayFormat)
		{
			// The unit is stored as given and is not compared with the units of Start and Stop.
			RequiredBaseUnit = requiredBaseUnit;
			// Parsing uses the invariant culture, so the default strings are read the same way
			// under any user locale. For example, the decimal separator is always '.'.
			Start = UnitAwareNumericValue.Parse(defaultStart, CultureInfo.InvariantCulture);
			Stop = UnitAwareNumericValue.Parse(defaultStop, CultureInfo.InvariantCulture);
			// Null is kept as null, so there is no precision value in that case.
			ValueDisplayPrecision = valueDisplayPrecision;
			ValueDisplayFormat = valueDisplayFormat;
		}

		/// <summary>
		/// The required base unit of this shmoo type category. Shmoo types that have this unit will be grouped together in the same category.
		/// </summary>
		public string RequiredBaseUnit { get; }

		/// <summary>
		/// The starting value of the shmoo.
		/// </summary>
		public UnitAwareNumericValue Start { get; set; }

		/// <summary>
		/// The stoping value of the shmoo.
		/// </summary>
		public UnitAwareNumericValue Stop { get; set; }

		/// <summary>
		/// The precision to use.
		/// </summary>
		public int? ValueDisplayPrecision { get; }

		/// <summary>
		/// The format in which the numeric value should be represented.
		/// </summary>
		public string ValueDisplayFormat { get; }
	}
}
