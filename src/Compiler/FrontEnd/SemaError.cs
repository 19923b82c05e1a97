namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd
{
    /// <summary>
    /// Semantic errors of the pattern compiler; <see cref="CompileException.ErrorCode"/> holds the value.
    /// </summary>
    public enum SemaError
    {
        /// <summary>
        /// No error.
        /// </summary>
        None = 0,

        /// <summary>
        /// A name appears twice in the declarations of one keyword.
        /// </summary>
        DuplicateDeclaration,

        /// <summary>
        /// A name is both imported and exported.
        /// </summary>
        IdenticalImportExportDeclarations,

        /// <summary>
        /// The pattern model rejected an opcode argument.
        /// </summary>
        InvalidCommandArgumentFromModel,

        /// <summary>
        /// The pattern model rejected a label.
        /// </summary>
        InvalidLabelFromModel,

        /// <summary>
        /// The pattern model rejected pin states.
        /// </summary>
        InvalidPinStateFromModel,

        /// <summary>
        /// The pattern model rejected a time set.
        /// </summary>
        InvalidTimeSetFromModel,

        /// <summary>
        /// A vector refers to a time set that is not declared.
        /// </summary>
        InvalidTimeSetReference,

        /// <summary>
        /// A pin or pin group is not in the pin map.
        /// </summary>
        PinItemNotFound,

        /// <summary>
        /// A pin is not a DUT pin.
        /// </summary>
        PinNotDutPin,

        /// <summary>
        /// An exported label is not defined in the pattern.
        /// </summary>
        UndefinedExportedLabel,

        /// <summary>
        /// An imported label is also defined in the pattern.
        /// </summary>
        DefinedImportedLabel,

        /// <summary>
        /// An opcode refers to a label that is neither defined nor imported.
        /// </summary>
        UnresolvedCommandLabel,

        /// <summary>
        /// The pattern defines too many labels.
        /// </summary>
        ExceededMaxLocalLabelCount,

        /// <summary>
        /// The pattern imports too many labels.
        /// </summary>
        ExceededMaxImportedLabelCount,

        /// <summary>
        /// A pin or pin group appears twice in the pin list.
        /// </summary>
        DuplicatePinItem,

        /// <summary>
        /// Two pin items share a pin.
        /// </summary>
        OverlappingPins,

        /// <summary>
        /// A repeat or loop count is out of range.
        /// </summary>
        InvalidRepeatCount,

        /// <summary>
        /// An argument is not a 16-bit unsigned number.
        /// </summary>
        InvalidUInt16Argument,

        /// <summary>
        /// A scan length is not a positive number.
        /// </summary>
        InvalidScanLength,

        /// <summary>
        /// An opcode follows a vector whose opcode it may not follow.
        /// </summary>
        InvalidOpcodePrecedingOpcode,

        /// <summary>
        /// Opcodes or opcode flags on one vector cannot be combined.
        /// </summary>
        IncompatibleCombinedOpcodes,

        /// <summary>
        /// The pattern uses too many capture waveforms.
        /// </summary>
        ExceededMaxCaptureWaveformCount,

        /// <summary>
        /// The pattern uses too many source waveforms.
        /// </summary>
        ExceededMaxSourceWaveformCount,

        /// <summary>
        /// A vector has a different number of pin state columns than the pattern has pin items.
        /// </summary>
        WrongNumberOfPinItemsInVector,

        /// <summary>
        /// An edge multiplier statement has a different number of markers than the pattern has pin items.
        /// </summary>
        WrongNumberOfEdgeXMarkers,

        /// <summary>
        /// The last vector has an opcode it may not have.
        /// </summary>
        InvalidLastVectorOpcode,

        /// <summary>
        /// A keep alive pattern has too many vectors.
        /// </summary>
        ExceededKeepAlivePatternVectorCountLimit,

        /// <summary>
        /// An opcode is not allowed in a keep alive pattern.
        /// </summary>
        InvalidOpcodeForKeepAlivePattern,

        /// <summary>
        /// A keep alive pattern vector names a time set instead of a dash.
        /// </summary>
        InvalidTimeSetKeepAlivePatternAllowsOnlyDash,

        /// <summary>
        /// A pin state is not allowed in a keep alive pattern.
        /// </summary>
        InvalidPinStateForKeepAlivePattern,

        /// <summary>
        /// A keep alive pattern has a label.
        /// </summary>
        LabelsNotAllowedInKeepAlivePattern,

        /// <summary>
        /// The last vector of a keep alive pattern lacks the keep alive opcode.
        /// </summary>
        LastVectorInKeepAlivePatternMustHaveKeepAliveOpcode,

        /// <summary>
        /// A vector other than the last of a keep alive pattern has the keep alive opcode.
        /// </summary>
        OnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode,

        /// <summary>
        /// The pattern has no vector.
        /// </summary>
        MustHaveAtLeastOneVector,

        /// <summary>
        /// The file format version is not supported.
        /// </summary>
        UnsupportedFileFormatVersion,

        /// <summary>
        /// An edge multiplier marker is malformed.
        /// </summary>
        InvalidEdgeXMarker,

        /// <summary>
        /// An edge multiplier value is not supported.
        /// </summary>
        UnsupportedEdgeMultiplierValue,

        /// <summary>
        /// A source data replacement argument is not an allowed pin state.
        /// </summary>
        InvalidSourceDReplaceArgument,

        /// <summary>
        /// A scan pin has a different number of scan states than the scan length.
        /// </summary>
        WrongNumberOfPinStatesInScanChain,

        /// <summary>
        /// Scan data names a pin that is not declared as scan pin.
        /// </summary>
        ScanPinMustBeDeclaredInHeader,

        /// <summary>
        /// A scan vector lacks scan data for a scan pin.
        /// </summary>
        AllScanPinsMustHaveScanData,

        /// <summary>
        /// A scan vector has an edge multiplier other than 1.
        /// </summary>
        UnsupportedEdgeMultiplierForScan,

        /// <summary>
        /// A pin is declared both as scan input and scan output.
        /// </summary>
        PinCannotBeBothScanInAndScanOut,

        /// <summary>
        /// The pin states of a vector do not match the pin's edge multiplier.
        /// </summary>
        PinStatesResultInWrongPinEdgeMultiplier
    }
}
