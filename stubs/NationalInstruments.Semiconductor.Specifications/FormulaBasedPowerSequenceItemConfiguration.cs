// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): one step of a DUT power sequence.
namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// One power sequence step: a pin and the delay after it is sourced.
    /// </summary>
    public class FormulaBasedPowerSequenceItemConfiguration
    {
        /// <summary>
        /// Initializes a step; <paramref name="postSourceDelay"/> is a formula definition (empty allowed).
        /// </summary>
        public FormulaBasedPowerSequenceItemConfiguration(string pin, string postSourceDelay, string comment)
        {
            Pin = pin;
            PostSourceDelay = new Formula(postSourceDelay, true);
            Comment = comment;
        }

        /// <summary>Gets or sets the pin.</summary>
        public string Pin { get; set; }

        /// <summary>Gets or sets the comment.</summary>
        public string Comment { get; set; }

        /// <summary>Gets the delay after the pin is sourced.</summary>
        public Formula PostSourceDelay { get; }
    }
}
