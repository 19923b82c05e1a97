namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class Scan : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        public int ScanCount { get; private set; } = -1;
        public Scan(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeScan, OpcodeFlags.None, 0xF0000002u) { }
        public Scan() : this(0u) { }
        protected override string ArgumentsAsString() { return ScanCount.ToString(System.Globalization.CultureInfo.InvariantCulture); }
        public void UpdateScanCountFromModel(int scanCount)
        {
            if (scanCount <= 0)
            {
                throw new System.ArgumentOutOfRangeException(nameof(scanCount));
            }
            ScanCount = scanCount;
        }
        public static string Description { get { return "(" + NationalInstruments.PatternBasedDigital.Model.Resources.LocalizedStrings.OpcodeNumericArgument + ")"; } }
        public override void ParseDeclaration(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser.TextParser parser)
        {
            System.Collections.Generic.IList<NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token> arguments = parser.ParseOpcodeArgumentListWithSpecificTokenTypesForEachArgument(new[] { NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.DecimalNumber });
            int scanCount;
            if (!int.TryParse(arguments[0].Value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out scanCount) || scanCount <= 0)
            {
                parser.SemanticAnalyzer.ThrowSemaException(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.SemaError.InvalidScanLength, arguments[0].Location, new object[] { arguments[0].Value });
            }
            ScanCount = scanCount;
        }
    }
}
