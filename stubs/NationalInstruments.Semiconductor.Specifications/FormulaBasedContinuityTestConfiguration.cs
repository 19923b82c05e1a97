// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the continuity part of a DUT bring-up.
using System.Collections.Generic;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// The continuity test: aperture and settling times and the test items.
    /// </summary>
    public class FormulaBasedContinuityTestConfiguration
    {
        private readonly List<FormulaBasedContinuityTestItem> _items = new List<FormulaBasedContinuityTestItem>();

        /// <summary>
        /// Initializes a configuration without items; the times are formula definitions such as "10 µs".
        /// </summary>
        public FormulaBasedContinuityTestConfiguration(string apertureTime, string settlingTime)
        {
            ApertureTime = new Formula(apertureTime, false);
            SettlingTime = new Formula(settlingTime, false);
        }

        /// <summary>Gets the aperture time.</summary>
        public Formula ApertureTime { get; }

        /// <summary>Gets the settling time.</summary>
        public Formula SettlingTime { get; }

        /// <summary>Gets the test items in the order added.</summary>
        public IEnumerable<FormulaBasedContinuityTestItem> ContinuityTestItems => _items;

        /// <summary>Sets the aperture time definition.</summary>
        public void SetApertureTime(string apertureTime)
        {
            ApertureTime.Definition = apertureTime;
        }

        /// <summary>Sets the settling time definition.</summary>
        public void SetSettlingTime(string settlingTime)
        {
            SettlingTime.Definition = settlingTime;
        }

        /// <summary>Adds a test item.</summary>
        public void AddContinuityTestItem(FormulaBasedContinuityTestItem item)
        {
            _items.Add(item);
        }
    }
}
