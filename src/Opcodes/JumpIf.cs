namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class JumpIf : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase
    {
        public JumpIf(uint opcodeValue, string targetLabel) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeJumpIf, OpcodeFlags.Match, 0x70000000u, targetLabel, true) { }
        public JumpIf() : this(0u, null) { }
        public static string Description { get { return NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase.GetDescription(true); } }
    }
}
