// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the enumerations of a pin levels sheet.
namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// How a digital pin is terminated when it does not drive.
    /// </summary>
    public enum TerminationMode
    {
        /// <summary>High impedance.</summary>
        HighZ,

        /// <summary>The active load sources or sinks the commutating current.</summary>
        ActiveLoad,

        /// <summary>The pin is terminated to the termination voltage.</summary>
        Vterm,
    }

    /// <summary>
    /// Where a DC power pin senses its voltage.
    /// </summary>
    public enum DCPowerMeasurementSense
    {
        /// <summary>At the instrument's output terminals.</summary>
        Local,

        /// <summary>At the remote sense terminals.</summary>
        Remote,
    }
}
