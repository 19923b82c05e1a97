// Stand-in for the NI TDMS library (NationalInstruments.Tdms): the options a file is opened with.
namespace NationalInstruments.Tdms
{
    /// <summary>
    /// The options a <see cref="TdmsFile"/> is opened with.
    /// </summary>
    public sealed class TdmsFileOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TdmsFileOptions"/> class. Only the access is kept: the stand-in has one
        /// layout of its own, and a file saves only when <see cref="TdmsFile.Save"/> is called.
        /// </summary>
        /// <param name="fileFormat">The file format version.</param>
        /// <param name="access">Whether the file is opened for reading only or for reading and writing.</param>
        /// <param name="autoSave">Whether disposing saves unsaved changes (callers pass false).</param>
        /// <param name="allowViewMethods">Whether view methods are allowed.</param>
        /// <param name="allowCombineSegments">Whether appended data may be combined.</param>
        /// <param name="byteOrder">The byte order.</param>
        public TdmsFileOptions(TdmsFileFormat fileFormat, TdmsFileAccess access, bool autoSave, bool allowViewMethods, bool allowCombineSegments, TdmsByteOrder byteOrder)
        {
            Access = access;
        }

        /// <summary>
        /// Gets whether the file is opened for reading only or for reading and writing.
        /// </summary>
        public TdmsFileAccess Access { get; }
    }
}
