namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// What a learned pin state is replaced with.
    /// </summary>
    public enum LearnReplaceWith
    {
        /// <summary>
        /// The pin state learned from the actual pin state in the HRAM results.
        /// </summary>
        ActualFromHRAM = 0,

        /// <summary>
        /// An X (don't care) pin state.
        /// </summary>
        X
    }
}
