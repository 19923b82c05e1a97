namespace NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses
{
    using System;
    using System.Linq;
    using System.Text;
    using Compiler.FrontEnd.Lex;
    using Compiler.FrontEnd.Parser;
    using Resources;

    /// <summary>
    /// Provides the base class for common code for the <see cref="Conditional"/> and <see cref="Unconditional"/> jump command family of
    /// opcodes.
    /// </summary>
    public abstract class JumpBase : Opcode
    {
        private uint _opcodeBits;

        /// <summary>
        /// Gets a value indicating whether this command is conditional.
        /// </summary>
        /// <value><see langword="true"/> if this command is conditional; otherwise, <see langword="false"/> if this command is unconditional.</value>
        private bool IsConditional { get; }

        /// <summary>
        /// Base class constructor for derived Jump classes. This constructor sets bits for conditional if the derived 
        /// class is Conditional.
        /// </summary> 
        /// <param name="opcodeValue">Instruction code for the Jump Opcode.</param>
        /// <param name="tokenKind">TokenKind for the derived Jump Opcode.</param>
        /// <param name="supportedFlags">A bitfield to indicate what kind of trigger, if any, this label definition should have.</param> 
        /// <param name="additionalOpcodeBits">Additional bits set by the derived class, used to determine the actual opcode value.</param>
        /// <param name="targetLabel">If <paramref name="opcodeValue"/> represents a command that references a label, this is that target label.</param>
        /// <param name="isConditional">True if the derived opcode is conditional.</param>
        protected JumpBase(uint opcodeValue, TokenKind tokenKind, OpcodeFlags supportedFlags,
            uint additionalOpcodeBits, string targetLabel, 
            bool isConditional) : 
            base (opcodeValue, tokenKind, supportedFlags, additionalOpcodeBits, targetLabel, OpcodeTargetReferenceType.Label)
        {
            IsConditional = isConditional;
            if (IsConditional)
            {
                // Only the condition bits are kept: 0x8000 is negation and bits 16 to 19 hold the
                // condition code.
                _opcodeBits |= opcodeValue & 0xF8000u;
            }
        }

        /// <summary>
        /// Gets the compiler literal that represents the condition of the jump condition code bits in an opcode.
        /// </summary>
        /// <param name="jumpCondition">The jump condition.</param>
        /// <returns>A compiler literal that represents the jump condition.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">Unexpected jump condition.</exception>
        private static string GetConditionLiteralFromJumpConditionCode(uint jumpCondition)
        {
            // Codes 0 to 3 are sequencer flags, 4 to 7 triggers, 8 matched and 9 failed; any other
            // code throws.
            switch (jumpCondition)
            {
                case 0x00000u:
                    return OpcodeLiterals.MakeSeqFlagLiteral(0);
                case 0x10000u:
                    return OpcodeLiterals.MakeSeqFlagLiteral(1);
                case 0x20000u:
                    return OpcodeLiterals.MakeSeqFlagLiteral(2);
                case 0x30000u:
                    return OpcodeLiterals.MakeSeqFlagLiteral(3);
                case 0x40000u:
                    return OpcodeLiterals.MakeTriggerLiteral(0);
                case 0x50000u:
                    return OpcodeLiterals.MakeTriggerLiteral(1);
                case 0x60000u:
                    return OpcodeLiterals.MakeTriggerLiteral(2);
                case 0x70000u:
                    return OpcodeLiterals.MakeTriggerLiteral(3);
                case 0x80000u:
                    return OpcodeLiterals.Matched;
                case 0x90000u:
                    return OpcodeLiterals.Failed;
                default:
                    throw new ArgumentOutOfRangeException(nameof(jumpCondition));
            }
        }

        /// <summary>
        /// Returns the arguments to this opcode (includes everything in between the opening and closing parentheses and excludes the label argument).
        /// </summary>
        /// <returns>An string that represents the arguments to this opcode.</returns>
        protected override string ArgumentsAsString()
        {
            var arguments = new StringBuilder();
            if (IsConditional)
            {
                // The negation bit is written as a leading '!'.
                if ((_opcodeBits & 0x8000u) != 0)
                {
                    arguments.Append('!');
                }
                // The mask drops the negation bit so only the condition code is looked up.
                arguments.Append(GetConditionLiteralFromJumpConditionCode(_opcodeBits & 0xF0000u));
                arguments.Append(", "); // Comma and separator explicit
            }

            // Target may be null when the opcode was built without a label.
            if (Target != null)
            {
                arguments.Append(Target);
            }

            return arguments.ToString();
        }

        /// <summary>
        /// Get the bits and the target for this opcode.
        /// </summary>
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
            // Moves past the opening parenthesis so the current token is the first argument.
            parser.ConsumeToken();

            if (IsConditional)
            {
                // Old condition and negation bits are cleared so a repeated parse replaces them.
                _opcodeBits &= ~0xF8000u;
                if (parser.CurrentToken.Is(TokenKind.SymbolExclamationMark))
                {
                    _opcodeBits |= 0x8000u;
                    parser.ConsumeToken();
                }

                Token conditionToken = parser.CurrentToken;
                if (conditionToken.Is(TokenKind.Trigger))
                {
                    uint triggerValue = OpcodeLiterals.GetTriggerValue(conditionToken.Value);
                    // Trigger n becomes code 4 + n; for example trigger 2 gives 0x40000 | 0x20000
                    // = 0x60000. Only values 0 to 3 decode back to a literal.
                    _opcodeBits |= 0x40000u | (triggerValue << 16);
                }
                else if (conditionToken.Is(TokenKind.SeqFlag))
                {
                    uint seqFlagValue = OpcodeLiterals.GetSeqFlagValue(conditionToken.Value);
                    // Sequencer flag n becomes code n; for example flag 3 gives 0x30000.
                    _opcodeBits |= seqFlagValue << 16;
                }
                else if (conditionToken.Is(TokenKind.OpcodeArgMatched))
                {
                    // Matched is code 8 and failed is code 9, matching the table in
                    // GetConditionLiteralFromJumpConditionCode.
                    _opcodeBits |= 0x80000u;
                }
                else if (conditionToken.Is(TokenKind.OpcodeArgFailed))
                {
                    _opcodeBits |= 0x90000u;
                }
                else
                {
                    parser.ThrowInvalidCommandArgumentException(conditionToken, opcodeToken,
                        $"{Token.GetTokenName(TokenKind.Trigger)}, {Token.GetTokenName(TokenKind.SeqFlag)}, {Token.GetTokenName(TokenKind.OpcodeArgMatched)}, or {Token.GetTokenName(TokenKind.OpcodeArgFailed)}");
                }

                // A comma must follow the condition; the label comes after it.
                parser.ConsumeAndExpectToken(TokenKind.SymbolComma);
                parser.ConsumeToken();
            }

            Token labelToken = parser.CurrentToken;
            if (!labelToken.Is(TokenKind.Identifier))
            {
                parser.ThrowInvalidCommandArgumentException(labelToken, opcodeToken, Token.GetTokenName(TokenKind.Identifier));
            }
            // The label is checked by the semantic analyzer before it is stored as the target.
            parser.SemanticAnalyzer.CheckCommandLabelReference(labelToken);
            Target = labelToken.Value;

            // The label must be the last argument.
            parser.ConsumeAndExpectToken(TokenKind.SymbolRightParenthesis);
        }

        /// <summary>
        /// Utility method for get a description of this opcode.
        /// </summary>
        protected static string GetDescription(bool isConditional)
        {
            if (isConditional)
            {
                var triggerStrings = string.Join("|", Token.GetTokenName(TokenKind.OpcodeArgMatched),
                    Token.GetTokenName(TokenKind.OpcodeArgFailed), Token.GetTokenName(TokenKind.Trigger),
                    Token.GetTokenName(TokenKind.SeqFlag));
                // For example "([!]matched|failed|trigger|seqflag, label)", with the names taken
                // from the token table.
                return $"([!]{triggerStrings}, {LocalizedStrings.OpcodeLabelArgument})";
            }

            return $"({LocalizedStrings.OpcodeLabelArgument})";
        }
    }
}
