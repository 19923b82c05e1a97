using System;
using System.Globalization;
using NationalInstruments.PatternBasedDigital.Model.Properties;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Converts the waveform enumeration values stored as strings in waveform files.
    /// </summary>
    public static class WaveformEnumConverter
    {
        /// <summary>
        /// Converts a stored string to a <see cref="WaveformMode"/>.
        /// </summary>
        /// <param name="value">The name of the mode, in any case.</param>
        /// <returns>The waveform mode.</returns>
        /// <exception cref="InvalidOperationException">The string names no waveform mode.</exception>
        public static WaveformMode ConvertToWaveformMode(string value)
        {
            return Convert<WaveformMode>(value);
        }

        /// <summary>
        /// Converts a stored string to a <see cref="SourceWaveformDataMapping"/>.
        /// </summary>
        /// <param name="value">The name of the data mapping, in any case.</param>
        /// <returns>The data mapping.</returns>
        /// <exception cref="InvalidOperationException">The string names no data mapping.</exception>
        public static SourceWaveformDataMapping ConvertToSourceWaveformDataMapping(string value)
        {
            return Convert<SourceWaveformDataMapping>(value);
        }

        private static T Convert<T>(string value) where T : struct
        {
            // Only member names match, ignoring case and white space around the input, so " serial
            // " gives Serial. A numeric string such as "1" never matches, unlike Enum.Parse.
            foreach (T candidate in Enum.GetValues(typeof(T)))
            {
                if (string.Equals(candidate.ToString(), value?.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return candidate;
                }
            }

            // Null, empty and unknown names all end here. The message shows the input untrimmed,
            // together with the enum type's name.
            throw new InvalidOperationException(
                string.Format(CultureInfo.CurrentCulture, ErrorStrings.InvalidWaveformEnumValue, value, typeof(T).Name));
        }
    }
}
