namespace NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses
{
    public abstract class BitFlagsBase : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        private readonly NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind _bitFlagTokenKind;
        private readonly ushort _bitFlagsPosition;
        private readonly ushort _numFlags;
        private readonly uint _bitFlagsMask;
        private readonly System.Func<ushort, string> _flagIndexToTokenName;
        private readonly System.Func<string, ushort> _tokenNameToFlagIndex;
        private uint _opcodeBits;
        protected BitFlagsBase(uint opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind tokenKind, NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags supportedFlags, uint additionalOpcodeBits, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind bitFlagTokenKind, ushort bitFlagsPosition, ushort numFlags, System.Func<ushort, string> flagIndexToTokenName, System.Func<string, ushort> tokenNameToFlagIndex) : base(opcodeValue, tokenKind, supportedFlags, additionalOpcodeBits)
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
        private System.Collections.Generic.IEnumerable<ushort> GetSetBitFlags()
        {
            for (ushort flagIndex = 0; flagIndex < _numFlags; flagIndex++)
            {
                if ((_opcodeBits & GetBitMaskForBitFlag(flagIndex)) != 0u)
                {
                    yield return flagIndex;
                }
            }
        }
        protected override string ArgumentsAsString() { return string.Join(", ", System.Linq.Enumerable.Select(GetSetBitFlags(), _flagIndexToTokenName)); }
        public override uint AsBitsAndTarget(out string target, out NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeTargetReferenceType targetReferenceType) { return base.AsBitsAndTarget(out target, out targetReferenceType) | _opcodeBits; }
        public bool HasAnySetBitFlags() { return System.Linq.Enumerable.Any(GetSetBitFlags()); }
        public override void ParseDeclaration(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser.TextParser parser)
        {
            System.Collections.Generic.List<NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token> flagTokens = new System.Collections.Generic.List<NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token>(_numFlags);
            NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token opcodeToken = parser.CurrentToken;
            parser.ConsumeAndExpectToken(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.SymbolLeftParenthesis);
            parser.ParseCommaDelimitedTokenList(flagTokens, _bitFlagTokenKind, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.SymbolRightParenthesis, opcodeToken);
            _opcodeBits &= ~_bitFlagsMask;
            foreach (NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token flagToken in flagTokens)
            {
                uint flagMask = GetBitMaskForBitFlag(_tokenNameToFlagIndex(flagToken.Value));
                if ((_opcodeBits & flagMask) != 0u)
                {
                    string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, NationalInstruments.PatternBasedDigital.Model.Properties.ErrorStrings.DuplicateCommandArgument, flagToken.Value);
                    parser.SemanticAnalyzer.ThrowSemaException(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.SemaError.InvalidCommandArgumentFromModel, flagToken.Location, new object[] { flagToken.Value, message });
                }
                _opcodeBits |= flagMask;
            }
        }
        protected static string GetDescription(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind bitFlagTokenKind) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, [{0}] ...)", NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token.GetTokenName(bitFlagTokenKind)); }
    }
}
