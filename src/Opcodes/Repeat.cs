namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class Repeat : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.RepeatAndSetLoopBase
    {
        public Repeat(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeRepeat, NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match, 0x10000000u) { }
        public Repeat() : this(0u) { }
        public static string Description { get { return GetDescription(); } }
    }
}
