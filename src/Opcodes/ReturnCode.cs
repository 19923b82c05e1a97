namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class ReturnCode : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        public ReturnCode(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeReturnCode, OpcodeFlags.Match, 0x30000000u) { }
        public ReturnCode() : this(0u) { }
        public static string Description { get { return null; } }
    }
}
