/*
 * Opcode built on RepeatAndSetLoopBase, which also supplies its usage text; the Source, Capture
 * and Match flags may accompany it.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class Repeat : RepeatAndSetLoopBase
    {
        public Repeat(uint opcodeValue) : base(opcodeValue, TokenKind.OpcodeRepeat, OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match, 0x10000000u) { }
        public Repeat() : this(0u) { }
        public static string Description { get { return GetDescription(); } }
    }
}
