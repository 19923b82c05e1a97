using System;
using System.IO;
using System.Linq;

using Microsoft.Win32;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Represents sample data and metadata for a single waveform
    /// captured for a burst.
    /// </summary>
    public class CaptureResult
    {
        /// <summary>
        /// Gets the name of the aggregate capture to use for
        /// display purposes (headers, titles, etc.)
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Captured samples.
        /// </summary>
        /// <remarks>
        /// The outer array corresponds to each device attached
        /// for the burst; some indices might not have results,
        /// which will be a null reference.
        /// The inner array corresponds to the captured samples,
        /// which will be in an unspecified order.
        /// </remarks>
        public uint[][] Data { get; private set; }

        /// <summary>
        /// Sample format to use when interpreting
        /// the data for display.
        /// </summary>
        /// <remarks>
        /// The data format for the captured waveform is
        /// always an unsigned 32-bit integer, so any negative
        /// values have to be interpreted and converted.
        /// </remarks>
        public WaveformSampleFormat SampleFormat { get; private set; }

        /// <summary>
        /// Effective sample width to use for display purposes.
        /// </summary>
        public uint EffectiveSampleWidthForDisplay { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="CaptureResult"/> class.
        /// </summary>
        /// <param name="displayName">
        /// Name of the capture waveform to use for display purposes.
        /// </param>
        /// <param name="numSites">Number of sites for session devices.</param>
        /// <param name="sampleFormat">Sample format (unsigned or signed.)</param>
        /// <param name="effectiveSampleWidthForDisplay">Effective sample width to use for display purposes.</param>
        public CaptureResult(string displayName, int numSites, WaveformSampleFormat sampleFormat, uint effectiveSampleWidthForDisplay)
        {
            DisplayName = displayName;
            // Every site slot starts null and stays null until that site's samples are stored, so
            // readers must check for null before using a slot. A negative numSites throws here.
            Data = new uint[numSites][];
            SampleFormat = sampleFormat;
            EffectiveSampleWidthForDisplay = effectiveSampleWidthForDisplay;
        }

        /// <summary>
        /// Determines if a result is available for the 0-based site index.
        /// </summary>
        public bool HasResultsForSite(int site)
        {
            // An out-of-range or negative index returns false instead of throwing, so callers can
            // probe any site number.
            return site >= 0 && site < Data.Length && Data[site] != null;
        }

        /// <summary>
        /// Gets the result with largest number of captured samples
        /// across all sites.
        /// </summary>
        public int GetMaxNumSamples()
        {
            // Sites without results are skipped. With no sites, or none holding data, the result
            // is 0, and the export then writes an empty file.
            return EnumerableHelper.MaxOrDefault(
                Data
                    .Where(x => x != null)
                    .Select(x => x.Length),
                0);
        }

        /// <summary>
        /// Pops a Save As dialog for exporting the capture result as a CSV.
        /// </summary>
        public void ExportCaptureSourceData()
        {
            try
            {
                var dialog = new SaveFileDialog
                {
                    FileName = DisplayName + "_CaptureData_" + DateTime.Now.ToString("yyyyMMddHHmmss"),
                    DefaultExt = ".csv",
                    Filter = "CSV Files (*.csv)|*.csv|All Files (*.*)|*.*"
                };
                // ShowDialog returns a nullable bool, so cancelling or closing the dialog writes
                // nothing.
                if (dialog.ShowDialog() == true)
                {
                    using (var file = new StreamWriter(dialog.FileName))
                    {
                        // There is one row per sample index up to the longest site. Sites with
                        // fewer samples leave empty cells: sites with 3 and 5 samples give 5 rows,
                        // and rows 4 and 5 read ",value".
                        var numSamples = GetMaxNumSamples();
                        for (int i = 0; i < numSamples; i++)
                        {
                            var line = string.Empty;
                            for (int site = 0; site < Data.Length; site++)
                            {
                                // The separator is added even before an empty cell, so every row
                                // has Data.Length - 1 commas and the columns stay aligned.
                                if (site > 0)
                                {
                                    line += ",";
                                }
                                if (Data[site] != null && i < Data[site].Length)
                                {
                                    line += WaveformSampleFormatter.FormatSampleToString(
                                        Data[site][i],
                                        SampleFormat,
                                        EffectiveSampleWidthForDisplay);
                                }
                            }
                            file.WriteLine(line);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the dialog, opening the file or writing is rethrown with only its
                // message text, and the original exception is not attached.
                throw new InvalidOperationException(
                    string.Format("Export Waveform failed with error: {0}", ex.Message));
            }
        }
    }
}
