/*
 * Flag-list opcode whose up to four event flags sit in bits 0 to 3 (mask 0xF). It uses the same
 * event token kind and other bits as PulseSignal, so the two differ only in flag position. Naming
 * flag indices 1 and 2 sets 0x2 | 0x4 = 0x6.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class SetSignal : BitFlagsBase
    {
        private const ushort BitFlagsPosition = 0;
        private const ushort NumFlags = 4;
        private const TokenKind OpcodeTokenKind = TokenKind.OpcodeSetSignal;
        private const TokenKind BitFlagTokenKind = TokenKind.Event;
        private const uint AdditionalOpcodeBits = 0x90000000u;
        private const OpcodeFlags SupportedOpcodeFlags = OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match;
        public SetSignal(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeEventLiteral, OpcodeLiterals.GetEventValue) { }
        public SetSignal() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
}
