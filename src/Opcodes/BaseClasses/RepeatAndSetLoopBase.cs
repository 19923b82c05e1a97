namespace NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses
{
    using System.Globalization;
    using Compiler.FrontEnd;
    using Compiler.FrontEnd.Lex;
    using Compiler.FrontEnd.Parser;
    using Resources;

    /// <summary>
    /// Provides the base class for common code for the re-use/loop family of opcodes that have a numeric argument,
    /// that is, <see cref="Repeat"/>, <see cref="RepeatUntilFailed"/>, <see cref="RepeatUntilMatched"/>, <see cref="SetLoop"/>. 
    /// </summary>
    public abstract class RepeatAndSetLoopBase : Opcode
    {
        private uint _opcodeBits;

        /// <summary>
        /// Base class constructor for derived Repeat, RepeatUntilFailed, RepeatUntilMatched, SetLoop classes.
        /// </summary> 
        /// <param name="opcodeValue">Instruction code for the Repeat/SetLoop Opcode.</param>
        /// <param name="tokenKind">TokenKind for the derived Repeat or SetLoop Opcode.</param>
        /// <param name="supportedFlags">A bitfield to indicate what kind of trigger, if any, this label definition should have.</param> 
        /// <param name="additionalOpcodeBits">Additional bits set by the derived Repeat or SetLoop class, used to determine the actual opcode value.</param>
        protected RepeatAndSetLoopBase(uint opcodeValue, TokenKind tokenKind, OpcodeFlags supportedFlags,
            uint additionalOpcodeBits) : base (opcodeValue, tokenKind, supportedFlags, additionalOpcodeBits)
        {
            // Indicates check if opcode is for register or the decimal value
            if ((opcodeValue & 0x80000u) != 0)
            {
                // Bit 19 selects the register form, where the low 4 bits hold the register number;
                // otherwise the low 16 bits hold the count. For example 0x80003 is register 3 and
                // 0x00064 is a count of 100.
                _opcodeBits |= (opcodeValue & 0xFu) |
                               0x80000u;
            }
            else
            {
                _opcodeBits |= (opcodeValue & 0xFFFFu);
            }
        }

        /// <summary>
        /// Returns the arguments to this opcode (includes everything in between the opening and closing parentheses and excludes the label argument).
        /// </summary>
        protected override string ArgumentsAsString()
        {
            // Indicates check if opcode is for register or the decimal value
            if ((_opcodeBits & 0x80000u) != 0)
            {
                // Only the low 4 bits are read, so register values must fit in 4 bits.
                return OpcodeLiterals.MakeRegisterLiteral((ushort)(_opcodeBits & 0xFu));
            }

            // The cast keeps the count within 0 to 65535.
            return ((ushort)(_opcodeBits & 0xFFFFu)).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Get the bits and the target for this opcode.
        /// </summary>
        /// <param name="target">Returns the target to jump . This is essentially the string argument among the arguments to the opcode whether it be a 
        /// numeric value or the one of the 4 registers  </param>
        /// <param name="targetReferenceType">The reference type.</param>
        /// <returns>bytecode for the opcode</returns>
        public override uint AsBitsAndTarget(out string target, out OpcodeTargetReferenceType targetReferenceType)
        {
            return base.AsBitsAndTarget(out target, out targetReferenceType) | _opcodeBits;
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        public override void ParseDeclaration(TextParser parser)
        {
            // Save the start of the declaration for potential error reporting
            Token opcodeToken = parser.CurrentToken;

            // Argument Parsing
            parser.ConsumeAndExpectToken(TokenKind.SymbolLeftParenthesis);
            parser.ConsumeToken();

            // Clear the argument bits if already set
            if ((_opcodeBits & 0x80000u) != 0)
            {
                // Only the bits of the form currently held are cleared; the other form's bits are
                // already zero, so the new argument starts from a clean field.
                _opcodeBits &= ~(0xFu | 0x80000u);
            }
            else
            {
                _opcodeBits &= ~(0xFFFFu);
            }

            Token countToken = parser.CurrentToken;
            if (countToken.Is(TokenKind.Register))
            {
                // Register values wider than 4 bits would reach bits that ArgumentsAsString does
                // not read back.
                _opcodeBits |= 0x80000u | OpcodeLiterals.GetRegisterValue(countToken.Value);
            }
            else if (countToken.Is(TokenKind.DecimalNumber))
            {
                // countToken.Value Should be a valid value between 1 and 65535
                // Parse the number and set the bits
                ushort repeatCount;
                // NumberStyles.None rejects signs, whitespace and separators, a value above 65535
                // fails the ushort parse, and zero is rejected, so the count is 1 to 65535.
                if (!ushort.TryParse(countToken.Value, NumberStyles.None, CultureInfo.InvariantCulture, out repeatCount) || repeatCount == 0)
                {
                    parser.SemanticAnalyzer.ThrowSemaException(SemaError.InvalidRepeatCount, countToken.Location);
                }
                _opcodeBits |= repeatCount;
            }
            else
            {
                parser.ThrowInvalidCommandArgumentException(countToken, opcodeToken, string.Format(
                    CultureInfo.CurrentCulture,
                    LocalizedStrings.OrListTwoItems,
                    Token.GetTokenName(TokenKind.Register),
                    Token.GetTokenName(TokenKind.DecimalNumber)));
            }
            // The count or register must be the only argument.
            parser.ConsumeAndExpectToken(TokenKind.SymbolRightParenthesis);
        }

        /// <summary>
        /// Utility method for get a description of this opcode.
        /// </summary>
        /// <returns>description of this repeat opcode.</returns>
        protected static string GetDescription()
        {
            return $"({Token.GetTokenName(TokenKind.Register)}|{LocalizedStrings.OpcodeNumericArgument})";
        }
    }
}
