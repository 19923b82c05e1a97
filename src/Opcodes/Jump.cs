/*
 * Label-target opcode that differs from JumpIf and ExitLoopIf in passing false to the JumpBase
 * constructor and to GetDescription; only Match may accompany it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class Jump : JumpBase
    {
        public Jump(uint opcodeValue, string targetLabel) : base(opcodeValue, TokenKind.OpcodeJump, OpcodeFlags.Match, 0x700F0000u, targetLabel, false) { }
        public Jump() : this(0u, null) { }
        public static string Description { get { return GetDescription(false); } }
    }
}
