/*
 * Opcode that writes a 16-bit value to one register. The register number sits in bits 16 to 19
 * (mask 0xF0000) and the data in bits 0 to 15 (mask 0xFFFF). The constructor keeps just those bits
 * of the given value, and parsing rewrites them from a register token and a decimal number. The
 * text form and AsBitsAndTarget read them back, and only Match may accompany it.
 */
using System.Collections.Generic;
using System.Globalization;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;
using NationalInstruments.PatternBasedDigital.Model.Resources;

namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class WriteRegister : Opcode
    {
        private const ushort WriteRegAddrBitPosition = 16;
        private const uint WriteRegAddrMask = 0xF0000u;
        private const uint WriteRegDataMask = 0xFFFFu;
        private uint _opcodeBits;
        public WriteRegister(uint opcodeValue) : base(opcodeValue, TokenKind.OpcodeWriteRegister, OpcodeFlags.Match, 0xA0000000u)
        {
            _opcodeBits |= opcodeValue & (WriteRegAddrMask | WriteRegDataMask);
        }
        public WriteRegister() : this(0u) { }
        protected override string ArgumentsAsString()
        {
            // For stored bits 0x30010 this gives register 3 and data 16.
            ushort register = (ushort)((_opcodeBits & WriteRegAddrMask) >> WriteRegAddrBitPosition);
            uint data = _opcodeBits & WriteRegDataMask;
            return OpcodeLiterals.MakeRegisterLiteral(register) + ", " + data.ToString(CultureInfo.InvariantCulture);
        }
        public override uint AsBitsAndTarget(out string target, out OpcodeTargetReferenceType targetReferenceType) { return base.AsBitsAndTarget(out target, out targetReferenceType) | _opcodeBits; }
        public static string Description { get { return "(" + Token.GetTokenName(TokenKind.Register) + ", " + LocalizedStrings.OpcodeNumericArgument + ")"; } }
        public override void ParseDeclaration(TextParser parser)
        {
            IList<Token> arguments = parser.ParseOpcodeArgumentListWithSpecificTokenTypesForEachArgument(new[] { TokenKind.Register, TokenKind.DecimalNumber });
            ushort register = OpcodeLiterals.GetRegisterValue(arguments[0].Value);
            ushort data;
            // NumberStyles.None allows digits only; values above 65535 fail the ushort parse and
            // are reported as invalid.
            if (!ushort.TryParse(arguments[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out data))
            {
                parser.SemanticAnalyzer.ThrowSemaException(SemaError.InvalidUInt16Argument, arguments[1].Location, arguments[1].Value);
            }
            // Clears both fields so that bits from the constructor do not mix with the parsed
            // ones.
            _opcodeBits &= ~(WriteRegAddrMask | WriteRegDataMask);
            // Shift binds tighter than OR: register 2 and data 1000 give 0x20000 | 0x3E8 =
            // 0x203E8.
            _opcodeBits |= (uint)register << WriteRegAddrBitPosition | data;
        }
    }
}
