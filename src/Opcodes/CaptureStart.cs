/*
 * Models the capture_start opcode, whose one argument names a capture waveform. ParseDeclaration
 * accepts the form opcode ( identifier ), passes the opcode and waveform tokens to the semantic
 * analyzer, then stores the name in Target. ArgumentsAsString returns that same Target as the
 * opcode's argument text.
 */
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;
using NationalInstruments.PatternBasedDigital.Model.Resources;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    /// <summary>
    /// Defines a "capture_start", which requires a waveform name to be specified.
    /// </summary>
    public class CaptureStart : Opcode
    {
        /// <summary>
        /// The waveform name becomes the opcode's target, tagged as a capture-waveform reference.
        /// </summary>
        public CaptureStart(uint opcodeValue, string waveform)
            : base(opcodeValue,
                TokenKind.OpcodeCaptureStart,
                OpcodeFlags.Source | OpcodeFlags.Match,
                0xC0004000u,
                waveform,
                OpcodeTargetReferenceType.CaptureWaveform)             
        {
        }

        // This ctor is required for cloning support
        public CaptureStart() : this(0, null)
        {
        }

        protected override string ArgumentsAsString()
        {
            return base.Target;
        }

        /// <summary>
        /// Parses the declaration.
        /// </summary>
        /// <param name="parser">The parser.</param>
        public override void ParseDeclaration(TextParser parser)
        {
            // The opcode token is kept so errors and the analyzer can point back at the command
            // itself.
            Token opcodeToken = parser.CurrentToken;

            parser.ConsumeAndExpectToken(TokenKind.SymbolLeftParenthesis);
            parser.ConsumeToken();

            Token waveformToken = parser.CurrentToken;
            if (!waveformToken.Is(TokenKind.Identifier, false))
            {
                // A number, symbol or missing argument is reported against both the argument and
                // the opcode token.
                parser.ThrowInvalidCommandArgumentException(waveformToken, opcodeToken, Token.GetTokenName(TokenKind.Identifier));
            }
            parser.SemanticAnalyzer.HandleCaptureStartOpcode(opcodeToken, waveformToken);
            Target = waveformToken.Value;

            // A second argument, or anything else before the closing parenthesis, fails this
            // check.
            parser.ConsumeAndExpectToken(TokenKind.SymbolRightParenthesis);
        }

        /// <summary>
        /// Gets a localized description of this opcode.
        /// </summary>
        public static string Description
        {
            // Shows the localized waveform argument text in parentheses, matching the syntax
            // ParseDeclaration accepts.
            get { return "(" + LocalizedStrings.OpcodeWaveformArgument + ")"; }
        }
    }
}
