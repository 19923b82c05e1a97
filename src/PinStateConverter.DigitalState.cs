namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Maps pin states to the instrument's drive and compare states.
    /// </summary>
    public static partial class PinStateConverter
    {
        /// <summary>
        /// Determines whether a pin state compares, and gives its compare state.
        /// </summary>
        /// <param name="pinState">The pin state.</param>
        /// <param name="includeX">Whether <see cref="PinState.X"/> counts as a compare (one that does not care).</param>
        /// <param name="state">The compare state; <see cref="DigitalState.CompareDoNotCare"/> if the pin state does not compare.</param>
        /// <returns>True if the pin state compares.</returns>
        private static bool IsComparePinState(PinState pinState, bool includeX, out DigitalState state)
        {
            // Only L, H, M and V are compares. Every other state still sets the out value to
            // CompareDoNotCare. X returns true only when includeX is set. PreviousValue, E and the
            // private states always return false.
            switch (pinState)
            {
                case PinState.L:
                    state = DigitalState.CompareLow;
                    return true;
                case PinState.H:
                    state = DigitalState.CompareHigh;
                    return true;
                case PinState.M:
                    state = DigitalState.CompareMidband;
                    return true;
                case PinState.V:
                    state = DigitalState.CompareValid;
                    return true;
                default:
                    state = DigitalState.CompareDoNotCare;
                    return includeX && pinState == PinState.X;
            }
        }

        /// <summary>
        /// Determines whether a pin state drives, and gives its drive state.
        /// </summary>
        /// <param name="pinState">The pin state.</param>
        /// <param name="state">The drive state; <see cref="DigitalState.DriveOff"/> if the pin state does not drive.</param>
        /// <returns>True if the pin state drives (<see cref="PinState.X"/> drives off).</returns>
        private static bool IsDrivePinState(PinState pinState, out DigitalState state)
        {
            // Only 0 and 1 drive a level. X returns true with DriveOff. D, PreviousValue and every
            // other state return false, also with DriveOff.
            switch (pinState)
            {
                case PinState._0:
                    state = DigitalState.DriveLow;
                    return true;
                case PinState._1:
                    state = DigitalState.DriveHigh;
                    return true;
                default:
                    state = DigitalState.DriveOff;
                    return pinState == PinState.X;
            }
        }
    }
}
