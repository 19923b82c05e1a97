namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class ResetTrigger : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.BitFlagsBase
    {
        private const ushort BitFlagsPosition = 4;
        private const ushort NumFlags = 4;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind OpcodeTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeResetTrigger;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind BitFlagTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.Trigger;
        private const uint AdditionalOpcodeBits = 0x90040000u;
        private const NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags SupportedOpcodeFlags = NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match;
        public ResetTrigger(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeTriggerLiteral, OpcodeLiterals.GetTriggerValue) { }
        public ResetTrigger() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
}
