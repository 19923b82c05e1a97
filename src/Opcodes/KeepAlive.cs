namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class KeepAlive : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        public KeepAlive(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeKeepAlive, OpcodeFlags.Match, 0xF0000000u) { }
        public KeepAlive() : this(0u) { }
        public static string Description { get { return null; } }
    }
}
