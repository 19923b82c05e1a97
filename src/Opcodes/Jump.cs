namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class Jump : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase
    {
        public Jump(uint opcodeValue, string targetLabel) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeJump, OpcodeFlags.Match, 0x700F0000u, targetLabel, false) { }
        public Jump() : this(0u, null) { }
        public static string Description { get { return NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase.GetDescription(false); } }
    }
}
