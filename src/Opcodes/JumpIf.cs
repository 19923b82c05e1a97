/*
 * Label-target opcode built like ExitLoopIf, passing true to JumpBase and GetDescription, with
 * only the Match flag allowed beside it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class JumpIf : JumpBase
    {
        public JumpIf(uint opcodeValue, string targetLabel) : base(opcodeValue, TokenKind.OpcodeJumpIf, OpcodeFlags.Match, 0x70000000u, targetLabel, true) { }
        public JumpIf() : this(0u, null) { }
        public static string Description { get { return GetDescription(true); } }
    }
}
