using NationalInstruments.Core;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;
using NationalInstruments.Semiconductor.Specifications;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Sema
{
    /// <summary>
    /// Main implementation of the Grammar-Driven Source Translator (GDST) pattern used by this code.  Implements
    /// all of the actual semantic modelling described in the language Semantic Actions portion of the grammar.
    /// The ParserToAnalyzerAdaptor class calls methods defined here from semantic actions in the grammar.  
    /// </summary>
    /// <seealso cref="SemanticAnalyzer"/>
    public class SemanticAnalyzer
    {
        #region Private Data

        ////
        /// Rather arbitrary, this is what we require in our unit tests.
        ////
        internal const int KeepAlivePatternVectorCountLimit = 16;

        /// <summary>
        /// The version in the file must be exactly 1.0 or 1.1. The error message lists these as
        /// "1.0,1.1".
        /// </summary>
        private static readonly HashSet<Version> SupportedFileFormatVersions =
            new HashSet<Version>
                {
                    new Version(1, 0),
                    new Version(1, 1)
                };


        /// <summary>
        /// Opcode flags are checked against this same set, so Source, Capture and Match flags are
        /// always rejected in keep alive patterns.
        /// </summary>
        private static readonly HashSet<TokenKind> AllowedOpcodeTokensForKeepAlivePatterns =
            new HashSet<TokenKind> { TokenKind.OpcodeKeepAlive, TokenKind.OpcodeNoOp }; 

        internal static readonly HashSet<PinState> AllowedPinStatesForKeepAlivePatterns =
            new HashSet<PinState> {PinState.Low, PinState.High, PinState.Z, PinState.X, PinState.DoNotCare};
        
        /// <summary>
        /// Each edge multiplier marker must be 1 or 2.
        /// </summary>
        private static readonly HashSet<int> SupportedEdgeMultiplierValues =
            new HashSet<int> {1, 2};

        private int _pinGroupIndex;
        private int _vectorIndex;
        private int _edgeXIndex;
        private int _scanIndex;

        private IOpcode _vectorCommand;
        /// <summary>
        /// This caps both the number of imported names per import declaration and the number of
        /// local labels.
        /// </summary>
        private const ushort MaxLabelCount = 8191;
        private const int MaxWaveformNameCount = 512;

        /// <summary>
        /// This is the largest edge multiplier of any pin item, and it sets how many edge rows each
        /// vector has. It is never below 1 after a reset.
        /// </summary>
        private int m_edgeXForPinItemsMax;

        /// <summary>
        /// Indexed by absolute pin index (pin item StartIndex plus offset). One entry is added per
        /// pin in HandlePinItem, so it must stay aligned with the pattern's pin order.
        /// </summary>
        private readonly List<Int32> _edgeXForPins = new List<int>();
        /// <summary>
        /// Indexed by pin item position. One entry is added per pin item, starting at 1.
        /// </summary>
        private readonly List<Int32> _edgeXForPinItems = new List<int>();
        private readonly List<String> _vectorComments = new List<string>();
        private readonly List<OpcodeFlags> _vectorOpcodeFlags = new List<OpcodeFlags>();

        private readonly HashSet<string> _sourceWaveformNames = new HashSet<string>();
        private readonly HashSet<string> _captureWaveformNames = new HashSet<string>();

        private readonly IPattern _pattern;
        private readonly IPinMap _pinMap;
        private readonly Options _options;

        private SourceLocation _exportDelcarationLocation;
        private SourceLocation _importDeclarationLocation;
        private SourceLocation _lastVectorOpcodeLocation;
        
        private Declaration _importsDeclarationList;
        private Declaration _timeSetDeclarationList;
        private Declaration _scanInDeclarationList;
        private Declaration _scanOutDeclarationList;
        private readonly HashSet<String> _pinsInScan = new HashSet<string>();

        private int _scanPinIndex;

        /// <summary>
        /// Holds the first token that referenced each not-yet-defined label; it is used for the
        /// error location at pattern end.
        /// </summary>
        private readonly Dictionary<string, Token> _unresolvedLabelTokenDict;

        private HashSet<string> _localLabels;
        private Version _loadedFileVersion;

        #endregion Private Data

        #region Construction

        /// <summary>
        /// A null options argument falls back to defaults. The pin map is read only by pin item and
        /// scan declaration handling.
        /// </summary>
        public SemanticAnalyzer(IPattern pattern, Options options, IPinMap pinMap)
        {
            _pattern = pattern;
            _pinMap = pinMap;
            _options = options ?? new Options();
            _unresolvedLabelTokenDict = new Dictionary<string, Token>();
            _localLabels = new HashSet<string>();
        }

        #endregion Construction

        #region Pattern and Header

        /// <summary>
        /// Must be called before any other semantic action method
        /// </summary>
        public void HandlePatternBegin()
        {
            // _vectorIndex and _loadedFileVersion are not reset here; they are set by vector and
            // version handling.
            _pinGroupIndex = 0;
            _edgeXIndex = 0;
            _unresolvedLabelTokenDict.Clear();
            _localLabels.Clear();
            _edgeXForPinItems.Clear();
            _edgeXForPins.Clear();
            m_edgeXForPinItemsMax = 1;
            _sourceWaveformNames.Clear();
            _captureWaveformNames.Clear();
            _importsDeclarationList = new Declaration();
            _timeSetDeclarationList = new Declaration();
            _scanInDeclarationList = new Declaration();
            _scanOutDeclarationList = new Declaration();
            _pinsInScan.Clear();
        }

        public void HandleHeaderComment(Token commentToken)
        {
            _pattern.HeaderComments.Add(commentToken.Value);
        }

        public void HandleVersionDeclaration(Token versionToken)
        {
            UInt32 major;
            UInt32 minor;
            // A token that cannot be parsed and a version outside the supported set both produce
            // the same error.
            if (!Token.TryParseVersionToken(versionToken.Value, out major, out minor) ||
                !SupportedFileFormatVersions.Contains(new Version((int) major, (int) minor)))
            {
                ThrowSemaException(
                    SemaError.UnsupportedFileFormatVersion,
                    versionToken.Location,
                    versionToken.Value,
                    String.Join(",", SupportedFileFormatVersions));
            }
            _pattern.Version.Major = major;
            _pattern.Version.Minor = minor;

            // The file's own version is captured before the pattern is upgraded to the current
            // version. HandlePatternEnd compares against this value, so the upgrade does not hide
            // a legacy file.
            _loadedFileVersion = _pattern.Version.AsVersion;

            if (_loadedFileVersion < PatternVersions.Current)
            {
                _pattern.Version.Major = PatternVersions.CurrentMajorVersion;
                _pattern.Version.Minor = PatternVersions.CurrentMinorVersion;
            }
        }

        public void HandleHeaderDeclaration(Token declarationToken, IList<Token> itemTokenList)
        {
            if (declarationToken.Is(TokenKind.KeywordExport))
            {
                SetDeclaration(declarationToken, _pattern.Exports, itemTokenList);
            }
            else if (declarationToken.Is(TokenKind.KeywordImport))
            {
                SetDeclaration(declarationToken, _importsDeclarationList, itemTokenList);
            }
            else if (declarationToken.Is(TokenKind.KeywordTimeSet))
            {
                SetDeclaration(declarationToken, _timeSetDeclarationList, itemTokenList);
            }
            else if (declarationToken.Is(TokenKind.KeywordScanIn))
            {
                SetDeclaration(declarationToken, _scanInDeclarationList, itemTokenList);
            }
            else if (declarationToken.Is(TokenKind.KeywordScanOut))
            {
                SetDeclaration(declarationToken, _scanOutDeclarationList, itemTokenList);
            }
        }

        private void SetDeclaration(Token declarationToken, IDeclaration declarationList, IList<Token> itemTokenList)
        {
            ////
            /// Store the location of the Export or Declarations keyword so that they 
            /// can be used to issue an error message when a syntax error is caught.
            ////
            if (declarationToken.Is(TokenKind.KeywordExport))
            {
                // This location is reused for the identical import/export error and for undefined
                // exported labels.
                _exportDelcarationLocation = declarationToken.Location;
            }
            else if (declarationToken.Is(TokenKind.KeywordImport))
            {
                _importDeclarationLocation = declarationToken.Location;
                if (itemTokenList.Count > MaxLabelCount)
                {
                    ThrowSemaException(
                        SemaError.ExceededMaxImportedLabelCount,
                        _importDeclarationLocation,
                        MaxLabelCount);
                }
            }
            else if (declarationToken.Is(TokenKind.KeywordScanIn) || declarationToken.Is(TokenKind.KeywordScanOut))
            {
                // Scan in and scan out are declared separately, so the conflict is only caught
                // when the second of the two declarations is processed. The check looks at
                // whatever the other list already holds.
                var otherScanList = declarationToken.Is(TokenKind.KeywordScanIn) 
                    ? _scanOutDeclarationList
                    : _scanInDeclarationList;
                foreach (var scanDeclItemToken in itemTokenList)
                {
                    IPin pin;
                    if (!_pinMap.NameToPin.TryGetValue(scanDeclItemToken.Value, out pin))
                    {
                        // ThrowSemaException always throws, so the DUT pin check below never sees
                        // a null pin.
                        ThrowSemaException(
                            SemaError.PinItemNotFound,
                            scanDeclItemToken.Location,
                            scanDeclItemToken.Value);
                    }
                    else if (!(pin is DUTPin))
                    {
                        ThrowSemaException(
                            SemaError.PinNotDutPin,
                            scanDeclItemToken.Location,
                            scanDeclItemToken.Value);
                    }

                    if (otherScanList.Contains(scanDeclItemToken.Value))
                    {
                        ThrowSemaException(
                            SemaError.PinCannotBeBothScanInAndScanOut,
                            scanDeclItemToken.Location,
                            scanDeclItemToken.Value);
                    }
                }
            }


            ////
            /// Store declaration items into the declaration list.
            /// If there was already an item with the same name in the list, then an error is generated.
            ////
            foreach (var itemToken in itemTokenList)
            {
                // A name repeated within one declaration, or across two declarations of the same
                // kind, is rejected. The error names the keyword.
                if (!declarationList.Contains(itemToken.Value))
                {
                    declarationList.Add(itemToken.Value);
                }
                else
                {
                    ThrowSemaException(SemaError.DuplicateDeclaration, itemToken.Location, declarationToken.Value);
                }
            }
        }

        public void HandlePatternHeaderEnd()
        {
            foreach (var exportedName in _pattern.Exports.Items)
            {
                // A name may not be both imported and exported. The error points at the export
                // keyword.
                if (_importsDeclarationList.Contains(exportedName))
                {
                    ThrowSemaException(SemaError.IdenticalImportExportDeclarations, _exportDelcarationLocation);
                }
            }
        }

        #endregion Pattern and Header

        #region Pattern Declaration and PinItem

        public void HandlePatternDeclaration(Boolean isKeepAlivePattern, Token patternName)
        {
            _pattern.IsKeepAlivePattern = isKeepAlivePattern;
            _pattern.PatternName = patternName.Value;
        }

        /// <param name="pinGroupFormatToken">Format of the pin item, or null (treated as Binary).</param>
        public void HandlePinItem(Token pinItemNameToken, Token pinGroupFormatToken)
        {
            var pinItemName = pinItemNameToken.Value;
            var pinGroupFormat = PinGroupFormat.Binary;
            IPinGroup group;
            // A name that is not a pin group is treated as a single pin and validated against the
            // pin map below.
            _pinMap.NameToPinGroup.TryGetValue(pinItemName, out group);

            var existingPinItemNames = _pattern.PinItems.Select(x => x.Name);
            if (existingPinItemNames.Contains(pinItemName))
            {
                ThrowSemaException(SemaError.DuplicatePinItem, pinItemNameToken.Location, pinItemName);
            }
                ////
                // For simplicity and sanity, only deal with multi-signal items (like Pin Groups) that 
                // do not mix pins for parallel signals and serial signals.
                ////
            
            
            var allExistingPinNames = _pattern.PinItems.SelectMany(x => x.GetAllPinNames()).ToHashSet();


            HashSet<string> pinsIntheCurrentPinItem = new HashSet<string>();

            if (group == null)
            {
                ////
                // We have a single pin that is not part of a group.
                ////
                pinsIntheCurrentPinItem.Add(pinItemName);
            }
            else
            {
                ////
                // HashSet of pins in the group being added.
                ////
                pinsIntheCurrentPinItem = group.PinReferences.Select(x => x.Name).ToHashSet();
            }

            // A pin may belong to only one pin item. For example, adding a group that contains a
            // pin already listed on its own is rejected.
            if (pinsIntheCurrentPinItem.Overlaps(allExistingPinNames))
            {
                ThrowSemaException(SemaError.OverlappingPins, pinItemNameToken.Location, pinItemName);
            }

            if (group == null)
            {
                ////
                /// We're adding a pin, make sure it exists and is a DUTPin
                ////
                IPin pin;
                if (!_pinMap.NameToPin.TryGetValue(pinItemName, out pin))
                {
                    ThrowSemaException(
                        SemaError.PinItemNotFound,
                        pinItemNameToken.Location,
                        pinItemNameToken.Value);
                }
                else if (!(pin is DUTPin))
                {
                    ThrowSemaException(
                        SemaError.PinNotDutPin,
                        pinItemNameToken.Location,
                        pin.Name);
                }
            }
            else
            {
                ////
                /// We're adding a pin group, make sure the pins in it are DUT pins
                ////
                foreach (var pin in group.PinReferences)
                {
                    if (!(pin is DUTPin))
                    {
                        ThrowSemaException(
                            SemaError.PinNotDutPin,
                            pinItemNameToken.Location,
                            pin.Name);
                    }
                }
                ////
                /// If a format was specified, store it (applies only to pin Groups).
                ////
                if (pinGroupFormatToken != null)
                {
                    // Any format letter other than b, u or x leaves the default Binary. Single
                    // pins always use Binary.
                    switch (pinGroupFormatToken.Value)
                    {
                        case "b":
                            pinGroupFormat = PinGroupFormat.Binary;
                            break;
                        case "u":
                            pinGroupFormat = PinGroupFormat.UnsignedDecimal;
                            break;
                        case "x":
                            pinGroupFormat = PinGroupFormat.Hexadecimal;
                            break;
                    }
                }
            }

            // Pin types come from the scan declarations, so the header must be processed before
            // pin items.
            _pattern.AppendNewPinItem(pinItemName,
                                      pinGroupFormat,
                                      (group != null) ? group.PinReferences.Select(x => x.Name) : null,
                                      (group != null) ? group.PinReferences.Select(x => GetPinType(x.Name)).ToArray() : new PinType[] { GetPinType(pinItemName) });

            // Every new pin item and each of its pins starts with an edge multiplier of 1 until a
            // marker line changes it.
            _edgeXForPinItems.Add(1);
            for (var i = 0; i < ((group != null) ? group.PinReferences.Length : 1); i++)
            {
                _edgeXForPins.Add(1);
            }
        }

        private PinType GetPinType(string pinName)
        {
            // Assert: pinName must exist, since we previously validated that PinReferences exist for each pin in a group added.
            if (_scanInDeclarationList.Contains(pinName))
            {
                // A pin cannot be in both lists because SetDeclaration rejects that, so the order
                // of these checks does not change the result.
                return PinType.ScanInput;
            }
            if (_scanOutDeclarationList.Contains(pinName))
            {
                return PinType.ScanOutput;
            }
            return PinType.Parallel;
        }

        #endregion Pattern Declaration and PinItem

        #region Vector

        public void HandleVectorBegin(SourceLocation location)
        {
            if (_pattern.IsKeepAlivePattern)
            {
                   // Limit the total number of vectors that can be in a keep alive pattern.
                if (_pattern.VectorCount >= KeepAlivePatternVectorCountLimit)
                {
                    ThrowSemaException(
                        SemaError.ExceededKeepAlivePatternVectorCountLimit,
                        location,
                        KeepAlivePatternVectorCountLimit);
                }

                   // Printing duplicate KeepAlive opcodes on lines [i] and [i+1] is not allowed:

                   //   this;
                   //   keep_alive;

                   //   this;
                   //   keep_alive;

                   // Printing duplicate KeepAlive opcodes on lines [i] and [i+x] is also NOT allowed:

                   //   this;
                   //   keep_alive;
                   //   that;
                   //   keep_alive;

                if (_pattern.VectorCount > 0
                    && _pattern.GetVectorCommand(_pattern.VectorCount - 1) is KeepAlive)
                {
                    ThrowSemaException(
                        SemaError.OnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode,
                        location,
                        Token.GetTokenName(TokenKind.OpcodeKeepAlive));
                }
            }

            ////
            /// Initialize persistent local state for parsing the vector
            ////
            _vectorComments.Clear();
            _vectorOpcodeFlags.Clear();
            _vectorCommand = null;
            // The new vector gets as many edge rows as the current maximum multiplier, which
            // carries over from earlier marker lines.
            _vectorIndex = _pattern.AppendNewVectorForCompiling(m_edgeXForPinItemsMax);
            _pinGroupIndex = 0;
            _edgeXIndex = 0;

            ////
            /// Note: edgeXForPins persists from last vector forward to this vector 
            ////
        }

        public void HandleAdditionalEdgeXRowBegin()
        {
            _vectorComments.Clear();
        }

        public void HandleVectorOpcodeModifyBegin(Int32 vectorIndex)
        {
            ////
            /// Initialize persistent local state for parsing the vector
            ////
            _vectorOpcodeFlags.Clear();
            _vectorCommand = null;
            _vectorIndex = vectorIndex;
            _pinGroupIndex = 0;
            _edgeXIndex = 0;

            ////
            /// Initialize trackers for labels and imports.
            /// We have some code that depends on the context-specific semantic analyzer instance to store the valid labels for a pattern.  
            /// This is so that we can validate known labels when importing clips into other patterns during modification.  
            /// This lets us provide the user better feedback before committing the patterm modification.
            /// However, we cannot create a specific instance of the semantic analyzer class only for this purpose, as we need the constructor
            /// parameters (such as Options, Pin to Pin group mapping, and Export labels).  To work around this, we heavily re-use the 
            /// semantic analyzer, but fake it out by re-initializing all of the labels and imports from the target pattern at this point.
            /// This is why all of the "local label" store for the current artifact, is the labels in the "target" pattern at this point.
            ////
            _localLabels = _pattern.VectorLabels.ToHashSet();

            // When a single vector is modified, the target pattern's imports stand in for the
            // header declarations.
            _importsDeclarationList = new Declaration(_pattern.CalculateImports());

            /// Initialize ability to track EdgeX settings
            _edgeXForPinItems.Clear();
            // These are cleared to empty rather than one entry per pin item, so
            // GetNextPinGroupIndex finds no pin items in this mode.
            _edgeXForPins.Clear();
            m_edgeXForPinItemsMax = 1;
            _sourceWaveformNames.Clear();
            _captureWaveformNames.Clear();

            ////
            /// Note: edgeXForPins persists from last vector forward to this vector 
            ////
        }

        /// <summary>
        /// This is only used in the context of a not full-pattern edit session to emulate the V1.0 handling of this 
        /// </summary>
        public void HandleVectorOpcodeModifyEnd()
        {
            // There is no text position when modifying a single vector, so errors carry an empty
            // location.
            var sourceLocationOfEndOfLastVector = new SourceLocation();

            /// When modifying a single vector, we have the additional constraint that we must validate the modified vector 
            /// as behaving properly in the context of the patterns vector's and vector opcodes based on the vector's new position.
            if (_vectorIndex == (_pattern.VectorCount - 1))
            {
                // A modified last vector must obey the same end-of-pattern rules as a full
                // compile.
                ValidateLastVector(sourceLocationOfEndOfLastVector);
            }
            else if (_pattern.IsKeepAlivePattern && _pattern.GetVectorCommand(_vectorIndex) is KeepAlive)
            {
                    // Printing duplicate KeepAlive opcodes on lines [i] and [i+1] is not allowed:

                    //   this;
                    //   keep_alive;

                    //   this;
                    //   keep_alive;

                    // Printing duplicate KeepAlive opcodes on lines [i] and [i+x] is also NOT allowed:

                    //   this;
                    //   keep_alive;
                    //   that;
                    //   keep_alive;
                ThrowSemaException(
                    SemaError.OnlyLastVectorInKeepAlivePatternCanHaveKeepAliveOpcode,
                    sourceLocationOfEndOfLastVector,
                    Token.GetTokenName(TokenKind.OpcodeKeepAlive));
            }

        }

        public void HandleVectorLabel(Token labelToken)
        {
            if (_pattern.IsKeepAlivePattern)
            {
                ThrowSemaException(
                    SemaError.LabelsNotAllowedInKeepAlivePattern,
                    labelToken.Location);
            }

            try
            {
                // The count is checked before adding, so at most 8191 local labels are accepted.
                if (_localLabels.Count == MaxLabelCount)
                {
                    ThrowSemaException(
                                SemaError.ExceededMaxLocalLabelCount,
                                labelToken.Location,
                                labelToken.Value,
                                MaxLabelCount);
                }

                _pattern.SetVectorLabel(_vectorIndex, labelToken.Value, true);
                // Defining a label resolves any earlier forward reference to it.
                _unresolvedLabelTokenDict.Remove(labelToken.Value);
                _localLabels.Add(labelToken.Value);
            }
            catch (ModelInputValidationException ex)
            {
                ThrowSemaException(
                    SemaError.InvalidLabelFromModel,
                    labelToken.Location,
                    labelToken.Value,
                    ex.Message);
            }
        }

        public void HandleVectorCommandClear()
        {
            try
            {
                _pattern.SetVectorCommand(_vectorIndex, null);
            }
            catch (ModelInputValidationException ex)
            {
                throw new CompileException(ex.Message);
            }
        }

        public void HandleVectorOpcodeListEnd()
        {
                ////
                /// The legacy U8 compiler require NoOp opcodes to have timing set,
                /// but in HSDIO vectors are permitted to create pure-timing vectors
                /// without NoOp.  Therefore, we need to explicitly since Loops have
                /// been removed, because under the HSDIO Opcode semantics the
                /// combination Loop/NoOp, Loop/Pass and Loop/Fail are combined into a single opcode.
                ////
            if (_vectorOpcodeFlags.Count > 0)
            {
                // Flags without an opcode are attached to an implicit NoOp. With no flags and no
                // opcode, null is stored and the vector has no command.
                if (_vectorCommand == null) 
                {
                    _vectorCommand = new NoOp();
                }

                foreach (var vectorOpcodeFlag in _vectorOpcodeFlags)
                {
                    _vectorCommand.AddOpcodeFlags(vectorOpcodeFlag);
                }
            }

            try
            {
                _pattern.SetVectorCommand(_vectorIndex, _vectorCommand);
            }
            catch (ModelInputValidationException ex)
            {
                throw new CompileException(ex.Message);
            }
        }

        #region Vector Opcodes

        /// <summary>
        /// Called for opcode flags such as Capture, Match or Source.
        /// </summary>        
        internal void HandleVectorOpcodeFlag(Token opcodeFlagToken)
        {
            if (_pattern.IsKeepAlivePattern
                && !AllowedOpcodeTokensForKeepAlivePatterns.Contains(opcodeFlagToken.NonAmbiguousTokenKind))
            {
                ThrowSemaException(
                    SemaError.InvalidOpcodeForKeepAlivePattern,
                    opcodeFlagToken.Location,
                    Token.GetTokenName(opcodeFlagToken.NonAmbiguousTokenKind),
                    String.Join(", ", AllowedOpcodeTokensForKeepAlivePatterns.Select(Token.GetTokenName)));
            }

            OpcodeFlags opcodeFlag;
            switch (opcodeFlagToken.NonAmbiguousTokenKind)
            {
                case TokenKind.OpcodeFlagSource:
                    opcodeFlag = OpcodeFlags.Source;
                    break;
                case TokenKind.OpcodeFlagCapture:
                    opcodeFlag = OpcodeFlags.Capture;
                    break;
                case TokenKind.OpcodeFlagMatch:
                    opcodeFlag = OpcodeFlags.Match;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("opcodeFlagToken");
            }

            // A following vector exists only in modify mode. If it is a call, this vector's only
            // allowed flag is Match, checked as a NoOp carrying the flag.
            if (_vectorIndex + 1 < _pattern.VectorCount
                && _pattern.GetVectorCommand(_vectorIndex + 1) is CallCode)
            {
                ValidateCallOpcodeRule(opcodeFlagToken.Location, NoOp.Singleton, opcodeFlag);
            }

            // This covers an opcode that appeared before the flag. The reverse order is checked in
            // HandleVectorOpcode.
            if (_vectorCommand != null
                && !_vectorCommand.IsCompatible(opcodeFlag))
            {
                ThrowSemaException(
                    SemaError.IncompatibleCombinedOpcodes,
                    opcodeFlagToken.Location,
                    Token.GetTokenName(opcodeFlagToken.NonAmbiguousTokenKind),
                    _vectorCommand.Name);
            }

            foreach (var existingOpcodeFlag in _vectorOpcodeFlags)
            {
                // Repeating the same flag on one vector is reported as an incompatible
                // combination.
                if (existingOpcodeFlag == opcodeFlag)
                {
                    ThrowSemaException(
                        SemaError.IncompatibleCombinedOpcodes,
                        opcodeFlagToken.Location,
                        Token.GetTokenName(opcodeFlagToken.NonAmbiguousTokenKind),
                        Opcode.GetOpcodeFlagsAsString(existingOpcodeFlag));
                }
            }
            _vectorOpcodeFlags.Add(opcodeFlag);
        }

        internal IOpcode HandleVectorOpcode(Token opcodeToken)
        {
            if (_pattern.IsKeepAlivePattern
                && !AllowedOpcodeTokensForKeepAlivePatterns.Contains(opcodeToken.NonAmbiguousTokenKind))
            {
                ThrowSemaException(
                    SemaError.InvalidOpcodeForKeepAlivePattern,
                    opcodeToken.Location,
                    Token.GetTokenName(opcodeToken.NonAmbiguousTokenKind),
                    String.Join(", ", AllowedOpcodeTokensForKeepAlivePatterns.Select(Token.GetTokenName)));
            }

            // The opcode type comes from the token kind, and an instance is created with its
            // parameterless constructor.
            var command = (IOpcode) Activator.CreateInstance(
                Token.GetOpcodeTokenClassType(opcodeToken.NonAmbiguousTokenKind));

            // The first vector has no predecessor, so a call there skips the preceding-vector
            // rule.
            if (_vectorIndex > 0 && command is CallCode)
            {
                var prevCommand = _pattern.GetVectorCommand(_vectorIndex - 1);
                // The previous vector's whole flag value is checked. Only None or exactly Match
                // passes, so combined flags fail.
                ValidateCallOpcodeRule(opcodeToken.Location, prevCommand, prevCommand.Flags);
            }

            if (_vectorIndex + 1 < _pattern.VectorCount
                && _pattern.GetVectorCommand(_vectorIndex + 1) is CallCode)
            {
                ValidateCallOpcodeRule(opcodeToken.Location, command, OpcodeFlags.None);
            }

            // Each vector may have only one opcode.
            if (_vectorCommand != null)
            {
                ThrowSemaException(
                    SemaError.IncompatibleCombinedOpcodes,
                    opcodeToken.Location,
                    Token.GetTokenName(opcodeToken.NonAmbiguousTokenKind),
                    _vectorCommand.Name);
            }
            foreach (var vectorOpcodeFlag in _vectorOpcodeFlags)
            {
                if (!command.IsCompatible(vectorOpcodeFlag))
                {
                    ThrowSemaException(
                        SemaError.IncompatibleCombinedOpcodes,
                        opcodeToken.Location,
                        Token.GetTokenName(opcodeToken.NonAmbiguousTokenKind),
                        Opcode.GetOpcodeFlagsAsString(vectorOpcodeFlag));
                }
            }

                // No edge multiplier support for Scan-based opcodes, because we don't have sufficient constraints.
            if (command is Scan
                && m_edgeXForPinItemsMax > 1)
            {
                ThrowSemaException(
                    SemaError.UnsupportedEdgeMultiplierForScan,
                    opcodeToken.Location,
                    m_edgeXForPinItemsMax,
                    1);
            }


            _vectorCommand = command;
            _lastVectorOpcodeLocation = opcodeToken.Location;

            return command;
        }

        #region Opcode Parameter Handling
        /*
            ====================================================================
            Typically Opcode grammar rules look like the below and are modeled by
            the Token...

                opcode_waveform_target_capture
                : Capture TargetName
                {
                    $$ = $1;
                    active_analyzer.HandleCaptureStartOpcode($1, $2);
                    $$.temp_token_ref = $2;
                }
                ;


            Because Token MUST be declared by the generated parser and these 
            references persist until the analyzer processes them, we need to take
            the token references and stuff them into the Token. To do this, we add a transitory
            property and what we will do with the references, etc..

            During analysis of the outer rule (opcode_start_clause) the 
            temp_token_ref is set to null immediately after it has been parsed

            opcode_start_clause
            : opcode_waveform_target_capture
            {
                $$ = $1;
                active_analyzer.HandleVectorOpcode($1);
                $$.temp_token_ref = null;
            }
        */

        internal void HandleCaptureStartOpcode(Token opcode, Token target)
        {
            Log.Assert(0U, opcode.NonAmbiguousTokenKind == TokenKind.OpcodeCaptureStart,
                        "Wrong opcode token passed to HandleCaptureStartOpcode");

            _captureWaveformNames.Add(target.Value);

            // Only distinct names are counted, across the whole pattern. The name is added before
            // the check, so the 513th distinct name throws.
            if (_captureWaveformNames.Count > MaxWaveformNameCount)
            {
                ThrowSemaException(
                                    SemaError.ExceededMaxCaptureWaveformCount,
                                    target.Location,
                                    target.Value,
                                    MaxWaveformNameCount);
            }
        }

        internal void HandleSourceStartOpcode(Token opcode, Token target)
        {
            Log.Assert(0U, opcode.NonAmbiguousTokenKind == TokenKind.OpcodeSourceStart,
                        "Wrong opcode token passed to HandleSourceStartOpcode");

            _sourceWaveformNames.Add(target.Value);

            // Same rule as for capture names: a limit of 512 distinct names per pattern, counted
            // before the check.
            if (_sourceWaveformNames.Count > MaxWaveformNameCount)
            {
                ThrowSemaException(
                                    SemaError.ExceededMaxSourceWaveformCount,
                                    target.Location,
                                    target.Value,
                                    MaxWaveformNameCount);
            }
        }
        #endregion Opcode Parameter Handling
        #endregion Vector Opcodes

        public void HandleVectorTimeSet(Token timeSetToken)
        {
            if (_pattern.IsKeepAlivePattern
                && !timeSetToken.Is(TokenKind.Dash))
            {
                ThrowSemaException(
                    SemaError.InvalidTimeSetKeepAlivePatternAllowsOnlyDash,
                    timeSetToken.Location,
                    timeSetToken.Value);
            }

            try
            {
                // "-" is always accepted. Any other timeset must appear in the header's timeset
                // declaration.
                if (timeSetToken.Is(TokenKind.Dash)
                    || _timeSetDeclarationList.Contains(timeSetToken.Value))
                {
                    _pattern.SetVectorTimeSet(_vectorIndex, timeSetToken.Value);
                }
                else
                {
                    ThrowSemaException(
                        SemaError.InvalidTimeSetReference,
                        timeSetToken.Location,
                        timeSetToken.Value);
                }
            }
            catch (ModelInputValidationException ex)
            {
                ThrowSemaException(
                    SemaError.InvalidTimeSetFromModel,
                    timeSetToken.Location,
                    timeSetToken.Value,
                    ex.Message);
            }
        }

        public void HandleVectorPinItemValue(Token valueToken)
        {
            ////
            /// Validate that the number of pin states is valid.
            ////
            if (_pinGroupIndex >= _pattern.PinItems.Count)
            {
                ThrowSemaException(SemaError.WrongNumberOfPinItemsInVector, valueToken.Location);
            }

            try
            {
                // -1 as the scan index means a regular vector row rather than scan data.
                _pattern.SetPinItemPinStatesFromString(_vectorIndex, -1, _pinGroupIndex, _edgeXIndex, valueToken.Value, true);
            }
            catch (ModelInputValidationException ex)
            {
                ThrowSemaException(
                        SemaError.InvalidPinStateFromModel,
                        valueToken.Location,
                        valueToken.Value,
                        ex.Message);
            }

            ////
            /// Obtain the set of pin states to validate.
            /// For validation purposes, know that we're interested in the pin state that pertains
            /// to the edgeX for the given pin.
            ////
            if (_edgeXIndex > 0)
            {
                var pinStateIndex = _pattern.GetPinStateIndexForCompiling(_vectorIndex, -1, _edgeXIndex);
                var pinGroup = _pattern.PinItems[_pinGroupIndex];

                var totalPinCount = pinGroup.GetTotalPinCount();
                for (var pinIndex = 0; pinIndex < totalPinCount; pinIndex++)
                {
                    var absolutePinIndex = pinGroup.StartIndex + pinIndex;
                    var pinEdgeXCount = _edgeXForPins[absolutePinIndex];
                    if (_edgeXIndex < pinEdgeXCount)
                    {
                        var pinState = _pattern.GetPinStateUsingPinStateIndex(pinStateIndex, absolutePinIndex);
                        if (pinState == PinState.Unused)
                        {
                            var pinName = pinGroup.GetPinName(pinIndex);

                            ThrowSemaException(
                                SemaError.PinStatesResultInWrongPinEdgeMultiplier,
                                valueToken.Location,
                                pinName,
                                PinStateConverter.PinStateToChar(PinState.Unused));
                        }
                    }
                }
            }

            if (_pattern.IsKeepAlivePattern)
            {
                var pinStates = _pattern.GetPinItemPinStates(_vectorIndex, -1, _pinGroupIndex, _edgeXIndex);
                if (!pinStates.All(AllowedPinStatesForKeepAlivePatterns.Contains))
                {
                    ThrowSemaException(
                        SemaError.InvalidPinStateForKeepAlivePattern,
                        valueToken.Location,
                        valueToken.Value,
                        String.Join(
                            ", ",
                            AllowedPinStatesForKeepAlivePatterns.Select(
                                x => PinStateConverter.PinStateToString(x, true))));
                }
            }

            // The next pin item is skipped if its multiplier does not reach the current row. In
            // row 0 every item is visited.
            _pinGroupIndex = GetNextPinGroupIndex(_pinGroupIndex + 1, _edgeXIndex);
        }

        private int GetNextPinGroupIndex(int startingIndex, int edgeXIndex)
        {
            // This returns the first pin item at or after startingIndex that has a value in the
            // given edge row. For [1, 2, 1] and row 1 starting at 0, it returns 1.
            for (var i = startingIndex; i < _edgeXForPinItems.Count; i++)
            {
                if (_edgeXForPinItems[i] > edgeXIndex)
                {
                    return i;
                }
            }
            // Count means no further item needs a value in this row, which is what
            // HandleVectorSemicolon expects.
            return _edgeXForPinItems.Count;
        }

        #region Edge X
        public void HandleEdgeXMarkersBegin(SourceLocation location)
        {
            _pinGroupIndex = 0;
            _edgeXIndex = 0;
            // The marker line recomputes the maximum from scratch. Per-item and per-pin counts are
            // overwritten one by one as markers arrive.
            m_edgeXForPinItemsMax = 1;
        }

        public void HandleEdgeXMarker(Token valueToken)
        {
            ////
            /// Validate that the number of pin states is valid.
            ////
            if (_pinGroupIndex >= _pattern.PinItems.Count)
            {
                ThrowSemaException(SemaError.WrongNumberOfEdgeXMarkers, valueToken.Location);
            }
            // The final character is dropped and the rest is split on 'x'. For example, "2x1x"
            // gives [2, 1]. NumberStyles.None accepts only plain digits.
            var tokenMarkers = valueToken.Value.Remove(valueToken.Value.Length - 1)
                .Split(new[] {'x'})
                .Select(x => Int32.Parse(x, NumberStyles.None, CultureInfo.InvariantCulture))
                .ToArray();

            // There must be one marker per pin in the item; a single pin takes exactly one.
            if (tokenMarkers.Length != _pattern.PinItems[_pinGroupIndex].GetTotalPinCount())
            {
                ThrowSemaException(SemaError.InvalidEdgeXMarker, valueToken.Location);
            }
            if (tokenMarkers.Any(x => !SupportedEdgeMultiplierValues.Contains(x)))
            {
                ThrowSemaException(
                            SemaError.UnsupportedEdgeMultiplierValue,
                            valueToken.Location,
                            String.Join(", ", SupportedEdgeMultiplierValues));
            }
            
            // The item's edge count is its largest pin marker. For example, [1, 2] gives 2, which
            // may also raise the vector-wide maximum.
            var pinGroupEdgeXCount = tokenMarkers.Max();

            _edgeXForPinItems[_pinGroupIndex] = pinGroupEdgeXCount;

            if (pinGroupEdgeXCount > m_edgeXForPinItemsMax)
            {
                m_edgeXForPinItemsMax = pinGroupEdgeXCount;
            }

            var startPinIndex = _pattern.PinItems[_pinGroupIndex].StartIndex;
            for (var i = 0; i < tokenMarkers.Length; i++)
            {
                _edgeXForPins[startPinIndex + i] = tokenMarkers[i];
            }

            _pinGroupIndex++;
        }

        public void HandleEdgeXMarkersEnd(Token semicolonToken)
        {
            ////
            /// Validate that the number of edge x markers is valid.
            ////

            if (_pattern.PinItems.Count != _pinGroupIndex)
            {
                ThrowSemaException(SemaError.WrongNumberOfEdgeXMarkers, semicolonToken.Location);
            }
        }
        #endregion Edge X

        public void HandleVectorComment(Token commentToken)
        {
            _vectorComments.Add(commentToken.Value);
        }

        public void HandleVectorSemicolon(Token semicolonToken)
        {
            ////
            /// Validate that the required number of pin states has been parsed for an EdgeX=1 vector.
            ////
            if (_pattern.PinItems.Count != _pinGroupIndex)
            {
                ThrowSemaException(
                                    SemaError.WrongNumberOfPinItemsInVector,
                                    semicolonToken.Location);
            }

            // If more edge rows follow, this positions the index on the first pin item that needs
            // a value in the next row.
            if (_edgeXIndex + 1 < m_edgeXForPinItemsMax)
            {
                _pinGroupIndex = GetNextPinGroupIndex(0, _edgeXIndex + 1);
            }
        }

        public void HandleVectorEdgeXRowEnd()
        {
            if (_vectorComments.Count > 0)
            {
                // Comments are stored per edge row and joined with CRLF.
                _pattern.SetVectorComment(
                    _vectorIndex,
                    _edgeXIndex,
                    string.Join("\r\n", _vectorComments));
                _vectorComments.Clear();
            }
            // Advancing the row here is what IsExpectingAdditionalEdgeXPinStates compares against
            // the maximum.
            _edgeXIndex++;
        }

        private void ValidateLastVector(SourceLocation sourceLocationOfEndOfLastVector)
        {
            // An empty pattern is not checked here; HandlePatternEnd reports it separately.
            if (_pattern.VectorCount > 0)
            {
                var lastVectorCommand = _pattern.GetVectorCommand(_pattern.VectorCount - 1);
                // A call may not end the pattern.
                if (lastVectorCommand is CallCode)
                {
                    //Note that because of the definition of the opcode_start_clause, it is currently not possible 
                    //for our grammar to end in something like LocallyTerminatedCallOpcode.  It will always end
                    //in CallOpcode.
                    ThrowSemaException(
                        SemaError.InvalidLastVectorOpcode,
                        _lastVectorOpcodeLocation,
                        lastVectorCommand.Name);
                }
                else if (_pattern.IsKeepAlivePattern
                    && !(lastVectorCommand is KeepAlive))
                {
                    ThrowSemaException(
                        SemaError.LastVectorInKeepAlivePatternMustHaveKeepAliveOpcode,
                        sourceLocationOfEndOfLastVector,
                        Token.GetTokenName(TokenKind.OpcodeKeepAlive));
                }
            }
        }

        public void HandleScanDataBegin()
        {
            _pinsInScan.Clear();
        }

        public void HandleScanDataPin(Token pinNameToken)
        {
            var pinName = pinNameToken.Value;
            // Scan data is accepted only for pins declared scan_in or scan_out in the header.
            if (!_scanInDeclarationList.Contains(pinName) && !_scanOutDeclarationList.Contains(pinName))
            {
                ThrowSemaException(SemaError.ScanPinMustBeDeclaredInHeader, pinNameToken.Location, pinName);

            }
            // Recorded so HandleScanDataEnd can require data for every declared scan pin.
            _pinsInScan.Add(pinName);

            _scanPinIndex = _pattern.GetPinIndexFromPinName(pinName);
            // Scan and edge positions restart for each pin's data.
            _scanIndex = 0;
            _edgeXIndex = 0;

            // Scan pins must keep an edge multiplier of 1.
            var edgeXCount = _edgeXForPins[_scanPinIndex];
            if (edgeXCount > 1)
            {
                ThrowSemaException(
                    SemaError.UnsupportedEdgeMultiplierForScan,
                    pinNameToken.Location,
                    edgeXCount, 1);
            }
        }

        public void HandleScanDataValue(Token valueToken, Boolean isLast)
        {
            ////
            /// We check for two possibilities.
            /// The number of states provided does not match the scan count.
            /// The number of states provided is too much and overflows the array.
            ////
            try
            {
                var edgeXCount = _edgeXForPins[_scanPinIndex];

                // This cast relies on scan data being parsed only when the vector's command is a
                // Scan, as IsExpectingScanData reports.
                var vectorOpcode = (Scan) _vectorCommand;
                var scanCount = vectorOpcode.ScanCount;
                var pinStateCount = valueToken.Value.Length;
                var currentScanDataShiftIndex = ((edgeXCount*_scanIndex) + _edgeXIndex);
                // For example, with a multiplier of 1, a scan count of 8 and 5 states already set,
                // 3 shifts remain. A 4-state chunk is rejected, and so is a final chunk of 2.
                var remainingScanDataShiftsToProcess = ((edgeXCount*scanCount) - currentScanDataShiftIndex);
                if (pinStateCount > remainingScanDataShiftsToProcess
                    || (isLast && remainingScanDataShiftsToProcess != pinStateCount))
                {
                    ThrowSemaException(
                        SemaError.WrongNumberOfPinStatesInScanChain,
                        valueToken.Location);
                } 

                // The call advances _scanIndex and _edgeXIndex through ref, so the next chunk
                // continues where this one ended.
                _pattern.SetScanPinStatesForCompiling(_vectorIndex, ref _scanIndex, ref _edgeXIndex, _scanPinIndex, edgeXCount, valueToken.Value);
            }
            catch (ModelInputValidationException ex)
            {
                ThrowSemaException(
                            SemaError.InvalidPinStateFromModel,
                            valueToken.Location,
                            valueToken.Value,
                            ex.Message);
            }
        }

        public void HandleScanDataEnd(SourceLocation location)
        {
            // Every declared scan_in and scan_out pin needs data in each scan vector, not only the
            // pins that were listed.
            if (!_scanInDeclarationList.Items.All(_pinsInScan.Contains)
                || !_scanOutDeclarationList.Items.All(_pinsInScan.Contains))
            {
                ThrowSemaException(
                    SemaError.AllScanPinsMustHaveScanData,
                    location);
            }
        }

        #endregion Vector

        #region Pattern End and Weave

        public void HandlePatternEnd(SourceLocation location)
        {
            ////
            /// Must have at least one vector.
            ////
            if (_pattern.VectorCount == 0)
            {
                ThrowSemaException(SemaError.MustHaveAtLeastOneVector, location);
            }

            ////
            /// Validation of last vector.
            ////
            ValidateLastVector(location);

            ////
            /// Validation of required "export" references.
            ////
            foreach (var exportedName in _pattern.Exports.Items)
            {
                // An exported name must be a local label or the pattern's own name.
                if (!_localLabels.Contains(exportedName)
                    && exportedName != _pattern.PatternName)
                {
                    ThrowSemaException(
                        SemaError.UndefinedExportedLabel,
                        _exportDelcarationLocation,
                        exportedName);
                }
            }

            ////
            /// Validation of any "import" references.
            ////
            foreach (var importedName in _importsDeclarationList.Items)
            {
                // An imported name may not also be defined here, and may not be the pattern's own
                // name.
                if (_localLabels.Contains(importedName)
                    || importedName == _pattern.PatternName)
                {
                    ThrowSemaException(
                        SemaError.DefinedImportedLabel,
                        _importDeclarationLocation,
                        importedName);
                }
            }

            ////
            /// Validation of unresolved references...
            ////
            if (_unresolvedLabelTokenDict.Count > 0)
            {
                // Only one unresolved reference is reported: the first entry in the dictionary.
                var first = _unresolvedLabelTokenDict.First().Value;

                ThrowSemaException(
                        SemaError.UnresolvedCommandLabel,
                        first.Location,
                        first.Value);
            }


            ////
            /// Special case... we didn't export our own pattern name in the legacy file format.
            /// To be backwards compatible, we will export our patternname by default anyway for
            /// pre-HSDIO pattern formats.
            ////
            if (_loadedFileVersion < PatternVersions.ExplicitPatternNameExportRequired && !_pattern.Exports.Contains(_pattern.PatternName))
            {
                _pattern.Exports.Add(_pattern.PatternName);
            }
        }

        internal void CheckCommandLabelReference(Token targetToken)
        {
            ////
            /// A command label reference can be to a label defined in this pattern, 
            /// an imported label, or an undefined reference.
            ///
            /// If the reference is not defined in this pattern, nor is it 
            /// in the import list, it is possible that it will be defined 
            /// further along in the pattern, so we register it as unresolved 
            /// for now and we will check if it was resolved at the end 
            /// of the file.
            ////
            var refToResolve = targetToken.Value;
            // Only the first unresolved reference to a name is kept, so the error points at its
            // earliest use.
            if (!_importsDeclarationList.Contains(refToResolve)
                && !_localLabels.Contains(refToResolve)
                && !_pattern.PatternName.Equals(refToResolve)
                && !_unresolvedLabelTokenDict.ContainsKey(targetToken.Value))
            {
                _unresolvedLabelTokenDict.Add(targetToken.Value, targetToken);
            }
        }

        /// <summary>
        /// Only a NoOp or call opcode, with no opcode flag other than match, may precede a call opcode.
        /// </summary>
        private void ValidateCallOpcodeRule(SourceLocation location, 
                                            IOpcode previousVectorOpcode,
                                            OpcodeFlags previousVectorOpcodeFlag)
        {
            // A null previous opcode fails both type tests.
            if (previousVectorOpcode is NoOp || previousVectorOpcode is CallCode)
            {
                switch (previousVectorOpcodeFlag)
                {
                    case OpcodeFlags.None:
                    case OpcodeFlags.Match:
                        return;
                }
            }
            ThrowSemaException(SemaError.InvalidOpcodePrecedingOpcode,
                                location,
                                Token.GetTokenName(TokenKind.OpcodeCall),
                                String.Join(
                                    ", ",
                                    Token.GetTokenName(TokenKind.OpcodeCall),
                                    Token.GetTokenName(TokenKind.OpcodeFlagMatch)));
        }

        public void ValidateOkAfterRangeDeleted(int indexOfFirstVectorAfterDeletedRange)
        {
            // If the deleted range reached the end, the vector now last must satisfy the
            // end-of-pattern rules.
            if (indexOfFirstVectorAfterDeletedRange == _pattern.VectorCount)
            {
                ValidateLastVector(new SourceLocation());
            }
            else if (indexOfFirstVectorAfterDeletedRange > 0)
            {
                // Otherwise the two vectors that now meet at the seam are checked against the call
                // rule. When the deletion started at index 0, nothing precedes and nothing is
                // checked.
                var previousVectorOpcode = _pattern.GetVectorCommand(indexOfFirstVectorAfterDeletedRange - 1);
                if (_pattern.GetVectorCommand(indexOfFirstVectorAfterDeletedRange) is CallCode)
                {
                    ValidateCallOpcodeRule(new SourceLocation(), previousVectorOpcode, previousVectorOpcode.Flags);
                }
            }
        }

        #endregion Pattern End and Weave

        #region Properties

        /// <summary>
        /// Gets a value indicating if the analyzer is currently expecting
        /// EdgeX pin states.  This is contingent OpcodeType
        /// Scan Data declaration are not expected because this is sematically modelled
        /// as a Scan opcode.
        /// </summary>
        public bool IsExpectingAdditionalEdgeXPinStates
        {
            get { return _edgeXIndex < m_edgeXForPinItemsMax; }
        }

        public bool IsExpectingScanData
        {
            get { return _vectorCommand is Scan; }
        }
        #endregion

        #region Support
        protected internal void ThrowSemaException(
            SemaError error, SourceLocation location, params object[] formatArgs)
        {
            // File input reports the source location; user input omits it. Both branches throw, so
            // callers never continue past this call.
            if (!_options.FromUserInput)
            {
                throw new CompileException(error, location, formatArgs);
            }
            else
            {
                throw new CompileException(error, formatArgs);
            }
        }
        #endregion Support
    }
}
