namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class Halt : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        public Halt(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeHalt, OpcodeFlags.Match, 0xF000000Fu) { }
        public Halt() : this(0u) { }
        public static string Description { get { return null; } }
    }
}
