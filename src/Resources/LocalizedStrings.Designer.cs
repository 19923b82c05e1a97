namespace NationalInstruments.PatternBasedDigital.Model.Resources {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizedStrings {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizedStrings() {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("NationalInstruments.PatternBasedDigital.Model.Resources.LocalizedStrings", typeof(LocalizedStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Continuity_AllSites {
            get {
                return ResourceManager.GetString("Continuity_AllSites", resourceCulture);
            }
        }

        internal static string Continuity_InvalidSiteString_CannotContainBothSystemAndDut {
            get {
                return ResourceManager.GetString("Continuity_InvalidSiteString_CannotContainBothSystemAndDut", resourceCulture);
            }
        }

        internal static string Continuity_InvalidSiteString_MustBeInteger {
            get {
                return ResourceManager.GetString("Continuity_InvalidSiteString_MustBeInteger", resourceCulture);
            }
        }

        internal static string ContinuityTestError_SettlingTimeTooLarge {
            get {
                return ResourceManager.GetString("ContinuityTestError_SettlingTimeTooLarge", resourceCulture);
            }
        }

        internal static string ContinuityTestError_ValueMustBePositive {
            get {
                return ResourceManager.GetString("ContinuityTestError_ValueMustBePositive", resourceCulture);
            }
        }

        internal static string FileDataAccessor_ErrorPrefix {
            get {
                return ResourceManager.GetString("FileDataAccessor_ErrorPrefix", resourceCulture);
            }
        }

        internal static string InvalidBinaryFileFormat {
            get {
                return ResourceManager.GetString("InvalidBinaryFileFormat", resourceCulture);
            }
        }

        internal static string InvalidCaptureStartAndStopBitSetting {
            get {
                return ResourceManager.GetString("InvalidCaptureStartAndStopBitSetting", resourceCulture);
            }
        }

        internal static string LearnCommentPrefixScanIndices {
            get {
                return ResourceManager.GetString("LearnCommentPrefixScanIndices", resourceCulture);
            }
        }

        internal static string MinimumCompatibleVersionGreaterThanOurVersion {
            get {
                return ResourceManager.GetString("MinimumCompatibleVersionGreaterThanOurVersion", resourceCulture);
            }
        }

        internal static string OpcodeLabelArgument {
            get {
                return ResourceManager.GetString("OpcodeLabelArgument", resourceCulture);
            }
        }

        internal static string OpcodeNumericArgument {
            get {
                return ResourceManager.GetString("OpcodeNumericArgument", resourceCulture);
            }
        }

        internal static string OpcodeReplacementPinStateArgument {
            get {
                return ResourceManager.GetString("OpcodeReplacementPinStateArgument", resourceCulture);
            }
        }

        internal static string OpcodeSourceStartDescriptionDetails {
            get {
                return ResourceManager.GetString("OpcodeSourceStartDescriptionDetails", resourceCulture);
            }
        }

        internal static string OpcodeWaveformArgument {
            get {
                return ResourceManager.GetString("OpcodeWaveformArgument", resourceCulture);
            }
        }

        internal static string OrListFourItems {
            get {
                return ResourceManager.GetString("OrListFourItems", resourceCulture);
            }
        }

        internal static string OrListTwoItems {
            get {
                return ResourceManager.GetString("OrListTwoItems", resourceCulture);
            }
        }

        internal static string ParserCommandArgumentInvalid {
            get {
                return ResourceManager.GetString("ParserCommandArgumentInvalid", resourceCulture);
            }
        }

        internal static string ParserCommandArgumentMissing {
            get {
                return ResourceManager.GetString("ParserCommandArgumentMissing", resourceCulture);
            }
        }

        internal static string ParserInvalidPinGroupFormat {
            get {
                return ResourceManager.GetString("ParserInvalidPinGroupFormat", resourceCulture);
            }
        }

        internal static string ParserInvalidTimeSetRef {
            get {
                return ResourceManager.GetString("ParserInvalidTimeSetRef", resourceCulture);
            }
        }

        internal static string ParserMaxTokenSizeExceeded {
            get {
                return ResourceManager.GetString("ParserMaxTokenSizeExceeded", resourceCulture);
            }
        }

        internal static string ParserPatternDeclarationNotFound {
            get {
                return ResourceManager.GetString("ParserPatternDeclarationNotFound", resourceCulture);
            }
        }

        internal static string ParserUnexpectedComment {
            get {
                return ResourceManager.GetString("ParserUnexpectedComment", resourceCulture);
            }
        }

        internal static string ParserUnexpectedEndOfFile {
            get {
                return ResourceManager.GetString("ParserUnexpectedEndOfFile", resourceCulture);
            }
        }

        internal static string ParserUnexpectedToken {
            get {
                return ResourceManager.GetString("ParserUnexpectedToken", resourceCulture);
            }
        }

        internal static string ParserUnknownDeclaration {
            get {
                return ResourceManager.GetString("ParserUnknownDeclaration", resourceCulture);
            }
        }

        internal static string ParserUnknownOpcode {
            get {
                return ResourceManager.GetString("ParserUnknownOpcode", resourceCulture);
            }
        }

        internal static string PinDoesNotExistInPattern {
            get {
                return ResourceManager.GetString("PinDoesNotExistInPattern", resourceCulture);
            }
        }

        internal static string PowerSequence_PostSourceDelay {
            get {
                return ResourceManager.GetString("PowerSequence_PostSourceDelay", resourceCulture);
            }
        }

        internal static string SemaAllScanPinsMustHaveScanData {
            get {
                return ResourceManager.GetString("SemaAllScanPinsMustHaveScanData", resourceCulture);
            }
        }

        internal static string SemaDefinedImportedLabel {
            get {
                return ResourceManager.GetString("SemaDefinedImportedLabel", resourceCulture);
            }
        }

        internal static string SemaDuplicateDeclaration {
            get {
                return ResourceManager.GetString("SemaDuplicateDeclaration", resourceCulture);
            }
        }

        internal static string SemaDuplicatePinItem {
            get {
                return ResourceManager.GetString("SemaDuplicatePinItem", resourceCulture);
            }
        }

        internal static string SemaExceededKeepAlivePatternVectorCountLimit {
            get {
                return ResourceManager.GetString("SemaExceededKeepAlivePatternVectorCountLimit", resourceCulture);
            }
        }

        internal static string SemaExceededMaxCaptureWaveformCount {
            get {
                return ResourceManager.GetString("SemaExceededMaxCaptureWaveformCount", resourceCulture);
            }
        }

        internal static string SemaExceededMaxImportedLabelCount {
            get {
                return ResourceManager.GetString("SemaExceededMaxImportedLabelCount", resourceCulture);
            }
        }

        internal static string SemaExceededMaxLocalLabelCount {
            get {
                return ResourceManager.GetString("SemaExceededMaxLocalLabelCount", resourceCulture);
            }
        }

        internal static string SemaExceededMaxSourceWaveformCount {
            get {
                return ResourceManager.GetString("SemaExceededMaxSourceWaveformCount", resourceCulture);
            }
        }

        internal static string SemaIdenticalImportExportDeclarations {
            get {
                return ResourceManager.GetString("SemaIdenticalImportExportDeclarations", resourceCulture);
            }
        }

        internal static string SemaIncompatibleCombinedOpcodes {
            get {
                return ResourceManager.GetString("SemaIncompatibleCombinedOpcodes", resourceCulture);
            }
        }

        internal static string SemaInvalidCommandArgumentFromModel {
            get {
                return ResourceManager.GetString("SemaInvalidCommandArgumentFromModel", resourceCulture);
            }
        }

        internal static string SemaInvalidEdgeXMarker {
            get {
                return ResourceManager.GetString("SemaInvalidEdgeXMarker", resourceCulture);
            }
        }

        internal static string SemaInvalidLabelFromModel {
            get {
                return ResourceManager.GetString("SemaInvalidLabelFromModel", resourceCulture);
            }
        }

        internal static string SemaInvalidLastVectorOpcode {
            get {
                return ResourceManager.GetString("SemaInvalidLastVectorOpcode", resourceCulture);
            }
        }

        internal static string SemaInvalidOpcodeForKeepAlivePattern {
            get {
                return ResourceManager.GetString("SemaInvalidOpcodeForKeepAlivePattern", resourceCulture);
            }
        }

        internal static string SemaInvalidOpcodePrecedingOpcode {
            get {
                return ResourceManager.GetString("SemaInvalidOpcodePrecedingOpcode", resourceCulture);
            }
        }

        internal static string SemaInvalidPinStateForKeepAlivePattern {
            get {
                return ResourceManager.GetString("SemaInvalidPinStateForKeepAlivePattern", resourceCulture);
            }
        }

        internal static string SemaInvalidPinStateFromModel {
            get {
                return ResourceManager.GetString("SemaInvalidPinStateFromModel", resourceCulture);
            }
        }

        internal static string SemaInvalidRepeatCount {
            get {
                return ResourceManager.GetString("SemaInvalidRepeatCount", resourceCulture);
            }
        }

        internal static string SemaInvalidScanLength {
            get {
                return ResourceManager.GetString("SemaInvalidScanLength", resourceCulture);
            }
        }

        internal static string SemaInvalidSourceDReplaceArgument {
            get {
                return ResourceManager.GetString("SemaInvalidSourceDReplaceArgument", resourceCulture);
            }
        }

        internal static string SemaInvalidTimeSetFromModel {
            get {
                return ResourceManager.GetString("SemaInvalidTimeSetFromModel", resourceCulture);
            }
        }

        internal static string SemaInvalidTimeSetKeepAlivePatternAllowsOnlyDash {
            get {
                return ResourceManager.GetString("SemaInvalidTimeSetKeepAlivePatternAllowsOnlyDash", resourceCulture);
            }
        }

        internal static string SemaInvalidTimeSetReference {
            get {
                return ResourceManager.GetString("SemaInvalidTimeSetReference", resourceCulture);
            }
        }

        internal static string SemaInvalidUInt16Argument {
            get {
                return ResourceManager.GetString("SemaInvalidUInt16Argument", resourceCulture);
            }
        }

        internal static string SemaLabelsNotAllowedInKeepAlivePattern {
            get {
                return ResourceManager.GetString("SemaLabelsNotAllowedInKeepAlivePattern", resourceCulture);
            }
        }

        internal static string SemaLastVectorInKeepAlivePatternMustHaveKeepAliveOpcode {
            get {
                return ResourceManager.GetString("SemaLastVectorInKeepAlivePatternMustHaveKeepAliveOpcode", resourceCulture);
            }
        }

        internal static string SemaMustHaveAtLeastOneVector {
            get {
                return ResourceManager.GetString("SemaMustHaveAtLeastOneVector", resourceCulture);
            }
        }

        internal static string SemaOnlyDutPinsSupported {
            get {
                return ResourceManager.GetString("SemaOnlyDutPinsSupported", resourceCulture);
            }
        }

        internal static string SemaOnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode {
            get {
                return ResourceManager.GetString("SemaOnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode", resourceCulture);
            }
        }

        internal static string SemaOverlappingPins {
            get {
                return ResourceManager.GetString("SemaOverlappingPins", resourceCulture);
            }
        }

        internal static string SemaPinCannotBeBothScanInAndScanOut {
            get {
                return ResourceManager.GetString("SemaPinCannotBeBothScanInAndScanOut", resourceCulture);
            }
        }

        internal static string SemaPinItemNotFound {
            get {
                return ResourceManager.GetString("SemaPinItemNotFound", resourceCulture);
            }
        }

        internal static string SemaPinStatesResultInWrongPinEdgeMultiplier {
            get {
                return ResourceManager.GetString("SemaPinStatesResultInWrongPinEdgeMultiplier", resourceCulture);
            }
        }

        internal static string SemaScanPinMustBeDeclaredInHeader {
            get {
                return ResourceManager.GetString("SemaScanPinMustBeDeclaredInHeader", resourceCulture);
            }
        }

        internal static string SemaUndefinedExportedLabel {
            get {
                return ResourceManager.GetString("SemaUndefinedExportedLabel", resourceCulture);
            }
        }

        internal static string SemaUnresolvedCommandLabel {
            get {
                return ResourceManager.GetString("SemaUnresolvedCommandLabel", resourceCulture);
            }
        }

        internal static string SemaUnsupportedEdgeMultiplierForScan {
            get {
                return ResourceManager.GetString("SemaUnsupportedEdgeMultiplierForScan", resourceCulture);
            }
        }

        internal static string SemaUnsupportedEdgeMultiplierValue {
            get {
                return ResourceManager.GetString("SemaUnsupportedEdgeMultiplierValue", resourceCulture);
            }
        }

        internal static string SemaUnsupportedFileFormatVersion {
            get {
                return ResourceManager.GetString("SemaUnsupportedFileFormatVersion", resourceCulture);
            }
        }

        internal static string SemaWrongNumberOfEdgeXMarkers {
            get {
                return ResourceManager.GetString("SemaWrongNumberOfEdgeXMarkers", resourceCulture);
            }
        }

        internal static string SemaWrongNumberOfPinItemsInVector {
            get {
                return ResourceManager.GetString("SemaWrongNumberOfPinItemsInVector", resourceCulture);
            }
        }

        internal static string SemaWrongNumberOfPinStatesInScanChain {
            get {
                return ResourceManager.GetString("SemaWrongNumberOfPinStatesInScanChain", resourceCulture);
            }
        }

        internal static string SequencerFlagsCannotHaveClearAndSetAtSameTime {
            get {
                return ResourceManager.GetString("SequencerFlagsCannotHaveClearAndSetAtSameTime", resourceCulture);
            }
        }

        internal static string SequencerFlagsRequiresAtLeastOneClearOrSetBit {
            get {
                return ResourceManager.GetString("SequencerFlagsRequiresAtLeastOneClearOrSetBit", resourceCulture);
            }
        }

        internal static string ShmooStepSizeLabel {
            get {
                return ResourceManager.GetString("ShmooStepSizeLabel", resourceCulture);
            }
        }

        internal static string SignalsCannotHaveClearSetPulseAtSameTime {
            get {
                return ResourceManager.GetString("SignalsCannotHaveClearSetPulseAtSameTime", resourceCulture);
            }
        }

        internal static string SignalsRequireAtLeastOneClearSetOrPulseBit {
            get {
                return ResourceManager.GetString("SignalsRequireAtLeastOneClearSetOrPulseBit", resourceCulture);
            }
        }

        internal static string SourceLocationFormat {
            get {
                return ResourceManager.GetString("SourceLocationFormat", resourceCulture);
            }
        }

        internal static string SourceWaveformDataAccessor_Error_MustHaveSameNumberOfSamplesForAllSites {
            get {
                return ResourceManager.GetString("SourceWaveformDataAccessor_Error_MustHaveSameNumberOfSamplesForAllSites", resourceCulture);
            }
        }

        internal static string SystemPinKeyword {
            get {
                return ResourceManager.GetString("SystemPinKeyword", resourceCulture);
            }
        }

        internal static string TdmsErrorWhileAccessingPatternData {
            get {
                return ResourceManager.GetString("TdmsErrorWhileAccessingPatternData", resourceCulture);
            }
        }

        internal static string TdmsFileDataAccessor_Error_MissingProperty {
            get {
                return ResourceManager.GetString("TdmsFileDataAccessor_Error_MissingProperty", resourceCulture);
            }
        }

        internal static string TriggersRequireAtLeastOneClearBit {
            get {
                return ResourceManager.GetString("TriggersRequireAtLeastOneClearBit", resourceCulture);
            }
        }

        internal static string ValueCannotBeNegative {
            get {
                return ResourceManager.GetString("ValueCannotBeNegative", resourceCulture);
            }
        }

        internal static string WaveformDataAccessor_Error_InvalidVersionFormat {
            get {
                return ResourceManager.GetString("WaveformDataAccessor_Error_InvalidVersionFormat", resourceCulture);
            }
        }

        internal static string WaveformDataAccessor_Error_UnsupportedVersionNumber {
            get {
                return ResourceManager.GetString("WaveformDataAccessor_Error_UnsupportedVersionNumber", resourceCulture);
            }
        }

        internal static string ZLibCompressionFailed {
            get {
                return ResourceManager.GetString("ZLibCompressionFailed", resourceCulture);
            }
        }

        internal static string ZLibUncompressFailed {
            get {
                return ResourceManager.GetString("ZLibUncompressFailed", resourceCulture);
            }
        }

        internal static string ZLibUnexpectedReturnCode {
            get {
                return ResourceManager.GetString("ZLibUnexpectedReturnCode", resourceCulture);
            }
        }
    }
}
