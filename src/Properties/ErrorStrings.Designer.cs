namespace NationalInstruments.PatternBasedDigital.Model.Properties {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorStrings {

        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorStrings() {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("NationalInstruments.PatternBasedDigital.Model.Properties.ErrorStrings", typeof(ErrorStrings).Assembly);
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

        internal static string CannotConvertVectorToScanDueToIncompatibleOpcode {
            get {
                return ResourceManager.GetString("CannotConvertVectorToScanDueToIncompatibleOpcode", resourceCulture);
            }
        }

        internal static string CannotSetScanDataForNonScanPins {
            get {
                return ResourceManager.GetString("CannotSetScanDataForNonScanPins", resourceCulture);
            }
        }

        internal static string CannotSetTemplateRowForScanPins {
            get {
                return ResourceManager.GetString("CannotSetTemplateRowForScanPins", resourceCulture);
            }
        }

        internal static string DriveAndReceivePrefixNotSupportedWithBinaryPinGroupFormat {
            get {
                return ResourceManager.GetString("DriveAndReceivePrefixNotSupportedWithBinaryPinGroupFormat", resourceCulture);
            }
        }

        internal static string DuplicateCommandArgument {
            get {
                return ResourceManager.GetString("DuplicateCommandArgument", resourceCulture);
            }
        }

        internal static string DuplicateLabel {
            get {
                return ResourceManager.GetString("DuplicateLabel", resourceCulture);
            }
        }

        internal static string EditOperationWouldExceedMaxRows {
            get {
                return ResourceManager.GetString("EditOperationWouldExceedMaxRows", resourceCulture);
            }
        }

        internal static string EmptyWaveformData {
            get {
                return ResourceManager.GetString("EmptyWaveformData", resourceCulture);
            }
        }

        internal static string FirstPinStateCannotBeUnused {
            get {
                return ResourceManager.GetString("FirstPinStateCannotBeUnused", resourceCulture);
            }
        }

        internal static string IncorrectNumberOfPinStateSymbols {
            get {
                return ResourceManager.GetString("IncorrectNumberOfPinStateSymbols", resourceCulture);
            }
        }

        internal static string InvalidEdgeMultiplierForScan {
            get {
                return ResourceManager.GetString("InvalidEdgeMultiplierForScan", resourceCulture);
            }
        }

        internal static string InvalidHRAMVectorLikelyDueToMissingHalt {
            get {
                return ResourceManager.GetString("InvalidHRAMVectorLikelyDueToMissingHalt", resourceCulture);
            }
        }

        internal static string InvalidIdentifier {
            get {
                return ResourceManager.GetString("InvalidIdentifier", resourceCulture);
            }
        }

        internal static string InvalidNumberSpecifiedAfterDriveOrReceivePrefix {
            get {
                return ResourceManager.GetString("InvalidNumberSpecifiedAfterDriveOrReceivePrefix", resourceCulture);
            }
        }

        internal static string InvalidPinStateForInputScanPinInScanRow {
            get {
                return ResourceManager.GetString("InvalidPinStateForInputScanPinInScanRow", resourceCulture);
            }
        }

        internal static string InvalidPinStateForOutputScanPinInScanRow {
            get {
                return ResourceManager.GetString("InvalidPinStateForOutputScanPinInScanRow", resourceCulture);
            }
        }

        internal static string InvalidPinStateSymbol {
            get {
                return ResourceManager.GetString("InvalidPinStateSymbol", resourceCulture);
            }
        }

        internal static string InvalidWaveformEnumValue {
            get {
                return ResourceManager.GetString("InvalidWaveformEnumValue", resourceCulture);
            }
        }

        internal static string InvalidWaveformSampleBinary {
            get {
                return ResourceManager.GetString("InvalidWaveformSampleBinary", resourceCulture);
            }
        }

        internal static string InvalidWaveformSampleDecimal {
            get {
                return ResourceManager.GetString("InvalidWaveformSampleDecimal", resourceCulture);
            }
        }

        internal static string InvalidWaveformSampleHexadecimal {
            get {
                return ResourceManager.GetString("InvalidWaveformSampleHexadecimal", resourceCulture);
            }
        }

        internal static string MultiplePinGroupsReferenceSamePinWhenUpdatingPinGroupPinsFromPinMap {
            get {
                return ResourceManager.GetString("MultiplePinGroupsReferenceSamePinWhenUpdatingPinGroupPinsFromPinMap", resourceCulture);
            }
        }

        internal static string NotAllValuesInSourceWaveformFileHaveTheSameNumericFormat {
            get {
                return ResourceManager.GetString("NotAllValuesInSourceWaveformFileHaveTheSameNumericFormat", resourceCulture);
            }
        }

        internal static string NumberWithDriveOrReceivePrefixHasTooManyBits {
            get {
                return ResourceManager.GetString("NumberWithDriveOrReceivePrefixHasTooManyBits", resourceCulture);
            }
        }

        internal static string PinOrPinGroupNameAlreadyInUse {
            get {
                return ResourceManager.GetString("PinOrPinGroupNameAlreadyInUse", resourceCulture);
            }
        }
    }
}
