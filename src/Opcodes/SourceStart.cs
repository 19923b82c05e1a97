/*
 * Opcode whose argument names a source waveform, kept as its target with the SourceWaveform
 * reference type. Only Capture and Match may accompany it. Parsing reads the name, lets the
 * semantic analyzer handle it, and stores it as the target, which the text form prints back.
 */
using System;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;
using NationalInstruments.PatternBasedDigital.Model.Resources;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class SourceStart : Opcode
    {
        public SourceStart(uint opcodeValue, string waveform) : base(opcodeValue, TokenKind.OpcodeSourceStart, OpcodeFlags.Capture | OpcodeFlags.Match, 0xB0000000u, waveform, OpcodeTargetReferenceType.SourceWaveform) { }
        public SourceStart() : this(0u, null) { }
        protected override string ArgumentsAsString() { return Target; }
        public static string Description { get { return "(" + LocalizedStrings.OpcodeWaveformArgument + ")" + Environment.NewLine + Environment.NewLine + LocalizedStrings.OpcodeSourceStartDescriptionDetails; } }
        public override void ParseDeclaration(TextParser parser)
        {
            // Kept so that an argument error can point at the opcode as well as the bad token.
            Token opcodeToken = parser.CurrentToken;
            parser.ConsumeAndExpectToken(TokenKind.SymbolLeftParenthesis);
            // Moves from the opening parenthesis onto the argument token.
            parser.ConsumeToken();
            Token waveformToken = parser.CurrentToken;
            if (!waveformToken.Is(TokenKind.Identifier, false))
            {
                parser.ThrowInvalidCommandArgumentException(waveformToken, opcodeToken, Token.GetTokenName(TokenKind.Identifier));
            }
            // Runs before Target is set and before the closing parenthesis is checked.
            parser.SemanticAnalyzer.HandleSourceStartOpcode(opcodeToken, waveformToken);
            Target = waveformToken.Value;
            parser.ConsumeAndExpectToken(TokenKind.SymbolRightParenthesis);
        }
    }
}
