/*
 * Opcode with two pin state arguments, stored as two fields in the instruction word: the first in
 * bits 4 to 6 (mask 0x70) and the second in bits 8 to 10 (mask 0x700). The constructor keeps just
 * those fields of the given value. Parsing validates each argument and rewrites both fields, and
 * the text form and AsBitsAndTarget read them back. Source appears among its supported flags, yet
 * IsCompatible refuses it.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;
using NationalInstruments.PatternBasedDigital.Model.Resources;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class SourceDReplace : Opcode
    {
        /// <summary>
        /// The only pin states parsing accepts; the error message lists them.
        /// </summary>
        private static readonly HashSet<PinState> AllowedPinStatesForSourceDReplaceOpcode = new HashSet<PinState> { PinState.Zero, PinState.One, PinState.X, PinState.L, PinState.H };
        private uint _opcodeBits;
        public SourceDReplace(uint opcodeValue) : base(opcodeValue, TokenKind.OpcodeSourceDReplace, OpcodeFlags.Source | OpcodeFlags.Capture | OpcodeFlags.Match, 0xF0000001u)
        {
            _opcodeBits |= opcodeValue & 0x770u;
        }
        public SourceDReplace() : this(0u) { }
        public override bool IsCompatible(OpcodeFlags opcodeFlag)
        {
            // Any flag set containing Source is refused, even when it also holds other flags; all
            // other sets are left to the base check.
            if ((opcodeFlag & OpcodeFlags.Source) == OpcodeFlags.Source)
            {
                return false;
            }
            return base.IsCompatible(opcodeFlag);
        }
        protected override string ArgumentsAsString()
        {
            // Reverses the shifts in ParseDeclaration: a pin state with value 3 stored as 0x30 in
            // the first field reads back as 3.
            PinState firstReplacement = (PinState)((_opcodeBits & 0x70u) >> 4);
            PinState secondReplacement = (PinState)((_opcodeBits & 0x700u) >> 8);
            return PinStateConverter.PinStateToString(firstReplacement, true) + ", " + PinStateConverter.PinStateToString(secondReplacement, true);
        }
        public override uint AsBitsAndTarget(out string target, out OpcodeTargetReferenceType targetReferenceType) { return base.AsBitsAndTarget(out target, out targetReferenceType) | _opcodeBits; }
        public static string Description { get { return "(" + LocalizedStrings.OpcodeReplacementPinStateArgument + "0, " + LocalizedStrings.OpcodeReplacementPinStateArgument + "1)"; } }
        public override void ParseDeclaration(TextParser parser)
        {
            IList<Token> arguments = parser.ParseOpcodeArgumentListWithSpecificTokenTypesForEachArgument(new[] { TokenKind.PinStates, TokenKind.PinStates });
            PinState firstReplacement = ValidateAndReturnPinStatesTokenValueForSourceDReplaceOpcode(parser, arguments[0]);
            PinState secondReplacement = ValidateAndReturnPinStatesTokenValueForSourceDReplaceOpcode(parser, arguments[1]);
            // Clears both fields before writing them, so values from the constructor do not mix
            // with the parsed ones.
            _opcodeBits &= ~0x770u;
            _opcodeBits |= (uint)firstReplacement << 4;
            _opcodeBits |= (uint)secondReplacement << 8;
        }
        private PinState ValidateAndReturnPinStatesTokenValueForSourceDReplaceOpcode(TextParser parser, Token pinStatesToken)
        {
            bool fromUserInput = parser.Options.FromUserInput;
            PinState pinState = PinState.Unknown;
            // A valid argument is exactly one character that PinStateConverter maps to a pin
            // state, given the parser's FromUserInput option, and that is in the allowed set.
            if (pinStatesToken.Value.Length != 1 || !PinStateConverter.TryGetPinState(pinStatesToken.Value[0], fromUserInput, out pinState) || !AllowedPinStatesForSourceDReplaceOpcode.Contains(pinState))
            {
                string allowedStates = string.Join(", ", AllowedPinStatesForSourceDReplaceOpcode.Select(PinStateConverter.PinStateToChar));
                parser.SemanticAnalyzer.ThrowSemaException(SemaError.InvalidSourceDReplaceArgument, pinStatesToken.Location, pinStatesToken.Value, allowedStates);
            }
            return pinState;
        }
    }
}
