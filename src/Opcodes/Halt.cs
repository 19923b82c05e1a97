/*
 * Opcode with no arguments and no usage text, which allows only the Match flag beside it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class Halt : Opcode
    {
        public Halt(uint opcodeValue) : base(opcodeValue, TokenKind.OpcodeHalt, OpcodeFlags.Match, 0xF000000Fu) { }
        public Halt() : this(0u) { }
        public static string Description { get { return null; } }
    }
}
