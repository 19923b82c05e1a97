namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class SourceStart : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        public SourceStart(uint opcodeValue, string waveform) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeSourceStart, OpcodeFlags.Capture | OpcodeFlags.Match, 0xB0000000u, waveform, OpcodeTargetReferenceType.SourceWaveform) { }
        public SourceStart() : this(0u, null) { }
        protected override string ArgumentsAsString() { return Target; }
        public static string Description { get { return "(" + NationalInstruments.PatternBasedDigital.Model.Resources.LocalizedStrings.OpcodeWaveformArgument + ")" + System.Environment.NewLine + System.Environment.NewLine + NationalInstruments.PatternBasedDigital.Model.Resources.LocalizedStrings.OpcodeSourceStartDescriptionDetails; } }
        public override void ParseDeclaration(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser.TextParser parser)
        {
            NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token opcodeToken = parser.CurrentToken;
            parser.ConsumeAndExpectToken(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.SymbolLeftParenthesis);
            parser.ConsumeToken();
            NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token waveformToken = parser.CurrentToken;
            if (!waveformToken.Is(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.Identifier, false))
            {
                parser.ThrowInvalidCommandArgumentException(waveformToken, opcodeToken, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token.GetTokenName(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.Identifier));
            }
            parser.SemanticAnalyzer.HandleSourceStartOpcode(opcodeToken, waveformToken);
            Target = waveformToken.Value;
            parser.ConsumeAndExpectToken(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.SymbolRightParenthesis);
        }
    }
}
