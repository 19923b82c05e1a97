namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Which pin states learn may change.
    /// </summary>
    public enum LearnWhichPinStates
    {
        /// <summary>
        /// All pin states.
        /// </summary>
        All = 0,

        /// <summary>
        /// Only the pin states selected in the view.
        /// </summary>
        Selected
    }
}
