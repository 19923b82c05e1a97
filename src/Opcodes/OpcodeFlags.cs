using System;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    /// <summary>
    /// Flags that can be combined with an opcode on a vector. The values are the bits of the flags in the 32-bit instruction word.
    /// </summary>
    [Flags]
    public enum OpcodeFlags : uint
    {
        /// <summary>
        /// No flag.
        /// </summary>
        None = 0,

        /// <summary>
        /// The "source" flag: the vector sources the next sample of the source waveform.
        /// </summary>
        Source = 0x00010000,

        /// <summary>
        /// The "capture" flag: the vector captures a sample into the capture waveform.
        /// </summary>
        Capture = 0x00020000,

        /// <summary>
        /// The "match" flag: the vector's compare result updates the matched condition; its failures do not fail the burst.
        /// </summary>
        Match = 0x00200000
    }
}
