using System;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex
{
    /// <summary>
    /// Attribute for encoding which type token correpsonds to an opcode.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class OpcodeClassTypeAttribute : Attribute
    {
        /// <summary>
        /// Value is the token type that the marked opcode field corresponds to.
        /// </summary>
        public OpcodeClassTypeAttribute(Type type)
        {
            Value = type;
        }

        public Type Value { get; }
    }
}
