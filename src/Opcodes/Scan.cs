/*
 * Opcode that carries a positive scan count, set either by the model or by parsing its one decimal
 * argument. It allows no opcode flags beside it. Its text form prints the count.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;
using NationalInstruments.PatternBasedDigital.Model.Resources;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class Scan : Opcode
    {
        /// <summary>
        /// Stays -1 until a count is set, so the text form of an unset scan is "-1".
        /// </summary>
        public int ScanCount { get; private set; } = -1;
        public Scan(uint opcodeValue) : base(opcodeValue, TokenKind.OpcodeScan, OpcodeFlags.None, 0xF0000002u) { }
        public Scan() : this(0u) { }
        protected override string ArgumentsAsString() { return ScanCount.ToString(CultureInfo.InvariantCulture); }
        public void UpdateScanCountFromModel(int scanCount)
        {
            // Zero and negative counts are rejected here, the same range that parsing enforces.
            if (scanCount <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(scanCount));
            }
            ScanCount = scanCount;
        }
        public static string Description { get { return "(" + LocalizedStrings.OpcodeNumericArgument + ")"; } }
        public override void ParseDeclaration(TextParser parser)
        {
            // Expects exactly one argument, a decimal number token.
            IList<Token> arguments = parser.ParseOpcodeArgumentListWithSpecificTokenTypesForEachArgument(new[] { TokenKind.DecimalNumber });
            int scanCount;
            // NumberStyles.None accepts digits only, with no sign or whitespace; text above
            // int.MaxValue fails TryParse, and "0" fails the positive check.
            if (!int.TryParse(arguments[0].Value, NumberStyles.None, CultureInfo.InvariantCulture, out scanCount) || scanCount <= 0)
            {
                parser.SemanticAnalyzer.ThrowSemaException(SemaError.InvalidScanLength, arguments[0].Location, arguments[0].Value);
            }
            ScanCount = scanCount;
        }
    }
}
