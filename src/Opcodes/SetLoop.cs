namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class SetLoop : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.RepeatAndSetLoopBase
    {
        public SetLoop(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeSetLoop, NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match, 0x40000000u) { }
        public SetLoop() : this(0u) { }
        public static string Description { get { return GetDescription(); } }
    }
}
