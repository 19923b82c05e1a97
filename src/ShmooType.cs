namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// The quantity a shmoo axis sweeps. Saved by name.
    /// </summary>
    public enum ShmooType
    {
        /// <summary>
        /// No variable is swept.
        /// </summary>
        None = 0,

        /// <summary>
        /// The input high voltage level (V).
        /// </summary>
        Vih,

        /// <summary>
        /// The input low voltage level (V).
        /// </summary>
        Vil,

        /// <summary>
        /// The output high voltage threshold (V).
        /// </summary>
        Voh,

        /// <summary>
        /// The output low voltage threshold (V).
        /// </summary>
        Vol,

        /// <summary>
        /// The termination voltage (V).
        /// </summary>
        Vterm,

        /// <summary>
        /// The PPMU forced voltage (V).
        /// </summary>
        Vf,

        /// <summary>
        /// The PPMU forced current (A).
        /// </summary>
        If,

        /// <summary>
        /// The time set period (s).
        /// </summary>
        Period,

        /// <summary>
        /// The drive on edge (s).
        /// </summary>
        DriveOn,

        /// <summary>
        /// The drive data edge (s).
        /// </summary>
        DriveData,

        /// <summary>
        /// The drive return edge (s).
        /// </summary>
        DriveReturn,

        /// <summary>
        /// The second drive data edge (s).
        /// </summary>
        DriveData2,

        /// <summary>
        /// The second drive return edge (s).
        /// </summary>
        DriveReturn2,

        /// <summary>
        /// The drive off edge (s).
        /// </summary>
        DriveOff,

        /// <summary>
        /// The compare strobe edge (s).
        /// </summary>
        CompareStrobe,

        /// <summary>
        /// The second compare strobe edge (s).
        /// </summary>
        CompareStrobe2,

        /// <summary>
        /// A specifications variable (unitless or any unit).
        /// </summary>
        Spec
    }
}
