using System.Linq;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A class includes the results of getting per pin data from pattern file driver.
    /// </summary>
    public class PerPinData
    {
        /// <summary>Initializes a new instance of the PerPinData class</summary>
        /// <param name="name">The name of the pin</param>
        public PerPinData(string name)
        {
            // The name is stored as given, with no null check. Neither failure count is set here,
            // so both start at zero until a caller assigns them.
            Name = name;
        }

        /// <summary>Gets the name of the pin.</summary>
        /// <value>The name of the pin.</value>
        public string Name { get; private set; }

        /// <summary>Gets or sets the number of failure vectors this pin had.</summary>
        /// <value>The number of failure vectors this pin had.</value>
        public long FailureCount { get; set; }

        /// <summary>Gets or sets the number of extra HRAM vectors this pin captured.</summary>
        /// <value>The number of extra HRAM vectors this pin captured.</value>
        public int HRAMFailureCount { get; set; }
    }
}
