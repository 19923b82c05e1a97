/*
 * Flag-list opcode whose up to four trigger flags sit in bits 4 to 7 (mask 0xF0), converted
 * between names and indices by the trigger literal functions. Naming trigger indices 1 and 3 sets
 * 0x20 | 0x80 = 0xA0; Source, Capture and Match may accompany it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class ResetTrigger : BitFlagsBase
    {
        private const ushort BitFlagsPosition = 4;
        private const ushort NumFlags = 4;
        private const TokenKind OpcodeTokenKind = TokenKind.OpcodeResetTrigger;
        private const TokenKind BitFlagTokenKind = TokenKind.Trigger;
        private const uint AdditionalOpcodeBits = 0x90040000u;
        private const OpcodeFlags SupportedOpcodeFlags = OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match;
        public ResetTrigger(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeTriggerLiteral, OpcodeLiterals.GetTriggerValue) { }
        public ResetTrigger() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
}
