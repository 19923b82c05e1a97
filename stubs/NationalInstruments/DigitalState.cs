// Stand-in for the instrument driver's digital state enum (NationalInstruments.DigitalState): the drive and compare states a pattern pin state maps to.
namespace NationalInstruments
{
    /// <summary>
    /// A drive or compare state of a digital pin.
    /// </summary>
    public enum DigitalState
    {
        /// <summary>Drive a logic low.</summary>
        DriveLow,

        /// <summary>Drive a logic high.</summary>
        DriveHigh,

        /// <summary>Do not drive (high impedance).</summary>
        DriveOff,

        /// <summary>Compare for a logic low.</summary>
        CompareLow,

        /// <summary>Compare for a logic high.</summary>
        CompareHigh,

        /// <summary>Compare for a midband value.</summary>
        CompareMidband,

        /// <summary>Compare for a valid logic level, low or high.</summary>
        CompareValid,

        /// <summary>Do not compare.</summary>
        CompareDoNotCare
    }
}
