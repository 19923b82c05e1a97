namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class ExitLoopIf : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase
    {
        public ExitLoopIf(uint opcodeValue, string targetLabel) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeExitLoopIf, OpcodeFlags.Match, 0x70004000u, targetLabel, true) { }
        public ExitLoopIf() : this(0u, null) { }
        public static string Description { get { return NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase.GetDescription(true); } }
    }
}
