namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class WriteRegister : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        private const ushort WriteRegAddrBitPosition = 16;
        private const uint WriteRegAddrMask = 0xF0000u;
        private const uint WriteRegDataMask = 0xFFFFu;
        private uint _opcodeBits;
        public WriteRegister(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeWriteRegister, OpcodeFlags.Match, 0xA0000000u)
        {
            _opcodeBits |= opcodeValue & (WriteRegAddrMask | WriteRegDataMask);
        }
        public WriteRegister() : this(0u) { }
        protected override string ArgumentsAsString()
        {
            ushort register = (ushort)((_opcodeBits & WriteRegAddrMask) >> WriteRegAddrBitPosition);
            uint data = _opcodeBits & WriteRegDataMask;
            return OpcodeLiterals.MakeRegisterLiteral(register) + ", " + data.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        public override uint AsBitsAndTarget(out string target, out NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeTargetReferenceType targetReferenceType) { return base.AsBitsAndTarget(out target, out targetReferenceType) | _opcodeBits; }
        public static string Description { get { return "(" + NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token.GetTokenName(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.Register) + ", " + NationalInstruments.PatternBasedDigital.Model.Resources.LocalizedStrings.OpcodeNumericArgument + ")"; } }
        public override void ParseDeclaration(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser.TextParser parser)
        {
            System.Collections.Generic.IList<NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token> arguments = parser.ParseOpcodeArgumentListWithSpecificTokenTypesForEachArgument(new[] { NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.Register, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.DecimalNumber });
            ushort register = OpcodeLiterals.GetRegisterValue(arguments[0].Value);
            ushort data;
            if (!ushort.TryParse(arguments[1].Value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out data))
            {
                parser.SemanticAnalyzer.ThrowSemaException(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.SemaError.InvalidUInt16Argument, arguments[1].Location, new object[] { arguments[1].Value });
            }
            _opcodeBits &= ~(WriteRegAddrMask | WriteRegDataMask);
            _opcodeBits |= (uint)register << WriteRegAddrBitPosition | data;
        }
    }
}
