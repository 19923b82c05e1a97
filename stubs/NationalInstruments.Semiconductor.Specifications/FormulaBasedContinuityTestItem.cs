// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): one row of a continuity test.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// One continuity test: a pin, the sites it runs on, the forced current, the voltage limit and the expected voltage drop range.
    /// </summary>
    public class FormulaBasedContinuityTestItem
    {
        private string _site;

        /// <summary>
        /// Initializes a continuity test; the four values are formula definitions.
        /// </summary>
        public FormulaBasedContinuityTestItem(string pin, string site, string currentLevel, string voltageLimit, string maxVoltageDrop, string minVoltageDrop)
        {
            Pin = pin;
            Site = site;
            CurrentLevel = new Formula(currentLevel, false);
            VoltageLimit = new Formula(voltageLimit, false);
            MaxVoltageDrop = new Formula(maxVoltageDrop, false);
            MinVoltageDrop = new Formula(minVoltageDrop, false);
        }

        /// <summary>Gets or sets the pin or pin group.</summary>
        public string Pin { get; set; }

        /// <summary>
        /// Gets or sets the sites: "" for all sites, "-1" for system pins, else a comma-separated list of site numbers.
        /// </summary>
        /// <exception cref="ArgumentException">The text is none of these.</exception>
        public string Site
        {
            get => _site;
            set
            {
                string site = value ?? string.Empty;
                if (site.Length != 0 && site.Trim() != "-1")
                {
                    ParseSites(site);
                }

                _site = site;
            }
        }

        /// <summary>Gets the sites as numbers (empty for all sites, -1 for system pins).</summary>
        public IEnumerable<int> SiteAsIntegers => _site.Length == 0 ? Enumerable.Empty<int>() : _site.Trim() == "-1" ? new[] { -1 } : ParseSites(_site);

        /// <summary>Gets the forced current.</summary>
        public Formula CurrentLevel { get; }

        /// <summary>Gets the voltage limit.</summary>
        public Formula VoltageLimit { get; }

        /// <summary>Gets the largest expected voltage drop.</summary>
        public Formula MaxVoltageDrop { get; }

        /// <summary>Gets the smallest expected voltage drop.</summary>
        public Formula MinVoltageDrop { get; }

        private static int[] ParseSites(string sites)
        {
            return sites.Split(',').Select(x =>
            {
                int site;
                if (!int.TryParse(x.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out site))
                {
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "'{0}' is not a comma-separated list of site numbers.", sites));
                }

                return site;
            }).ToArray();
        }
    }
}
