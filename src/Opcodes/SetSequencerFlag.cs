/*
 * Flag-list opcode whose up to four sequencer flags sit in bits 0 to 3 (mask 0xF), converted
 * between names and indices by the seqflag literal functions. Naming flags 0 and 3 sets 0x1 | 0x8
 * = 0x9; Source, Capture and Match may accompany it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class SetSequencerFlag : BitFlagsBase
    {
        private const ushort BitFlagsPosition = 0;
        private const ushort NumFlags = 4;
        private const TokenKind OpcodeTokenKind = TokenKind.OpcodeSetSeqflag;
        private const TokenKind BitFlagTokenKind = TokenKind.SeqFlag;
        private const uint AdditionalOpcodeBits = 0x60000000u;
        private const OpcodeFlags SupportedOpcodeFlags = OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match;
        public SetSequencerFlag(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeSeqFlagLiteral, OpcodeLiterals.GetSeqFlagValue) { }
        public SetSequencerFlag() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
}
