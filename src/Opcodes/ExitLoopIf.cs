/*
 * Opcode that takes a target label; it passes true to both the JumpBase constructor and
 * GetDescription, like JumpIf, and only the Match flag may accompany it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class ExitLoopIf : JumpBase
    {
        public ExitLoopIf(uint opcodeValue, string targetLabel) : base(opcodeValue, TokenKind.OpcodeExitLoopIf, OpcodeFlags.Match, 0x70004000u, targetLabel, true) { }
        /// <summary>
        /// Starts with value 0 and no target label.
        /// </summary>
        public ExitLoopIf() : this(0u, null) { }
        public static string Description { get { return GetDescription(true); } }
    }
}
