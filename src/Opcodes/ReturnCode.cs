/*
 * Argumentless opcode with no usage text that allows only the Match flag beside it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class ReturnCode : Opcode
    {
        public ReturnCode(uint opcodeValue) : base(opcodeValue, TokenKind.OpcodeReturnCode, OpcodeFlags.Match, 0x30000000u) { }
        public ReturnCode() : this(0u) { }
        public static string Description { get { return null; } }
    }
}
