/*
 * Opcode built on RepeatAndSetLoopBase, which also supplies its usage text; the Source, Capture
 * and Match flags may accompany it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class SetLoop : RepeatAndSetLoopBase
    {
        public SetLoop(uint opcodeValue) : base(opcodeValue, TokenKind.OpcodeSetLoop, OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match, 0x40000000u) { }
        public SetLoop() : this(0u) { }
        public static string Description { get { return GetDescription(); } }
    }
}
