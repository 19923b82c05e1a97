namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class SourceDReplace : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        private static readonly System.Collections.Generic.HashSet<PinState> AllowedPinStatesForSourceDReplaceOpcode = new System.Collections.Generic.HashSet<PinState> { PinState.Zero, PinState.One, PinState.X, PinState.L, PinState.H };
        private uint _opcodeBits;
        public SourceDReplace(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeSourceDReplace, OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match, 0xF0000001u)
        {
            _opcodeBits |= opcodeValue & 0x770u;
        }
        public SourceDReplace() : this(0u) { }
        public override bool IsCompatible(NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags opcodeFlag)
        {
            if ((opcodeFlag & OpcodeFlags.Source) == OpcodeFlags.Source)
            {
                return false;
            }
            return base.IsCompatible(opcodeFlag);
        }
        protected override string ArgumentsAsString()
        {
            PinState firstReplacement = (PinState)((_opcodeBits & 0x70u) >> 4);
            PinState secondReplacement = (PinState)((_opcodeBits & 0x700u) >> 8);
            return PinStateConverter.PinStateToString(firstReplacement, true) + ", " + PinStateConverter.PinStateToString(secondReplacement, true);
        }
        public override uint AsBitsAndTarget(out string target, out NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeTargetReferenceType targetReferenceType) { return base.AsBitsAndTarget(out target, out targetReferenceType) | _opcodeBits; }
        public static string Description { get { return "(" + NationalInstruments.PatternBasedDigital.Model.Resources.LocalizedStrings.OpcodeReplacementPinStateArgument + "0, " + NationalInstruments.PatternBasedDigital.Model.Resources.LocalizedStrings.OpcodeReplacementPinStateArgument + "1)"; } }
        public override void ParseDeclaration(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser.TextParser parser)
        {
            System.Collections.Generic.IList<NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token> arguments = parser.ParseOpcodeArgumentListWithSpecificTokenTypesForEachArgument(new[] { NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.PinStates, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.PinStates });
            PinState firstReplacement = ValidateAndReturnPinStatesTokenValueForSourceDReplaceOpcode(parser, arguments[0]);
            PinState secondReplacement = ValidateAndReturnPinStatesTokenValueForSourceDReplaceOpcode(parser, arguments[1]);
            _opcodeBits &= ~0x770u;
            _opcodeBits |= (uint)firstReplacement << 4;
            _opcodeBits |= (uint)secondReplacement << 8;
        }
        private PinState ValidateAndReturnPinStatesTokenValueForSourceDReplaceOpcode(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser.TextParser parser, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token pinStatesToken)
        {
            bool fromUserInput = parser.Options.FromUserInput;
            PinState pinState = PinState.Unknown;
            if (pinStatesToken.Value.Length != 1 || !PinStateConverter.TryGetPinState(pinStatesToken.Value[0], fromUserInput, out pinState) || !AllowedPinStatesForSourceDReplaceOpcode.Contains(pinState))
            {
                string allowedStates = string.Join<char>(", ", System.Linq.Enumerable.Select<PinState, char>(AllowedPinStatesForSourceDReplaceOpcode, PinStateConverter.PinStateToChar));
                parser.SemanticAnalyzer.ThrowSemaException(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.SemaError.InvalidSourceDReplaceArgument, pinStatesToken.Location, new object[] { pinStatesToken.Value, allowedStates });
            }
            return pinState;
        }
    }
}
