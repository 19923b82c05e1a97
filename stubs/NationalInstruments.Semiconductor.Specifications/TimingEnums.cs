// Stand-in for the NI semiconductor specifications library (NationalInstruments.Semiconductor.Specifications): the enumerations of a timing sheet's pin edges.
namespace NationalInstruments.Semiconductor.Specifications
{
    /// <summary>
    /// How many drive/compare edge sets a pin has per vector; larger members compare greater.
    /// </summary>
    public enum EdgeMultiplier
    {
        /// <summary>One set of edges per vector.</summary>
        One = 1,

        /// <summary>Two sets of edges per vector.</summary>
        Two = 2,
    }

    /// <summary>
    /// The drive format of a pin edge.
    /// </summary>
    public enum DriveFormat
    {
        /// <summary>Non-return: the drive data edge holds until the next vector.</summary>
        NR,

        /// <summary>Return to low: the drive data edge drives the data, the drive return edge drives low.</summary>
        RL,

        /// <summary>Return to high: the drive data edge drives the data, the drive return edge drives high.</summary>
        RH,

        /// <summary>Surround by complement: the complement of the data is driven outside the drive data and drive return edges.</summary>
        SBC,
    }

    /// <summary>
    /// The compare mode of a pin edge.
    /// </summary>
    public enum CompareMode
    {
        /// <summary>Compare at the strobe edge.</summary>
        Strobe,
    }
}
