/*
 * Opcode with an empty name that allows the Source, Capture and Match flags beside it, plus one
 * shared instance that must not change.
 */
using System;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class NoOp : Opcode
    {
        private const OpcodeFlags SupportedOpcodeFlags = OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match;
        /// <summary>
        /// Shared by all users, so adding flags to it would change every vector that refers to it;
        /// AddOpcodeFlags therefore throws on it.
        /// </summary>
        public static NoOp Singleton { get; } = new NoOp();
        public NoOp(uint opcodeValue) : base(opcodeValue, TokenKind.OpcodeNoOp, SupportedOpcodeFlags, 0u) { }
        public NoOp() : this(0u) { }
        /// <summary>
        /// Drops any flag outside Source, Capture and Match without an error, then adds the rest.
        /// </summary>
        public void AddCompatibleOpcodeFlags(OpcodeFlags flagsToAdd) { AddOpcodeFlags(flagsToAdd & SupportedOpcodeFlags); }
        public override void AddOpcodeFlags(OpcodeFlags flagsToAdd)
        {
            if (ReferenceEquals(this, Singleton))
            {
                throw new InvalidOperationException();
            }
            base.AddOpcodeFlags(flagsToAdd);
        }
        public static string Description { get { return null; } }
        public override string Name { get { return string.Empty; } }
    }
}
