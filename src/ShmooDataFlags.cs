namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;

    /// <summary>
    /// Flags kept per site and point of a shmoo result.
    /// </summary>
    [Flags]
    public enum ShmooDataFlags
    {
        /// <summary>
        /// No flag is set.
        /// </summary>
        None = 0
    }
}
