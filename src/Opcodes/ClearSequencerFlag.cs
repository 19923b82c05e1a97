using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    /// <summary>
    /// Defines a "clear_seqflag" which contains an 4-bit wide bit field to specify
    /// which sequencer flags to clear.
    /// </summary>
    public class ClearSequencerFlag : BitFlagsBase
    {
        /// <summary>
        /// Assuming the position counts bits from zero, four flags from position 4 cover bits 4
        /// through 7.
        /// </summary>
        private const ushort BitFlagsPosition = 4;
        private const ushort NumFlags = 4;
        private const TokenKind OpcodeTokenKind = TokenKind.OpcodeClearSeqflag;
        /// <summary>
        /// This token kind feeds both the base constructor and Description, so changing it changes
        /// both.
        /// </summary>
        private const TokenKind BitFlagTokenKind = TokenKind.SeqFlag;
        private const uint AdditionalOpcodeBits = 0x60000000u;
        /// <summary>
        /// These are the same flags as ClearSignal. The two opcodes differ in their token kinds,
        /// extra bits and literal helpers.
        /// </summary>
        private const OpcodeFlags SupportedOpcodeFlags = OpcodeFlags.Source | OpcodeFlags.Capture |
                                                         OpcodeFlags.Match;

        public ClearSequencerFlag(uint opcodeValue)
            : base(opcodeValue,
                OpcodeTokenKind,
                SupportedOpcodeFlags,
                AdditionalOpcodeBits,
                BitFlagTokenKind,
                BitFlagsPosition,
                NumFlags,
                OpcodeLiterals.MakeSeqFlagLiteral,
                OpcodeLiterals.GetSeqFlagValue)
        {
        }

        // This ctor is required for cloning support
        public ClearSequencerFlag() : this(0)
        {
        }

        /// <summary>
        /// Gets a localized description of this opcode.
        /// </summary>
        public static string Description
        {
            get { return GetDescription(BitFlagTokenKind); }
        }
    }
}
