// Stand-in for the NI TDMS library (NationalInstruments.Tdms): the option and data type enumerations the callers name.
namespace NationalInstruments.Tdms
{
    /// <summary>
    /// The file format version asked for when a file is opened (a tag; the stand-in has one layout of its own).
    /// </summary>
    public enum TdmsFileFormat
    {
        Version20
    }

    /// <summary>
    /// How a file is opened.
    /// </summary>
    public enum TdmsFileAccess
    {
        /// <summary>The file must exist; nothing can be changed or saved.</summary>
        Read,

        /// <summary>The file is loaded when it exists, otherwise created; changes are kept by <see cref="TdmsFile.Save"/>.</summary>
        ReadWrite
    }

    /// <summary>
    /// The byte order asked for when a file is opened (a tag; the stand-in always writes little endian).
    /// </summary>
    public enum TdmsByteOrder
    {
        LittleEndian
    }

    /// <summary>
    /// The element type of a channel.
    /// </summary>
    public enum TdmsDataType
    {
        /// <summary><see cref="string"/> values.</summary>
        String = 1,

        /// <summary><see cref="byte"/> values.</summary>
        U8,

        /// <summary><see cref="ushort"/> values.</summary>
        U16,

        /// <summary><see cref="uint"/> values.</summary>
        U32,

        /// <summary><see cref="int"/> values.</summary>
        I32,

        /// <summary><see cref="bool"/> values.</summary>
        Boolean
    }

    /// <summary>
    /// The value type of a property.
    /// </summary>
    public enum TdmsPropertyDataType
    {
        /// <summary>A <see cref="string"/> value.</summary>
        String = 1,

        /// <summary>A <see cref="ushort"/> value.</summary>
        U16 = 3,

        /// <summary>A <see cref="uint"/> value.</summary>
        U32,

        /// <summary>An <see cref="int"/> value.</summary>
        I32,

        /// <summary>A <see cref="bool"/> value.</summary>
        Boolean
    }
}
