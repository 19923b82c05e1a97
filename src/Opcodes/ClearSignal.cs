using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    /// <summary>
    /// Defines a "clear_signal" which contains an 4-bit wide bit field to specify
    /// which signals to clear.
    /// </summary>
    public class ClearSignal : BitFlagsBase
    {
        private const ushort BitFlagsPosition = 4;
        private const ushort NumFlags = 4;
        private const TokenKind OpcodeTokenKind = TokenKind.OpcodeClearSignal;
        /// <summary>
        /// Signals are written as Event tokens, which matches the Event literal helpers passed to
        /// the base below.
        /// </summary>
        private const TokenKind BitFlagTokenKind = TokenKind.Event;
        /// <summary>
        /// This value differs from ClearSequencerFlag's, which otherwise uses the same position,
        /// width and opcode flags.
        /// </summary>
        private const uint AdditionalOpcodeBits = 0x90000000u;
        private const OpcodeFlags SupportedOpcodeFlags = OpcodeFlags.Source | OpcodeFlags.Capture |
                                                         OpcodeFlags.Match;

        public ClearSignal(uint opcodeValue)
            : base(opcodeValue,
                OpcodeTokenKind,
                SupportedOpcodeFlags,
                AdditionalOpcodeBits,
                BitFlagTokenKind,
                BitFlagsPosition,
                NumFlags,
                OpcodeLiterals.MakeEventLiteral,
                OpcodeLiterals.GetEventValue)
        {
        }

        // This ctor is required for cloning support
        public ClearSignal() : this(0)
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
