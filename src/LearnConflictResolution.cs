namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// How learn handles a pin state for which no new pin state can be determined.
    /// </summary>
    public enum LearnConflictResolution
    {
        /// <summary>
        /// Stop learning at the first conflicting pin state.
        /// </summary>
        Stop = 0,

        /// <summary>
        /// Leave conflicting pin states unchanged and continue.
        /// </summary>
        SkipConflicting,

        /// <summary>
        /// Replace conflicting pin states with X and continue.
        /// </summary>
        ReplaceWithX
    }
}
