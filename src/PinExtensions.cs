namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// PinType-related utility methods.
    /// </summary>
    public static class PinExtensions
    {
        /// <summary>
        /// Determines whether the specified pin type is ScanInput or ScanOutput.
        /// </summary>
        /// <param name="pinType">Type of the pin.</param>
        /// <returns><see langword="true"/> if the specified pin type is ScanInput or ScanOutput; otherwise, <see langword="false"/>.</returns>
        public static bool IsScanPinType(this PinType pinType)
        {
            return pinType == PinType.ScanInput || pinType == PinType.ScanOutput;
        }

        /// <summary>
        /// Gets the default pin state in the (template) vector table for this PinType.
        /// </summary>
        /// <param name="pinType">Pin type.</param>
        /// <returns>default pin state</returns>
        public static PinState GetDefaultPinStateForTemplateRow(this PinType pinType)
        {
            // Scan pins start as Unused in template rows, and every other pin type starts as X.
            return pinType.IsScanPinType() ? PinState.Unused : PinState.X;
        }

        /// <summary>
        /// Gets the default pin state in the effective scan table for this PinType.
        /// </summary>
        /// <param name="pinType">Pin type.</param>
        /// <returns>default pin state</returns>
        public static PinState GetDefaultPinStateForEffectiveScanRow(this PinType pinType)
        {
            // In the effective scan table, scan inputs default to 0 and scan outputs to X. This is
            // the reverse of the template-row rule, where scan pins are the ones left Unused.
            switch (pinType)
            {
                case PinType.ScanInput:
                    return PinState._0;
                case PinType.ScanOutput:
                    return PinState.X;
            }

            // Any non-scan pin type, including values not named in the switch, is Unused here.
            return PinState.Unused;
        }
    }
}
