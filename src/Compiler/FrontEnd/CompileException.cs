using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Resources;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd
{
    /// <summary>
    /// Represents errors that occur during pattern compilation.
    /// </summary>
    [Serializable]
    [ExcludeFromCodeCoverage]
    public class CompileException : Exception
    {
        /// <summary>
        /// Maps each ParseError to a composite format string filled from formatArgs. A code missing
        /// here makes the base-constructor argument throw KeyNotFoundException before the exception
        /// exists. Too few formatArgs for the placeholders throws FormatException instead. The
        /// strings are read once, when the type is first used, and are not looked up again.
        /// </summary>
        private static readonly Dictionary<ParseError, string> _parseErrorStringDictionary = new Dictionary<ParseError, string>
        {
            { ParseError.None, string.Empty },
            { ParseError.MaxTokenSizeExceeded, LocalizedStrings.ParserMaxTokenSizeExceeded },
            { ParseError.CommandArgumentMissing, LocalizedStrings.ParserCommandArgumentMissing },
            { ParseError.CommandArgumentInvalid, LocalizedStrings.ParserCommandArgumentInvalid },
            { ParseError.InvalidPinGroupFormat, LocalizedStrings.ParserInvalidPinGroupFormat },
            { ParseError.InvalidTimeSetRef, LocalizedStrings.ParserInvalidTimeSetRef },
            { ParseError.PatternDeclarationNotFound, LocalizedStrings.ParserPatternDeclarationNotFound },
            { ParseError.UnexpectedComment, LocalizedStrings.ParserUnexpectedComment },
            { ParseError.UnexpectedEndOfFile, LocalizedStrings.ParserUnexpectedEndOfFile },
            { ParseError.UnexpectedToken, LocalizedStrings.ParserUnexpectedToken },
            { ParseError.UnknownDeclaration, LocalizedStrings.ParserUnknownDeclaration },
            { ParseError.UnknownOpcode, LocalizedStrings.ParserUnknownOpcode }
        };

        /// <summary>
        /// Same scheme for SemaError. Every SemaError passed to a constructor needs an entry here,
        /// or building the message throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<SemaError, string> _semaErrorStringDictionary = new Dictionary<SemaError, string>
        {
            { SemaError.None, string.Empty },
            { SemaError.DuplicateDeclaration, LocalizedStrings.SemaDuplicateDeclaration },
            { SemaError.IdenticalImportExportDeclarations, LocalizedStrings.SemaIdenticalImportExportDeclarations },
            { SemaError.InvalidCommandArgumentFromModel, LocalizedStrings.SemaInvalidCommandArgumentFromModel },
            { SemaError.InvalidLabelFromModel, LocalizedStrings.SemaInvalidLabelFromModel },
            { SemaError.InvalidPinStateFromModel, LocalizedStrings.SemaInvalidPinStateFromModel },
            { SemaError.InvalidTimeSetFromModel, LocalizedStrings.SemaInvalidTimeSetFromModel },
            { SemaError.InvalidTimeSetReference, LocalizedStrings.SemaInvalidTimeSetReference },
            { SemaError.PinItemNotFound, LocalizedStrings.SemaPinItemNotFound },
            { SemaError.PinNotDutPin, LocalizedStrings.SemaOnlyDutPinsSupported },
            { SemaError.UndefinedExportedLabel, LocalizedStrings.SemaUndefinedExportedLabel },
            { SemaError.DefinedImportedLabel, LocalizedStrings.SemaDefinedImportedLabel },
            { SemaError.UnresolvedCommandLabel, LocalizedStrings.SemaUnresolvedCommandLabel },
            { SemaError.ExceededMaxLocalLabelCount, LocalizedStrings.SemaExceededMaxLocalLabelCount },
            { SemaError.ExceededMaxImportedLabelCount, LocalizedStrings.SemaExceededMaxImportedLabelCount },
            { SemaError.DuplicatePinItem, LocalizedStrings.SemaDuplicatePinItem },
            { SemaError.OverlappingPins, LocalizedStrings.SemaOverlappingPins },
            { SemaError.InvalidRepeatCount, LocalizedStrings.SemaInvalidRepeatCount },
            { SemaError.InvalidUInt16Argument, LocalizedStrings.SemaInvalidUInt16Argument },
            { SemaError.InvalidScanLength, LocalizedStrings.SemaInvalidScanLength },
            { SemaError.InvalidOpcodePrecedingOpcode, LocalizedStrings.SemaInvalidOpcodePrecedingOpcode },
            { SemaError.IncompatibleCombinedOpcodes, LocalizedStrings.SemaIncompatibleCombinedOpcodes },
            { SemaError.ExceededMaxCaptureWaveformCount, LocalizedStrings.SemaExceededMaxCaptureWaveformCount },
            { SemaError.ExceededMaxSourceWaveformCount, LocalizedStrings.SemaExceededMaxSourceWaveformCount },
            { SemaError.WrongNumberOfPinItemsInVector, LocalizedStrings.SemaWrongNumberOfPinItemsInVector },
            { SemaError.WrongNumberOfEdgeXMarkers, LocalizedStrings.SemaWrongNumberOfEdgeXMarkers },
            { SemaError.InvalidLastVectorOpcode, LocalizedStrings.SemaInvalidLastVectorOpcode },
            { SemaError.ExceededKeepAlivePatternVectorCountLimit, LocalizedStrings.SemaExceededKeepAlivePatternVectorCountLimit },
            { SemaError.InvalidOpcodeForKeepAlivePattern, LocalizedStrings.SemaInvalidOpcodeForKeepAlivePattern },
            { SemaError.InvalidTimeSetKeepAlivePatternAllowsOnlyDash, LocalizedStrings.SemaInvalidTimeSetKeepAlivePatternAllowsOnlyDash},
            { SemaError.InvalidPinStateForKeepAlivePattern, LocalizedStrings.SemaInvalidPinStateForKeepAlivePattern},
            { SemaError.LabelsNotAllowedInKeepAlivePattern , LocalizedStrings.SemaLabelsNotAllowedInKeepAlivePattern },
            { SemaError.LastVectorInKeepAlivePatternMustHaveKeepAliveOpcode, LocalizedStrings.SemaLastVectorInKeepAlivePatternMustHaveKeepAliveOpcode },
            { SemaError.OnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode , LocalizedStrings.SemaOnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode },
            { SemaError.MustHaveAtLeastOneVector, LocalizedStrings.SemaMustHaveAtLeastOneVector },
            { SemaError.UnsupportedFileFormatVersion, LocalizedStrings.SemaUnsupportedFileFormatVersion },
            { SemaError.InvalidEdgeXMarker, LocalizedStrings.SemaInvalidEdgeXMarker },
            { SemaError.UnsupportedEdgeMultiplierValue, LocalizedStrings.SemaUnsupportedEdgeMultiplierValue },
            { SemaError.InvalidSourceDReplaceArgument, LocalizedStrings.SemaInvalidSourceDReplaceArgument },
            { SemaError.WrongNumberOfPinStatesInScanChain, LocalizedStrings.SemaWrongNumberOfPinStatesInScanChain },
            { SemaError.ScanPinMustBeDeclaredInHeader, LocalizedStrings.SemaScanPinMustBeDeclaredInHeader},
            { SemaError.AllScanPinsMustHaveScanData, LocalizedStrings.SemaAllScanPinsMustHaveScanData},
            { SemaError.UnsupportedEdgeMultiplierForScan, LocalizedStrings.SemaUnsupportedEdgeMultiplierForScan },
            { SemaError.PinCannotBeBothScanInAndScanOut, LocalizedStrings.SemaPinCannotBeBothScanInAndScanOut},
            { SemaError.PinStatesResultInWrongPinEdgeMultiplier, LocalizedStrings.SemaPinStatesResultInWrongPinEdgeMultiplier }
        };

        /// <summary>
        /// Gets or sets the error code for this exception.
        /// </summary>
        /// <value>
        /// The error code for this exception.
        /// </value>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompileException"/> class.
        /// </summary>
        public CompileException()
        {
            // ErrorCode keeps only the int value of either ParseError or SemaError. The enum type
            // is not stored, so the same number from the two enums cannot be told apart through
            // ErrorCode alone.
            ErrorCode = (int)ParseError.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompileException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">A message that describes the error.</param>
        public CompileException(string message) : base(message)
        {
            // Messages passed in directly carry no specific code, so ErrorCode stays at the None
            // value.
            ErrorCode = (int)ParseError.None;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompileException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that describes the error. The message should include the error context and any parameters that may be specified.</param>
        /// <param name="innerException">Inner Exception</param>
        public CompileException(string message, Exception innerException)
            : base(message, innerException)
        {
            // Same default as the other message-only constructors; the inner exception does not
            // supply a code.
            ErrorCode = (int)ParseError.None;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CompileException"/> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext"/> that contains contextual information about the source or destination.</param>
        protected CompileException(SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
            // The key must match the one written in GetObjectData. GetInt32 throws
            // SerializationException if the stream lacks it.
            ErrorCode = info.GetInt32("ErrorCode");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompileException"/> class with a specified <see cref="ParseError"/> code and place holders
        /// to substitute in the <see cref="_parseErrorStringDictionary"/> for pattern parsing errors.
        /// </summary>
        /// <param name="error"><see cref="ParseError"/> code for this error message.</param>
        /// <param name="location">The location the error occurred in the source file.</param>
        /// <param name="formatArgs">Format arguments to be inserted into error strings.</param>
        public CompileException(ParseError error, SourceLocation location, params object[] formatArgs)
            : base(string.Format(CultureInfo.InvariantCulture, LocalizedStrings.SourceLocationFormat,
                location.Line, location.Column,
                string.Format(CultureInfo.InvariantCulture, _parseErrorStringDictionary[error], formatArgs)))
        {
            ErrorCode = (int)error;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompileException"/> class with a specified <see cref="ParseError"/> code and place holders
        /// to substitute in the <see cref="_parseErrorStringDictionary"/> for pattern parsing errors for non-localized exception messages.
        /// </summary>
        /// <param name="error"><see cref="ParseError"/> code for this error message.</param>
        /// <param name="formatArgs">Format arguments to be inserted into error strings.</param>
        public CompileException(ParseError error, params object[] formatArgs)
            : base(string.Format(CultureInfo.InvariantCulture, _parseErrorStringDictionary[error], formatArgs))
        {
            // No location is added, so the message is only the formatted error text.
            ErrorCode = (int)error;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompileException"/> class with a specified <see cref="SemaError"/> code and place holders
        /// to substitute in the <see cref="_semaErrorStringDictionary"/> for semantic errors.
        /// </summary>
        /// <param name="error"><see cref="SemaError"/> code for this error message.</param>
        /// <param name="location">The location the error occurred in the source file.</param>
        /// <param name="formatArgs">Format arguments to be inserted into error strings.</param>
        public CompileException(SemaError error, SourceLocation location, params object[] formatArgs)
            : base(string.Format(CultureInfo.InvariantCulture, LocalizedStrings.SourceLocationFormat,
                location.Line, location.Column,
                string.Format(CultureInfo.InvariantCulture, _semaErrorStringDictionary[error], formatArgs)))
        {
            // Stores the SemaError as its int value in the same ErrorCode field used for
            // ParseError.
            ErrorCode = (int)error;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompileException"/> class with a specified <see cref="SemaError"/> code and place holders
        /// to substitute in the <see cref="_semaErrorStringDictionary"/> for semantic errors for non-localized exception messages.
        /// </summary>
        /// <param name="error"><see cref="SemaError"/> code for this error message.</param>
        /// <param name="formatArgs">Format arguments to be inserted into error strings.</param>
        public CompileException(SemaError error, params object[] formatArgs)
            : base(string.Format(CultureInfo.InvariantCulture, _semaErrorStringDictionary[error], formatArgs))
        {
            // Like the located SemaError constructor, but without line and column in the message.
            ErrorCode = (int)error;
        }

        /// <summary>
        /// Sets the <see cref="SerializationInfo" /> with information about the exception.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call keeps the message, stack trace and inner exception in the stream;
            // without it only the code would be restored.
            base.GetObjectData(info, context);
            // Written after the base data under the same key the serialization constructor reads,
            // so ErrorCode survives a round trip.
            info.AddValue("ErrorCode", ErrorCode);
        }
    }
}
