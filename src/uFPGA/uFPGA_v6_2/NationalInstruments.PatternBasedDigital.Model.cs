namespace NationalInstruments.PatternBasedDigital.Model.Opcodes
{
    public class ExitLoopIf : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase
    {
        public ExitLoopIf(uint opcodeValue, string targetLabel) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeExitLoopIf, OpcodeFlags.Match, 0x70004000u, targetLabel, true) { }
        public ExitLoopIf() : this(0u, null) { }
        public static string Description { get { return NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase.GetDescription(true); } }
    }
    public class Halt : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        public Halt(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeHalt, OpcodeFlags.Match, 0xF000000Fu) { }
        public Halt() : this(0u) { }
        public static string Description { get { return null; } }
    }
    public class Jump : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase
    {
        public Jump(uint opcodeValue, string targetLabel) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeJump, OpcodeFlags.Match, 0x700F0000u, targetLabel, false) { }
        public Jump() : this(0u, null) { }
        public static string Description { get { return NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase.GetDescription(false); } }
    }
    public class JumpIf : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase
    {
        public JumpIf(uint opcodeValue, string targetLabel) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeJumpIf, OpcodeFlags.Match, 0x70000000u, targetLabel, true) { }
        public JumpIf() : this(0u, null) { }
        public static string Description { get { return NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.JumpBase.GetDescription(true); } }
    }
    public class KeepAlive : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        public KeepAlive(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeKeepAlive, OpcodeFlags.Match, 0xF0000000u) { }
        public KeepAlive() : this(0u) { }
        public static string Description { get { return null; } }
    }
    public class NoOp : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        private const NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags SupportedOpcodeFlags = NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match;
        public static NationalInstruments.PatternBasedDigital.Model.Opcodes.NoOp Singleton { get; } = new NationalInstruments.PatternBasedDigital.Model.Opcodes.NoOp();
        public NoOp(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeNoOp, SupportedOpcodeFlags, 0u) { }
        public NoOp() : this(0u) { }
        public void AddCompatibleOpcodeFlags(NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags flagsToAdd) { AddOpcodeFlags(flagsToAdd & SupportedOpcodeFlags); }
        public override void AddOpcodeFlags(NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags flagsToAdd)
        {
            if (ReferenceEquals(this, Singleton))
            {
                throw new System.InvalidOperationException();
            }
            base.AddOpcodeFlags(flagsToAdd);
        }
        public static string Description { get { return null; } }
        public override string Name { get { return string.Empty; } }
    }
    public class PulseSignal : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.BitFlagsBase
    {
        private const ushort BitFlagsPosition = 8;
        private const ushort NumFlags = 4;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind OpcodeTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodePulseSignal;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind BitFlagTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.Event;
        private const uint AdditionalOpcodeBits = 0x90000000u;
        private const NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags SupportedOpcodeFlags = NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match;
        public PulseSignal(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeEventLiteral, OpcodeLiterals.GetEventValue) { }
        public PulseSignal() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
    public class ResetTrigger : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.BitFlagsBase
    {
        private const ushort BitFlagsPosition = 4;
        private const ushort NumFlags = 4;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind OpcodeTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeResetTrigger;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind BitFlagTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.Trigger;
        private const uint AdditionalOpcodeBits = 0x90040000u;
        private const NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags SupportedOpcodeFlags = NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match;
        public ResetTrigger(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeTriggerLiteral, OpcodeLiterals.GetTriggerValue) { }
        public ResetTrigger() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
    public class ReturnCode : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        public ReturnCode(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeReturnCode, OpcodeFlags.Match, 0x30000000u) { }
        public ReturnCode() : this(0u) { }
        public static string Description { get { return null; } }
    }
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
    public class SetLoop : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.RepeatAndSetLoopBase
    {
        public SetLoop(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeSetLoop, NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match, 0x40000000u) { }
        public SetLoop() : this(0u) { }
        public static string Description { get { return GetDescription(); } }
    }
    public class Repeat : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.RepeatAndSetLoopBase
    {
        public Repeat(uint opcodeValue) : base(opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeRepeat, NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match, 0x10000000u) { }
        public Repeat() : this(0u) { }
        public static string Description { get { return GetDescription(); } }
    }
    public class SetSequencerFlag : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.BitFlagsBase
    {
        private const ushort BitFlagsPosition = 0;
        private const ushort NumFlags = 4;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind OpcodeTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeSetSeqflag;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind BitFlagTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.SeqFlag;
        private const uint AdditionalOpcodeBits = 0x60000000u;
        private const NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags SupportedOpcodeFlags = NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match;
        public SetSequencerFlag(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeSeqFlagLiteral, OpcodeLiterals.GetSeqFlagValue) { }
        public SetSequencerFlag() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
    public class SetSignal : NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses.BitFlagsBase
    {
        private const ushort BitFlagsPosition = 0;
        private const ushort NumFlags = 4;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind OpcodeTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.OpcodeSetSignal;
        private const NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind BitFlagTokenKind = NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.Event;
        private const uint AdditionalOpcodeBits = 0x90000000u;
        private const NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags SupportedOpcodeFlags = NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Source | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Capture | NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags.Match;
        public SetSignal(uint opcodeValue) : base(opcodeValue, OpcodeTokenKind, SupportedOpcodeFlags, AdditionalOpcodeBits, BitFlagTokenKind, BitFlagsPosition, NumFlags, OpcodeLiterals.MakeEventLiteral, OpcodeLiterals.GetEventValue) { }
        public SetSignal() : this(0u) { }
        public static string Description { get { return GetDescription(BitFlagTokenKind); } }
    }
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
namespace NationalInstruments.PatternBasedDigital.Model.Opcodes.BaseClasses
{
    public abstract class BitFlagsBase : NationalInstruments.PatternBasedDigital.Model.Opcodes.Opcode
    {
        private readonly NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind _bitFlagTokenKind;
        private readonly ushort _bitFlagsPosition;
        private readonly ushort _numFlags;
        private readonly uint _bitFlagsMask;
        private readonly System.Func<ushort, string> _flagIndexToTokenName;
        private readonly System.Func<string, ushort> _tokenNameToFlagIndex;
        private uint _opcodeBits;
        protected BitFlagsBase(uint opcodeValue, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind tokenKind, NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeFlags supportedFlags, uint additionalOpcodeBits, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind bitFlagTokenKind, ushort bitFlagsPosition, ushort numFlags, System.Func<ushort, string> flagIndexToTokenName, System.Func<string, ushort> tokenNameToFlagIndex) : base(opcodeValue, tokenKind, supportedFlags, additionalOpcodeBits)
        {
            _bitFlagTokenKind = bitFlagTokenKind;
            _bitFlagsPosition = bitFlagsPosition;
            _numFlags = numFlags;
            _flagIndexToTokenName = flagIndexToTokenName;
            _tokenNameToFlagIndex = tokenNameToFlagIndex;
            for (ushort flagIndex = 0; flagIndex < _numFlags; flagIndex++)
            {
                _bitFlagsMask |= GetBitMaskForBitFlag(flagIndex);
            }
            _opcodeBits = opcodeValue & _bitFlagsMask;
        }
        private uint GetBitMaskForBitFlag(ushort flagIndex)
        {
            return 1u << (_bitFlagsPosition + flagIndex);
        }
        private System.Collections.Generic.IEnumerable<ushort> GetSetBitFlags()
        {
            for (ushort flagIndex = 0; flagIndex < _numFlags; flagIndex++)
            {
                if ((_opcodeBits & GetBitMaskForBitFlag(flagIndex)) != 0u)
                {
                    yield return flagIndex;
                }
            }
        }
        protected override string ArgumentsAsString() { return string.Join(", ", System.Linq.Enumerable.Select(GetSetBitFlags(), _flagIndexToTokenName)); }
        public override uint AsBitsAndTarget(out string target, out NationalInstruments.PatternBasedDigital.Model.Opcodes.OpcodeTargetReferenceType targetReferenceType) { return base.AsBitsAndTarget(out target, out targetReferenceType) | _opcodeBits; }
        public bool HasAnySetBitFlags() { return System.Linq.Enumerable.Any(GetSetBitFlags()); }
        public override void ParseDeclaration(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser.TextParser parser)
        {
            System.Collections.Generic.List<NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token> flagTokens = new System.Collections.Generic.List<NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token>(_numFlags);
            NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token opcodeToken = parser.CurrentToken;
            parser.ConsumeAndExpectToken(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.SymbolLeftParenthesis);
            parser.ParseCommaDelimitedTokenList(flagTokens, _bitFlagTokenKind, NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind.SymbolRightParenthesis, opcodeToken);
            _opcodeBits &= ~_bitFlagsMask;
            foreach (NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token flagToken in flagTokens)
            {
                uint flagMask = GetBitMaskForBitFlag(_tokenNameToFlagIndex(flagToken.Value));
                if ((_opcodeBits & flagMask) != 0u)
                {
                    string message = string.Format(System.Globalization.CultureInfo.InvariantCulture, NationalInstruments.PatternBasedDigital.Model.Properties.ErrorStrings.DuplicateCommandArgument, flagToken.Value);
                    parser.SemanticAnalyzer.ThrowSemaException(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.SemaError.InvalidCommandArgumentFromModel, flagToken.Location, new object[] { flagToken.Value, message });
                }
                _opcodeBits |= flagMask;
            }
        }
        protected static string GetDescription(NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.TokenKind bitFlagTokenKind) { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0}, [{0}] ...)", NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex.Token.GetTokenName(bitFlagTokenKind)); }
    }
}
