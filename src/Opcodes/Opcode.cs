using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    /// <summary>
    /// Base class for opcodes.
    /// </summary>
    public abstract class Opcode : IOpcode
    {
        /// <summary>
        /// These are the bits that are part of the opcode in vectors
        /// </summary>
        private uint _opcodeBits;

        /// <summary>
        /// Fixed per opcode type; it masks both the constructor's opcodeValue and the Flags getter,
        /// so bits outside it never read back as flags.
        /// </summary>
        private readonly OpcodeFlags _supportedFlags;

        /// <summary>
        /// Separator of opcode flags for group formatting
        /// </summary>
        protected const string SeparatorForGetArgumentsAsString = ", ";

        /// <summary>
        /// Separator of opcode flags for group formatting
        /// </summary>
        protected const string SeparatorForOpcodeFlags = ", ";

        /// <summary>
        /// Only derived classes can create these.
        /// </summary>
        /// <param name="opcodeValue">Assembler opcode value (0-15) in defined in DDCDIGPAT_ASSEMBLER_OPCODE_xxx</param>
        /// <param name="tokenKind">The kind/type of the associated token</param>
        /// <param name="supportedFlags">Flags that are supported on this opcodoe</param>
        /// <param name="additionalOpcodeBits">Additional opcode bits (global or hardware specific)</param>
        protected Opcode(uint opcodeValue, TokenKind tokenKind, OpcodeFlags supportedFlags, uint additionalOpcodeBits)
        {
            TokenKind = tokenKind;
            _supportedFlags = supportedFlags;
            // Additional bits are stored unmasked, so they appear in AsBitsAndTarget whatever the
            // supported flags are.
            _opcodeBits = additionalOpcodeBits;
            // Only supported flag bits survive from opcodeValue. Example: supported Match
            // (0x00200000) with opcodeValue 0x00230000 keeps 0x00200000; the Source and Capture
            // bits are dropped.
            _opcodeBits |= (uint)_supportedFlags & opcodeValue;
        }

        /// <summary>
        /// Only derived classes can create these.
        /// </summary>
        /// <param name="opcodeValue">Assembler opcode value (0-15) in defined in DDCDIGPAT_ASSEMBLER_OPCODE_xxx</param>
        /// <param name="tokenKind">The kind/type of the associated token</param>
        /// <param name="supportedFlags">Flags that are supported on this opcodoe</param>
        /// <param name="additionalOpcodeBits">Additional opcode bits (global or hardware specific)</param>
        /// <param name="target">The firstTarget of the opcode (e.g. branch label etc)</param>
        /// <param name="targetReferenceType"> Whether the target is the vector label or the target label.</param>
        protected Opcode(uint opcodeValue, TokenKind tokenKind, OpcodeFlags supportedFlags, uint additionalOpcodeBits, string target, OpcodeTargetReferenceType targetReferenceType)
            : this(opcodeValue, tokenKind, supportedFlags, additionalOpcodeBits)
        {
            Target = target;
            // Only this constructor sets a target; the other leaves TargetReferenceType at None
            // and Target null.
            TargetReferenceType = targetReferenceType;
        }

        /// <summary>
        /// The parameters on the currently exposed opcodes are all optional, so this must return non-null for all cases or string entry will fail.
        /// </summary>
        /// <returns>String representation of the optional arguments (e.g. counts)</returns>
        protected virtual string ArgumentsAsString()
        {
            // An empty result suppresses the parentheses in FullOpcodeAsString.
            return string.Empty;
        }

        /// <summary>
        /// The target of the opcode (if applicable) in string form.
        /// </summary>
        public string Target { get; protected set; }

        /// <summary>
        /// target reference type.
        /// </summary>
        public OpcodeTargetReferenceType TargetReferenceType { get; }

        /// <summary>
        /// Kind (type) of the assoicated token for this opcode.
        /// </summary>
        protected TokenKind TokenKind { get; }

        /// <summary>
        /// The (mutable) opcode flags for this opcode.
        /// </summary>
        public OpcodeFlags Flags => (OpcodeFlags)(_opcodeBits & (uint)_supportedFlags);

        /// <summary>
        /// Adds the given opcode flags to this opcode.
        /// </summary>
        public virtual void AddOpcodeFlags(OpcodeFlags flagsToAdd)
        {
            // Goes through the virtual IsCompatible so that overrides such as SourceDReplace can
            // reject flags the base type supports.
            if (!IsCompatible(flagsToAdd))
            {
                throw new ArgumentOutOfRangeException(nameof(flagsToAdd));
            }
            // Flags are only added here; nothing in this type clears them.
            _opcodeBits |= (uint)flagsToAdd;
        }

        /// <summary>
        /// Text form of this opcode, when used in conjuction with an argument list.
        /// </summary>
        public virtual string Name => Token.GetTokenName(TokenKind);

        /// <summary>
        /// Get the full expression (as read from file)
        /// </summary>
        /// <returns>The opcodes concetenated.</returns>
        public string FullOpcodeAsString()
        {
            var name = Name;
            var argExpression = ArgumentsAsString();
            if (!string.IsNullOrEmpty(argExpression))
            {
                name += $"({argExpression})";
            }

            // Empty parts are skipped, so no stray separator appears: a named opcode without flags
            // prints just its name, and an empty name prints just the flags.
            return string.Join(SeparatorForGetArgumentsAsString,
                new[] { name, GetOpcodeFlagsAsString(Flags) }.Where(x => !string.IsNullOrEmpty(x)));
        }

        /// <summary>
        /// Gets the opcode flags as string
        /// </summary>
        /// <param name="flags">Flags of the instruction</param>
        /// <returns>String representing the instruction flags.</returns>
        public static string GetOpcodeFlagsAsString(OpcodeFlags flags)
        {
            // The order is always source, capture, match whatever the bit order; None yields an
            // empty string.
            var opcodeFlags = new List<string>();
            if ((flags & OpcodeFlags.Source) != 0)
            {
                opcodeFlags.Add("source");
            }

            if ((flags & OpcodeFlags.Capture) != 0)
            {
                opcodeFlags.Add("capture");
            }

            if ((flags & OpcodeFlags.Match) != 0)
            {
                opcodeFlags.Add("match");
            }

            return string.Join(SeparatorForOpcodeFlags, opcodeFlags);
        }

        /// <summary>
        /// Check if a flag can be added to this opcode.
        /// </summary>
        /// <param name="opcodeFlag">opcode flag to add</param>
        /// <returns>True if the flag is compatible</returns>
        public virtual bool IsCompatible(OpcodeFlags opcodeFlag)
        {
            // True when every requested bit is supported; None is always compatible.
            return (opcodeFlag & _supportedFlags) == opcodeFlag;
        }

        /// <summary>
        /// Rprerpresentation as bits for a vector (logical only and only valid on Rorschard hardware). Any target information should be getted from the
        /// returned out params.
        /// </summary>
        /// <param name="target">Symbol for branch target. Null if N/A.</param>
        /// <param name="targetReferenceType">The target reference type.</param>
        /// <returns>As bits (does not include extra opcode bits).</returns>
        public virtual uint AsBitsAndTarget(out string target, out OpcodeTargetReferenceType targetReferenceType)
        {
            target = Target;
            targetReferenceType = TargetReferenceType;
            // The word holds the additional opcode bits plus any set flags; subclasses may OR in
            // more, as SourceDReplace does.
            return _opcodeBits;
        }

        /// <summary>
        /// We need to handle more than just falow inside the arguments, as several opcodes have special declarations
        /// </summary>
        /// <param name="parser">The token parser</param>
        public virtual void ParseDeclaration(TextParser parser)
        {
        }
    }
}
