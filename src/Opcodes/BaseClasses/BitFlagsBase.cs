/*
 * Base for opcodes whose only argument is a list of named flags, each stored as one bit in a run
 * of consecutive bits of the instruction word. A derived class fixes where the run starts, how
 * many flags it has, which token kind names a flag, and the two functions that turn a flag index
 * into a token name and back. The constructor keeps only the run's bits of the given opcode value.
 * Parsing replaces those bits from the source text, and both the text form and AsBitsAndTarget
 * read them back.
 */
namespace NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Compiler.FrontEnd;
    using Compiler.FrontEnd.Lex;
    using Compiler.FrontEnd.Parser;
    using Properties;

    public abstract class BitFlagsBase : Opcode
    {
        private readonly TokenKind _bitFlagTokenKind;
        private readonly ushort _bitFlagsPosition;
        private readonly ushort _numFlags;
        /// <summary>
        /// Covers bits _bitFlagsPosition through _bitFlagsPosition + _numFlags - 1; for position 8
        /// and 4 flags the loop below builds 0x100 | 0x200 | 0x400 | 0x800 = 0xF00.
        /// </summary>
        private readonly uint _bitFlagsMask;
        private readonly Func<ushort, string> _flagIndexToTokenName;
        private readonly Func<string, ushort> _tokenNameToFlagIndex;
        /// <summary>
        /// Holds only bits inside _bitFlagsMask; AsBitsAndTarget ORs them into the base class's
        /// result.
        /// </summary>
        private uint _opcodeBits;
        protected BitFlagsBase(uint opcodeValue, TokenKind tokenKind, OpcodeFlags supportedFlags, uint additionalOpcodeBits, TokenKind bitFlagTokenKind, ushort bitFlagsPosition, ushort numFlags, Func<ushort, string> flagIndexToTokenName, Func<string, ushort> tokenNameToFlagIndex) : base(opcodeValue, tokenKind, supportedFlags, additionalOpcodeBits)
        {
            _bitFlagTokenKind = bitFlagTokenKind;
            _bitFlagsPosition = bitFlagsPosition;
            _numFlags = numFlags;
            _flagIndexToTokenName = flagIndexToTokenName;
            _tokenNameToFlagIndex = tokenNameToFlagIndex;
            for (ushort flagIndex = 0; flagIndex < _numFlags; flagIndex++)
            {
                _bitFlagsMask |= GetBitMaskForBitFlag(flagIndex);
            }
            _opcodeBits = opcodeValue & _bitFlagsMask;
        }
        private uint GetBitMaskForBitFlag(ushort flagIndex)
        {
            return 1u << (_bitFlagsPosition + flagIndex);
        }
        /// <summary>
        /// Yields flag indices in ascending order, so the text form lists flags from the lowest bit
        /// to the highest.
        /// </summary>
        private IEnumerable<ushort> GetSetBitFlags()
        {
            for (ushort flagIndex = 0; flagIndex < _numFlags; flagIndex++)
            {
                if ((_opcodeBits & GetBitMaskForBitFlag(flagIndex)) != 0u)
                {
                    yield return flagIndex;
                }
            }
        }
        protected override string ArgumentsAsString() { return string.Join(", ", GetSetBitFlags().Select(_flagIndexToTokenName)); }
        public override uint AsBitsAndTarget(out string target, out OpcodeTargetReferenceType targetReferenceType) { return base.AsBitsAndTarget(out target, out targetReferenceType) | _opcodeBits; }
        public bool HasAnySetBitFlags() { return GetSetBitFlags().Any(); }
        public override void ParseDeclaration(TextParser parser)
        {
            List<Token> flagTokens = new List<Token>(_numFlags);
            Token opcodeToken = parser.CurrentToken;
            parser.ConsumeAndExpectToken(TokenKind.SymbolLeftParenthesis);
            parser.ParseCommaDelimitedTokenList(flagTokens, _bitFlagTokenKind, TokenKind.SymbolRightParenthesis, opcodeToken);
            // Clears the flag bits taken from the constructor's value, so a parse replaces them
            // instead of adding to them, and the duplicate check below sees only flags from this
            // list.
            _opcodeBits &= ~_bitFlagsMask;
            foreach (Token flagToken in flagTokens)
            {
                uint flagMask = GetBitMaskForBitFlag(_tokenNameToFlagIndex(flagToken.Value));
                // A bit already set means the same flag was named earlier in this list.
                if ((_opcodeBits & flagMask) != 0u)
                {
                    string message = string.Format(CultureInfo.InvariantCulture, ErrorStrings.DuplicateCommandArgument, flagToken.Value);
                    parser.SemanticAnalyzer.ThrowSemaException(SemaError.InvalidCommandArgumentFromModel, flagToken.Location, flagToken.Value, message);
                }
                _opcodeBits |= flagMask;
            }
        }
        /// <summary>
        /// Builds the usage text "(X, [X] ...)", where X is the flag token's name.
        /// </summary>
        protected static string GetDescription(TokenKind bitFlagTokenKind) { return string.Format(CultureInfo.InvariantCulture, "({0}, [{0}] ...)", Token.GetTokenName(bitFlagTokenKind)); }
    }
}
