/*
 * Argumentless opcode with no usage text that allows only the Match flag beside it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class KeepAlive : Opcode
    {
        public KeepAlive(uint opcodeValue) : base(opcodeValue, TokenKind.OpcodeKeepAlive, OpcodeFlags.Match, 0xF0000000u) { }
        public KeepAlive() : this(0u) { }
        public static string Description { get { return null; } }
    }
}
