namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class SetSequencerFlag : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.BitFlagsBase
    {
        private const ushort BitFlagsPosition = 0;
        private const ushort NumFlags = 4;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind OpcodeTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeSetSeqflag;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind BitFlagTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.SeqFlag;
        private const uint AdditionalOpcodeBits = 0x60000000u;
        private const NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags SupportedOpcodeFlags = NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match;
        public SetSequencerFlag(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeSeqFlagLiteral, OpcodeLiterals.GetSeqFlagValue) { }
        public SetSequencerFlag() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
}
