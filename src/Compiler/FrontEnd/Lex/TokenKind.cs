namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex
{
    /// <summary>
    /// The kinds of tokens in pattern source text.
    /// </summary>
    /// <remarks>
    /// <see cref="Token"/> relies on the order: the ambiguous kinds lie between <see cref="SeqFlag"/> and <see cref="EndOfFile"/>,
    /// the opcodes between <see cref="OpcodeCall"/> and <see cref="OpcodeWriteRegister"/>, the opcode flags between
    /// <see cref="OpcodeFlagSource"/> and <see cref="OpcodeFlagMatch"/>. Every other kind has a unique <see cref="NameAttribute"/>,
    /// which is its keyword or symbol; every opcode kind also names its opcode class.
    /// </remarks>
    public enum TokenKind
    {
        /// <summary>The file format version keyword.</summary>
        [Name("file_format_version")]
        KeywordVersion,

        /// <summary>The export declaration keyword.</summary>
        [Name("export")]
        KeywordExport,

        /// <summary>The import declaration keyword.</summary>
        [Name("import")]
        KeywordImport,

        /// <summary>The time set declaration keyword.</summary>
        [Name("timeset")]
        KeywordTimeSet,

        /// <summary>The scan input pin declaration keyword.</summary>
        [Name("scan_in")]
        KeywordScanIn,

        /// <summary>The scan output pin declaration keyword.</summary>
        [Name("scan_out")]
        KeywordScanOut,

        /// <summary>The pattern keyword.</summary>
        [Name("pattern")]
        KeywordPattern,

        /// <summary>The keep alive pattern keyword.</summary>
        [Name("keep_alive_pattern")]
        KeywordKeepAlivePattern,

        /// <summary>The edge multiplier keyword.</summary>
        [Name(".edge_multiplier")]
        KeywordEdgeX,

        /// <summary>The '(' symbol.</summary>
        [Name("(")]
        SymbolLeftParenthesis,

        /// <summary>The ')' symbol.</summary>
        [Name(")")]
        SymbolRightParenthesis,

        /// <summary>The '{' symbol.</summary>
        [Name("{")]
        SymbolLeftBrace,

        /// <summary>The '}' symbol.</summary>
        [Name("}")]
        SymbolRightBrace,

        /// <summary>The ',' symbol.</summary>
        [Name(",")]
        SymbolComma,

        /// <summary>The ':' symbol.</summary>
        [Name(":")]
        SymbolColon,

        /// <summary>The ';' symbol.</summary>
        [Name(";")]
        SymbolSemicolon,

        /// <summary>The '=' symbol.</summary>
        [Name("=")]
        SymbolEqual,

        /// <summary>The '!' symbol.</summary>
        [Name("!")]
        SymbolExclamationMark,

        /// <summary>The "matched" condition argument of conditional jumps.</summary>
        [Name("matched")]
        OpcodeArgMatched,

        /// <summary>The "failed" condition argument of conditional jumps.</summary>
        [Name("failed")]
        OpcodeArgFailed,

        /// <summary>A sequencer flag literal (first ambiguous kind).</summary>
        SeqFlag,

        /// <summary>An event literal.</summary>
        Event,

        /// <summary>A register literal.</summary>
        Register,

        /// <summary>A trigger literal.</summary>
        Trigger,

        /// <summary>An identifier.</summary>
        Identifier,

        /// <summary>A version number of the form X.Y.</summary>
        VersionNumber,

        /// <summary>A decimal number.</summary>
        DecimalNumber,

        /// <summary>A hexadecimal number.</summary>
        HexadecimalNumber,

        /// <summary>Pin state symbols.</summary>
        PinStates,

        /// <summary>Scan pin state symbols.</summary>
        ScanPinStates,

        /// <summary>An edge multiplier marker such as 1x2x.</summary>
        EdgeXMarker,

        /// <summary>A comment.</summary>
        Comment,

        /// <summary>A dash ('-').</summary>
        Dash,

        /// <summary>The delimiter between opcodes and opcode flags of one vector.</summary>
        [Name(",")]
        NewOpcodeDelimiter,

        /// <summary>An unknown token.</summary>
        Unknown,

        /// <summary>The end of the file (last ambiguous kind).</summary>
        EndOfFile,

        /// <summary>The call opcode (first opcode kind).</summary>
        [Name("call")]
        [OpcodeClassType(typeof(Opcodes.CallCode))]
        OpcodeCall,

        /// <summary>The capture start opcode.</summary>
        [Name("capture_start")]
        [OpcodeClassType(typeof(Opcodes.CaptureStart))]
        OpcodeCaptureStart,

        /// <summary>The capture stop opcode.</summary>
        [Name("capture_stop")]
        [OpcodeClassType(typeof(Opcodes.CaptureStop))]
        OpcodeCaptureStop,

        /// <summary>The clear sequencer flag opcode.</summary>
        [Name("clear_seqflag")]
        [OpcodeClassType(typeof(Opcodes.ClearSequencerFlag))]
        OpcodeClearSeqflag,

        /// <summary>The clear signal opcode.</summary>
        [Name("clear_signal")]
        [OpcodeClassType(typeof(Opcodes.ClearSignal))]
        OpcodeClearSignal,

        /// <summary>The end loop opcode.</summary>
        [Name("end_loop")]
        [OpcodeClassType(typeof(Opcodes.EndLoop))]
        OpcodeEndLoop,

        /// <summary>The exit loop opcode.</summary>
        [Name("exit_loop")]
        [OpcodeClassType(typeof(Opcodes.ExitLoop))]
        OpcodeExitLoop,

        /// <summary>The conditional exit loop opcode.</summary>
        [Name("exit_loop_if")]
        [OpcodeClassType(typeof(Opcodes.ExitLoopIf))]
        OpcodeExitLoopIf,

        /// <summary>The halt opcode.</summary>
        [Name("halt")]
        [OpcodeClassType(typeof(Opcodes.Halt))]
        OpcodeHalt,

        /// <summary>The jump opcode.</summary>
        [Name("jump")]
        [OpcodeClassType(typeof(Opcodes.Jump))]
        OpcodeJump,

        /// <summary>The conditional jump opcode.</summary>
        [Name("jump_if")]
        [OpcodeClassType(typeof(Opcodes.JumpIf))]
        OpcodeJumpIf,

        /// <summary>The keep alive opcode.</summary>
        [Name("keep_alive")]
        [OpcodeClassType(typeof(Opcodes.KeepAlive))]
        OpcodeKeepAlive,

        /// <summary>The no-operation opcode (a vector without opcode).</summary>
        [Name("nop")]
        [OpcodeClassType(typeof(Opcodes.NoOp))]
        OpcodeNoOp,

        /// <summary>The pulse signal opcode.</summary>
        [Name("pulse_signal")]
        [OpcodeClassType(typeof(Opcodes.PulseSignal))]
        OpcodePulseSignal,

        /// <summary>The repeat opcode.</summary>
        [Name("repeat")]
        [OpcodeClassType(typeof(Opcodes.Repeat))]
        OpcodeRepeat,

        /// <summary>The reset trigger opcode.</summary>
        [Name("reset_trigger")]
        [OpcodeClassType(typeof(Opcodes.ResetTrigger))]
        OpcodeResetTrigger,

        /// <summary>The return opcode.</summary>
        [Name("return")]
        [OpcodeClassType(typeof(Opcodes.ReturnCode))]
        OpcodeReturnCode,

        /// <summary>The scan opcode.</summary>
        [Name("scan")]
        [OpcodeClassType(typeof(Opcodes.Scan))]
        OpcodeScan,

        /// <summary>The set loop opcode.</summary>
        [Name("set_loop")]
        [OpcodeClassType(typeof(Opcodes.SetLoop))]
        OpcodeSetLoop,

        /// <summary>The set sequencer flag opcode.</summary>
        [Name("set_seqflag")]
        [OpcodeClassType(typeof(Opcodes.SetSequencerFlag))]
        OpcodeSetSeqflag,

        /// <summary>The set signal opcode.</summary>
        [Name("set_signal")]
        [OpcodeClassType(typeof(Opcodes.SetSignal))]
        OpcodeSetSignal,

        /// <summary>The source data replace opcode.</summary>
        [Name("source_d_replace")]
        [OpcodeClassType(typeof(Opcodes.SourceDReplace))]
        OpcodeSourceDReplace,

        /// <summary>The source start opcode.</summary>
        [Name("source_start")]
        [OpcodeClassType(typeof(Opcodes.SourceStart))]
        OpcodeSourceStart,

        /// <summary>The write register opcode (last opcode kind).</summary>
        [Name("write_reg")]
        [OpcodeClassType(typeof(Opcodes.WriteRegister))]
        OpcodeWriteRegister,

        /// <summary>The source opcode flag (first opcode flag kind).</summary>
        [Name("source")]
        OpcodeFlagSource,

        /// <summary>The capture opcode flag.</summary>
        [Name("capture")]
        OpcodeFlagCapture,

        /// <summary>The match opcode flag (last opcode flag kind).</summary>
        [Name("match")]
        OpcodeFlagMatch
    }
}
