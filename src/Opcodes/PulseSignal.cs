namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class PulseSignal : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.BitFlagsBase
    {
        private const ushort BitFlagsPosition = 8;
        private const ushort NumFlags = 4;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind OpcodeTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodePulseSignal;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind BitFlagTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.Event;
        private const uint AdditionalOpcodeBits = 0x90000000u;
        private const NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags SupportedOpcodeFlags = NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match;
        public PulseSignal(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeEventLiteral, OpcodeLiterals.GetEventValue) { }
        public PulseSignal() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
}
