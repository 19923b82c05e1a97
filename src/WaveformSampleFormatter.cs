using System.Globalization;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Formats waveform samples for display and export.
    /// </summary>
    public static class WaveformSampleFormatter
    {
        /// <summary>
        /// Formats a sample as a decimal number, using only its low <paramref name="sampleWidth"/> bits.
        /// </summary>
        /// <param name="sample">The sample as stored (always unsigned 32 bits).</param>
        /// <param name="sampleFormat">Whether the sample is read as unsigned or as two's complement signed.</param>
        /// <param name="sampleWidth">The sample width in bits (1 to 32; 0 or more than 32 means 32).</param>
        /// <returns>The formatted sample, e.g. 0xFF at width 8 gives "255" unsigned and "-1" signed.</returns>
        public static string FormatSampleToString(uint sample, WaveformSampleFormat sampleFormat, uint sampleWidth)
        {
            int width = (sampleWidth == 0 || sampleWidth > 32) ? 32 : (int)sampleWidth;
            // The mask is built in 64 bits so that width 32 works: 1UL << 32 is 2^32, whereas a
            // 32-bit shift count wraps and would give 1 << 0.
            long value = sample & (long)((1UL << width) - 1);
            if (sampleFormat == WaveformSampleFormat.Signed && (value >> (width - 1)) != 0)
            {
                // When the top bit is set, subtracting 2^width gives the two's complement value.
                // For example, 0xFF at width 8 gives 255 - 256 = -1.
                value -= 1L << width;
            }

            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
