using NationalInstruments.PatternBasedDigital.Model.Opcodes;
using NationalInstruments.PatternBasedDigital.Model.Properties;
using NationalInstruments.PatternBasedDigital.Model.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Numerics;
using NationalInstruments.Core;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// The PatternDefinition class defines a pattern document in memory.
    /// </summary>
    public class PatternDefinition : ReferencedFileDefinition, IPatternTransactional, IPattern, ITransactional, ISupportDisablingTransactionEnlisting
    {
        /// <summary>
        /// The ModelDefinitionType string.
        /// </summary>
        public const string ModelDefinitionTypeString = "DigitalPatternEditor.PatternDefinition";

        /// <summary>
        /// The default pattern name when a new pattern is created.
        /// </summary>
        public const string DefaultNewPatternName = "new_pattern";

        #region Transaction Related Data

        /// <summary>
        /// The pattern name starts as the default so a new document always has a valid identifier.
        /// </summary>
        private string _patternName = DefaultNewPatternName;

        #endregion

        #region Non Transaction Related Data

        private VectorDataList _vectors;
        private PatternLabelDictionary _labelDictionary;
        private VectorPinData _pinData;

        // Used solely for determining whether or not the HRAM info is current, or if changes were made after the HRAM
        // info was gathered, which means that it may no longer be current wrt the pattern data: changes in the label
        // dictionary, new IDs being used for labels, etc.
        // We don't want to trigger undo/redo dirty management on this. So we want it separate from all other aspects
        // of this class that participate in undo/redo dirty management so that we can avoid doing so. So we use a
        // value that's never persisted, is never loaded, and is not a part of any property or name or anything else,
        // and so is never exposed. It's just internal use.
        private object _hramInfoInvalidatedMarkerObject;
        /// <summary>
        /// HRAM info counts as invalidated while this differs by reference from the current marker.
        /// </summary>
        private object _hramInfoInvalidatedMarkerObjectWhenLastSaved;

        private BurstResult _overlayedBurstResult;
        /// <summary>
        /// This is the marker seen at the last overlay. If it differs from the current marker, the
        /// same burst result is overlaid again from scratch.
        /// </summary>
        private object _markerObjectWhenLastOverlayed;

        /// <summary>
        /// When false, OverlayBurstResult removes any existing overlay instead of applying one.
        /// </summary>
        private bool _hramOverlayEnabled = true;

        private bool _disableTransactionEnlisting;

        /// <summary>
        /// This maps a vector key and scan index to the burst result indices at that item. It is
        /// null when no overlay is applied, and every HRAM query tests it first.
        /// </summary>
        private Dictionary<VectorKeyAndScanIndex, List<int>> _vectorToBurstResultIndices;
        /// <summary>
        /// This maps a vector index to template failure data for scan vectors that have results in
        /// at least one scan item.
        /// </summary>
        private Dictionary<int, ScanVectorBurstResultsInfo> _scanVectorToBurstResultsInfo;

        // Maps vector and scan index to number of pin states that are failures
        // We use this instead of a regular Dictionary in order to be able to quickly iterate through the entries in sorted order.
        private SortedDictionary<VectorIndexAndScanIndex, int> _numFailuresPerVector;

        // This is a sorted list of the things that are > 0 in _numFailuresPerVector.
        // We use this so we can do binary searches to determine which entries in _numFailuresPerVector are greater than 0, so that
        // when we adjust them (or the index in the list changes, for example) we can dynamically update the list.
        private List<VectorIndexAndScanIndex> _vectorIndicesWithFailuresInSortedOrder;

        #endregion

        /// <summary>
        /// Creates a new pattern definition.
        /// </summary>
        [ExportDefinitionFactory(ModelDefinitionTypeString)]
        public static PatternDefinition Create(IElementCreateInfo info)
        {
            var definition = new PatternDefinition();
            definition.Init(info);
            return definition;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PatternDefinition"/> class.
        /// </summary>
        public PatternDefinition()
        {
            _Components = new OwnerComponentCollection(this);

            // MinValue marks "no known file time" until a load or save records a real one.
            LastWriteTimeUtc = DateTime.MinValue;
            // ClearAllData must run in the constructor, since every member below assumes the pin
            // data, vector list and label dictionary exist.
            ClearAllData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PatternDefinition"/> class.
        /// </summary>
        /// <param name="disableTransactions">When true, all transaction usage is disabled. In this case all code in the model
        /// must test if transactions are to be enlisted before enlisting.</param>
        public PatternDefinition(bool disableTransactions) : this()
        {
            // This is set after the chained constructor runs, so the initial ClearAllData never
            // sees the flag.
            _disableTransactionEnlisting = disableTransactions;
        }

        private readonly OwnerComponentCollection _Components;

        /// <summary>
        /// Get the File Path of loaded file
        /// </summary>
        public string LoadedFilePath
        {
            get
            {
                IReferencedFileService referencedFileService = null;
                if (ReferencingEnvoy != null)
                {
                    referencedFileService = ReferencingEnvoy.GetReferencedFileService();
                }
                // Without an envoy or a file service the path is empty.
                return referencedFileService != null ? referencedFileService.StoragePath : string.Empty;
            }
        }

        /// <summary>
        /// Get whether or not data is dirty and needs to be saved.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                IReferencedFileService referencedFileService = null;
                if (ReferencingEnvoy != null)
                {
                    referencedFileService = ReferencingEnvoy.GetReferencedFileService();
                }
                // A definition without a file service is never dirty.
                return referencedFileService != null && referencedFileService.IsDirty;
            }
        }

        /// <summary>
        /// Get the last write time for the loaded pattern file. This is used to determine whether or not another process
        /// made changes to the file since it was loaded, which would mean that we can't (easily) make changes to our
        /// copy of it.
        /// </summary>
        public DateTime LastWriteTimeUtc { get; set; }

        /// <summary>
        /// Gets component model object (pin map object, timing sheet object etc).
        /// </summary>
        public override IEnumerable<Element> Components => _Components;

        /// <summary>
        /// Gets or sets the pattern name.
        /// </summary>
        public string PatternName
        {
            get => _patternName;
            set
            {
                if (_patternName != value)
                {
                    ValidateIdentifier(value);
                    // The pattern name shares the label namespace. A name already used as a vector
                    // label is rejected.
                    if (_labelDictionary.LabelInUse(value))
                    {
                        throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture, ErrorStrings.DuplicateLabel, value));
                    }

                    var previousValue = _patternName;
                    _patternName = value;
                    // With enlisting disabled, as during load, the name changes without an undo
                    // item or HRAM invalidation.
                    if (!_disableTransactionEnlisting)
                    {
                        TransactionRecruiter.EnlistPropertyItem(this, "PatternName", previousValue, value, (c, _) => _patternName = c, TransactionHints.Semantic);
                        InvalidateHRAMInfo();
                    }
                }
            }
        }

        /// <summary>
        /// Gets the header comments lines.
        /// </summary>
        public IList<string> HeaderComments { get; private set; }

        // Convenience property used to get/set the Comments as a single string (as opposed to a list of strings as it is stored in the pattern). Used for persistence/UI.
        public string CommentsAsString
        {
            get => string.Join("\n", HeaderComments);

            // The value must not be null. Carriage returns are dropped so CRLF and LF both split
            // into the same lines.
            set
            {
                // we split up the string into lines
                var splitValue = value.Replace("\r", "").Split('\n');
                // An empty string splits into one empty line. It therefore counts as a change from
                // an empty comment list, even though both read back as "".
                if (!splitValue.SequenceEqual(HeaderComments))
                {
                    var oldValue = HeaderComments;
                    HeaderComments = new List<string>(splitValue);
                    if (!_disableTransactionEnlisting)
                    {
                        TransactionRecruiter.EnlistNonPersistedElementChange(this, "Comments_DummyProperty", oldValue, HeaderComments,
                                                                                  (currentValue, reason) =>
                                                                                  {
                                                                                      // Undo and redo swap whole list objects. The list
                                                                                      // that was replaced is never changed in place, so
                                                                                      // swapping it back restores the old lines.
                                                                                      if (reason == TransactionItemCallbackReason.UndoLastChange || reason == TransactionItemCallbackReason.RedoLastChange)
                                                                                          HeaderComments = currentValue;
                                                                                  });
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the version at which a downgrade warning is given on save.
        /// </summary>
        public uint? DowngradeWarningOnSaveVersion { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is a keep-alive pattern. This shouldn't get changed other than on a new pattern.
        /// </summary>
        public bool IsKeepAlivePattern { get; set; }

        /// <summary>
        /// Gets the largest edge multiplier used in the pattern.
        /// </summary>
        public int MaxEdgeMultiplierUsed => _pinData.MaxEdgeMultiplierUsed;

        /// <summary>
        /// Gets whether the pattern has at least one scan vector.
        /// </summary>
        public bool HasScanVector => _pinData.ScanVectorCount > 0;

        /// <summary>
        /// Calculates the minimum driver and editor versions that can handle the pattern, and the version at which saving gives a downgrade warning.
        /// </summary>
        public void GetMinimumCompatibleVersions(out uint minDriverVersion, out uint minEditorVersion, out uint downgradeWarningOnSaveVersion)
        {
            bool hasScanPin = Enumerable.Range(0, PinCount).Any(IsScanPin);
            // Scan use sets the highest floor, an edge multiplier above 1 the next, and plain
            // patterns the lowest. Opcodes can then only raise each value.
            if (HasScanVector || hasScanPin)
            {
                minDriverVersion = PatternVersionRequirements.Version_19_0;
                minEditorVersion = PatternVersionRequirements.Version_19_0;
                downgradeWarningOnSaveVersion = PatternVersionRequirements.Version_19_0;
            }
            else if (MaxEdgeMultiplierUsed > 1)
            {
                minDriverVersion = PatternVersionRequirements.Version_18_0;
                minEditorVersion = PatternVersionRequirements.Version_18_0;
                downgradeWarningOnSaveVersion = PatternVersionRequirements.Version_18_0;
            }
            else
            {
                minDriverVersion = PatternVersionRequirements.Version_1_0;
                minEditorVersion = PatternVersionRequirements.Version_1_0;
                // Plain patterns load on the oldest versions, but saving still warns from 17.1
                // onward.
                downgradeWarningOnSaveVersion = PatternVersionRequirements.Version_17_1;
            }

            var (opcodeMinDriverVersion, opcodeMinEditorVersion, opcodeDowngradeWarningOnSaveVersion) = _vectors.GetOpcodeMinimumCompatibleVersions();
            // Each of the three results is the larger of the pattern's floor and what its opcodes
            // need.
            minDriverVersion = Math.Max(minDriverVersion, opcodeMinDriverVersion);
            minEditorVersion = Math.Max(minEditorVersion, opcodeMinEditorVersion);
            downgradeWarningOnSaveVersion = Math.Max(downgradeWarningOnSaveVersion, opcodeDowngradeWarningOnSaveVersion);
        }

        /// <summary>
        /// Gets whether the pattern was loaded from a file format version newer than the current one.
        /// </summary>
        public bool LoadedFromNewerFileFormatVersionThanCurrent => Version.Major > PatternVersions.CurrentMajorVersion || (Version.Major == PatternVersions.CurrentMajorVersion && Version.Minor > PatternVersions.CurrentMinorVersion);

        /// <summary>
        /// Gets whether saving should warn about downgrading the file format version.
        /// </summary>
        public bool WarnIfDowngradingFileFormatVersion
        {
            get
            {
                if (DowngradeWarningOnSaveVersion.HasValue)
                {
                    // A warning is given only when a downgrade version is set and it is at least
                    // 21.8. Unset means no warning.
                    return DowngradeWarningOnSaveVersion.Value >= PatternVersionRequirements.Version_21_8;
                }
                return false;
            }
        }

        /// <summary>
        /// Sets the pattern format version back to the current version.
        /// </summary>
        public void RevertVersionToCurrent()
        {
            // Only the version numbers change. Contents are not checked against the older format.
            Version.Major = PatternVersions.CurrentMajorVersion;
            Version.Minor = PatternVersions.CurrentMinorVersion;
        }

        /// <summary>
        /// Resets all pattern data to an empty pattern.
        /// </summary>
        public void ClearAllData()
        {
            Version = new VersionDeclaration(PatternVersions.CurrentMajorVersion, PatternVersions.CurrentMinorVersion);
            _pinData = new VectorPinData();
            // The vector list reports time set changes through this callback, which may record an
            // undo notice.
            _vectors = new VectorDataList(OnTimeSetsChanged);
            _labelDictionary = new PatternLabelDictionary();
            HeaderComments = new List<string>();
            Exports = new Declaration();
        }

        /// <summary>
        /// Called when the pattern has been loaded from its file.
        /// </summary>
        public void OnLoadFromFileComplete()
        {
            try
            {
                // For a path that doesn't exist, File.GetLastWriteTimeUtc returns a fixed sentinel
                // time rather than throwing. An empty or invalid path throws and falls back to
                // DateTime.MinValue.
                LastWriteTimeUtc = File.GetLastWriteTimeUtc(LoadedFilePath);
            }
            catch (Exception)
            {
                LastWriteTimeUtc = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Called when the pattern has been saved to its file.
        /// </summary>
        public void OnSaveToFileComplete()
        {
            try
            {
                LastWriteTimeUtc = File.GetLastWriteTimeUtc(LoadedFilePath);
            }
            catch (Exception)
            {
                LastWriteTimeUtc = DateTime.MinValue;
            }
            // After a save the current marker becomes the saved one, so HRAMInfoInvalidated reads
            // false until the next invalidating edit.
            ClearHRAMInfoInvalidation();
        }

        /// <summary>
        /// Gets whether the HRAM info was invalidated since the pattern was last saved.
        /// </summary>
        public bool HRAMInfoInvalidated => _hramInfoInvalidatedMarkerObject != _hramInfoInvalidatedMarkerObjectWhenLastSaved;

        private void ClearHRAMInfoInvalidation()
        {
            // Only the reference is copied. Comparison is by reference, and both start as null, so
            // a new pattern reads as not invalidated.
            _hramInfoInvalidatedMarkerObjectWhenLastSaved = _hramInfoInvalidatedMarkerObject;
        }

        /// <summary>
        /// Gets or sets whether the HRAM overlay is shown.
        /// </summary>
        public bool HRAMOverlayEnabled
        {
            get => _hramOverlayEnabled;
            set
            {
                // The overlay itself is not rebuilt here. OverlayBurstResult checks this flag when
                // it is next called.
                if (_hramOverlayEnabled != value)
                {
                    _hramOverlayEnabled = value;
                    // Toggling the overlay does not change pattern data. The property-changed
                    // notice is enlisted in its own top-level transaction, which is then discarded
                    // instead of joining the caller's.
                    TransactionManager.TransactTopLevelAndDiscard("Toggle History RAM Overlay", () => TransactionRecruiter.EnlistPropertyChanged(this, "HRAMOverlayEnabled"));
                }
            }
        }

        /// <summary>
        /// The pattern format version for this pattern.
        /// </summary>
        public IVersionDeclaration Version { get; private set; }

        // helper method to store the string value of the exports line.
        private void SetDeclarationFromStringHelper(IDeclaration declaration, string declarationName, string value, Action<IDeclaration> propertySetter)
        {
            var newDeclaration = new Declaration(value);
            // Every item is validated before anything changes. One bad item leaves the declaration
            // as it was.
            foreach (var item in newDeclaration.Items)
            {
                ValidateIdentifier(item);
            }

            // Declarations are compared by their string form, so input that only differs in ways
            // Declaration normalizes records no change.
            if (declaration.AsString != newDeclaration.AsString)
            {
                var oldDeclaration = declaration;
                propertySetter(newDeclaration);
                if (!_disableTransactionEnlisting)
                {
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, declarationName + "_DummyProperty", oldDeclaration, newDeclaration,
                                                                              (currentValue, reason) =>
                                                                              {
                                                                                  if (reason == TransactionItemCallbackReason.UndoLastChange || reason == TransactionItemCallbackReason.RedoLastChange)
                                                                                      propertySetter(currentValue);
                                                                              });
                }
            }
        }

        /// <summary>
        /// Gets the Exports.
        /// </summary>
        public IDeclaration Exports { get; private set; }

        /// <summary>
        /// Gets or sets the exports as a single string from/back to the model.
        /// </summary>
        public string ExportsAsString
        {
            get => Exports.AsString;

            set => SetDeclarationFromStringHelper(Exports, "Exports", value, x => Exports = x);
        }

        /// <summary>
        /// Calculates the imports that are referenced indirectly. That is, they may
        /// be exported by another document but not by this one.
        /// </summary>
        /// <returns>The list of references to labels.</returns>
        public HashSet<string> CalculateImports()
        {
            // Local names are the vector labels plus the pattern name. For example, with labels
            // {a, b}, name p and references {a, x, p}, imports are {x}.
            var localLabels = VectorLabels.Concat(new[] {PatternName});
            var referencedLabels = new HashSet<string>(_vectors.ReferencedLabels);
            referencedLabels.ExceptWith(localLabels);
            return referencedLabels;
        }

        /// <summary>
        /// Calculates the exports. This are just those exports which are contained
        /// in the local label dictionary.
        /// </summary>
        /// <returns>The current list of exports.</returns>
        public HashSet<string> CalculateExports()
        {
            // Only local names listed in Exports count. For example, exports {a, y} with labels
            // {a, b} give {a}.
            return new HashSet<string>(VectorLabels.Concat(new[] { PatternName }).Where(x => Exports.Contains(x)));
        }

        /// <summary>
        /// Calculates the referenced local labels.
        /// </summary>
        /// <returns>The list of referenced labels.</returns>
        public HashSet<string> CalculateReferencedLocalLabels()
        {
            var localLabels = VectorLabels.Concat(new[] { PatternName });
            var referencedLabels = new HashSet<string>(_vectors.ReferencedLabels);
            // This is the opposite of CalculateImports. With the example above it returns {a, p}.
            referencedLabels.IntersectWith(localLabels);
            return referencedLabels;
        }

        /// <summary>
        /// Gets the time set names for the pattern.
        /// </summary>
        public IEnumerable<string> TimeSets => _vectors.TimeSets;

        private void OnTimeSetsChanged()
        {
            // Time set changes from the vector list are reported through a dummy property, and
            // only while enlisting is enabled.
            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistPropertyChanged(this, "TimeSets_DummyProperty");
            }
        }

        /// <summary>
        /// Gets the number of vectors in the document.
        /// </summary>
        public int VectorCount => _vectors.Count;

        /// <summary>
        /// Gets the number of vector items in the document.  This differs from vector count when scan is used,
        /// because a scan vector counts as one "vector" in the vector count, but has a varying number of vector items.
        /// </summary>
        public int VectorItemCount => _pinData.VectorItemCount;

        /// <summary>
        /// Gets the number of pin state rows that exist.
        /// </summary>
        public int RowCount => _pinData.RowCount;

        /// <summary>
        /// Returns the number of scan items in the specified vector.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        public int GetVectorScanCount(int vectorIndex)
        {
            return _pinData.GetVectorScanCount(vectorIndex);
        }

        /// <summary>
        ///  Returns the value of the collapsed property of the specified scan vector.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        public bool IsScanVectorCollapsed(int vectorIndex)
        {
            return _pinData.IsScanVectorCollapsed(vectorIndex);
        }

        /// <summary>
        /// Sets the value of the collapsed property of the specified scan vector.
        /// </summary>
        /// <param name="vectorIndex">the vector index.</param>
        /// <param name="collapsed">indicates whether the vector is collapsed or not.</param>
        public void SetScanVectorCollapsedState(int vectorIndex, bool collapsed)
        {
            var previousCollapsedState = _pinData.IsScanVectorCollapsed(vectorIndex);
            if (collapsed != previousCollapsedState)
            {
                _pinData.SetScanVectorCollapsedState(vectorIndex, collapsed);
                if (!_disableTransactionEnlisting)
                {
                    // The old and new transaction values are both collapsed. The callback carries
                    // the real states, taken from previousCollapsedState and collapsed.
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, "ExpandCollapseTransaction_DummyProperty", collapsed, collapsed,
                                                                          (_, reason) =>
                                                                          {
                                                                              if (reason == TransactionItemCallbackReason.UndoLastChange)
                                                                                  _pinData.SetScanVectorCollapsedState(vectorIndex, previousCollapsedState);
                                                                              else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                                                                  _pinData.SetScanVectorCollapsedState(vectorIndex, collapsed);
                                                                          });
                }
            }
        }

        /// <summary>
        /// Sets the collapsed property for all the scan vectors present in the Pattern Document.
        /// </summary>
        /// <param name="collapsed">Indicates the value of the collapsed property.</param>
        public void SetIsCollapsedForAllScanVectors(bool collapsed)
        {
            // Previous collapsed states are gathered only when undo is possible. No undo item is
            // recorded if no scan vector changed.
            var savedData = _pinData.SetCollapsedStateForScanVectorsAndReturnPreviousState(collapsed, !_disableTransactionEnlisting);

            if (savedData.Count > 0 && !_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ExpandCollapseTransaction_DummyProperty", collapsed, collapsed,
                (_, reason) =>
                {
                    if (reason == TransactionItemCallbackReason.UndoLastChange)
                        _pinData.RestoreCollapsedStateForScanVectors(savedData);
                    else if (reason == TransactionItemCallbackReason.RedoLastChange)
                        _pinData.SetCollapsedStateForScanVectorsAndReturnPreviousState(collapsed, false);
                });
            }
        }

        /// <summary>
        /// Determines whether the specified vector has scan items.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        public bool IsScanVector(int vectorIndex)
        {
            return _pinData.IsScanVector(vectorIndex);
        }

        /// <summary>
        /// Returns true if the pin is a Scan pin.
        /// </summary>
        /// <param name="pinIndex">The pin index.</param>
        public bool IsScanPin(int pinIndex)
        {
            return _pinData.IsScanPin(pinIndex);
        }

        /// <summary>
        /// Returns the PinType of the pin.
        /// </summary>
        /// <param name="pinIndex">The pin index.</param>
        public PinType GetPinType(int pinIndex)
        {
            return _pinData.GetPinType(pinIndex);
        }

        /// <summary>
        /// Returns the pin indices of just the pins in the vector whose type is the specified type.
        /// </summary>
        /// <param name="pinType">The pin type.</param>
        public IEnumerable<int> GetPinIndicesOfType(PinType pinType)
        {
            return _pinData.GetPinIndicesOfType(pinType);
        }

        /// <summary>
        /// Returns a collection with all the vector labels in the document.
        /// </summary>
        public ICollection<string> VectorLabels => _labelDictionary.Values;

        /// <summary>
        /// Adds a new vector to the end of the vector list and returns its index.
        /// </summary>
        public int AppendNewVector()
        {
            InsertNewVector(_vectors.Count);
            // The new vector is always last, so its index is the new count minus one.
            return _vectors.Count - 1;
        }

        /// <summary>
        /// Adds a new vector scan item at the end of the specified vector.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        public void AppendVectorScanItem(int vectorIndex)
        {
            AppendVectorScanItems(vectorIndex, 1);
        }

        /// <summary>
        /// Adds the new vector scan items at the end of the specified vector.
        /// </summary>
        /// <param name="vectorIndex">Index of the vector.</param>
        /// <param name="count">The count.</param>
        public void AppendVectorScanItems(int vectorIndex, int count)
        {
            // Appending inserts at the current scan count, so a vector with 3 items gets new items
            // from index 3.
            InsertVectorScanItems(vectorIndex, GetVectorScanCount(vectorIndex), count);
        }

        /// <summary>
        /// Adds a new vector to the vector list for compiling - our regular AppendClosingVector changes the pin states, but we can't do that when compiling
        /// because they are cached at the pin level, not the vector level.
        /// </summary>
        public int AppendNewVectorForCompiling(int displayEdgeMultiplier)
        {
            // Compiling appends X-filled pin data without copying the previous vector, because pin
            // states are cached per pin at that point.
            _pinData.AppendNewVector(displayEdgeMultiplier, PinState.X, false);
            _vectors.Insert(_vectors.Count);
            return _vectors.Count - 1;
        }

        /// <summary>
        /// Sets a scan vector item for compiling a pattern.  Advances the specified scanIndex and edgeXIndex arguments to the next vector item.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <param name="scanIndex">The scan index (advanced by the method).</param>
        /// <param name="edgeXIndex">The edge x index (advanced by the method).</param>
        /// <param name="pinIndex">The pin index.</param>
        /// <param name="effectiveEdgeMultiplierForPin">The effective edge multiplier for pin column.</param>
        /// <param name="pinStates">The string representation of the pin states to set.</param>
        public void SetScanPinStatesForCompiling(int vectorIndex, ref int scanIndex, ref int edgeXIndex, int pinIndex, int effectiveEdgeMultiplierForPin, string pinStates)
        {
            _pinData.SetScanPinStatesForCompiling(vectorIndex, ref scanIndex, ref edgeXIndex, pinIndex, effectiveEdgeMultiplierForPin, pinStates);
        }

        /// <summary>
        /// Gets or sets a value indicating whether transaction enlisting is disabled for this pattern document.
        /// </summary>
        public bool DisableTransactionEnlisting
        {
            get => _disableTransactionEnlisting;

            set => _disableTransactionEnlisting = value;
        }

        /// <summary>
        /// Disable transaction enlisting until the returned IDIsposabe object is disposed.
        /// </summary>
        /// <returns></returns>
        public IDisposable DisableTransactions()
        {
            return new PatternTransactionEnlistingDisabler(this);
        }

        /// <summary>
        /// Gets this pattern as an element.
        /// </summary>
        public Element Element => this;

        /// <summary>
        /// Inserts a new empty vector in the specified position
        /// </summary>
        /// <param name="vectorIndex">The index in which to insert the vector.</param>
        public void InsertNewVector(int vectorIndex)
        {
            InsertNewVectors(vectorIndex, 1);
        }

        /// <summary>
        /// Inserts new vectors in the specified position
        /// </summary>
        /// <param name="vectorIndex">The index in which to insert the first vector.</param>
        /// <param name="count">The count.</param>
        /// <param name="baseInitialPinStatesAndDisplayEdgeMultiplierOnPreviousVector">by default <c>true</c></param>
        public void InsertNewVectors(int vectorIndex, int count, bool baseInitialPinStatesAndDisplayEdgeMultiplierOnPreviousVector = true)
        {
            // vectorIndex may equal VectorCount, which appends. Negative counts are rejected, and
            // a count of 0 does nothing.
            if (vectorIndex < 0 || vectorIndex > VectorCount)
            {
                throw new ArgumentOutOfRangeException("vectorIndex");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (count == 0)
            {
                return;  // inserting zero items has no effect - changes to pin states or opcode are done with their own methods.
            }
            // New vectors copy the display edge multiplier of the vector before them. At index 0,
            // or when the flag is false, they get 1.
            var displayEdgeMultiplier = baseInitialPinStatesAndDisplayEdgeMultiplierOnPreviousVector && vectorIndex > 0 ? GetVectorDisplayEdgeMultiplier(vectorIndex - 1) : 1;
            _pinData.InsertNewVectors(vectorIndex, count, displayEdgeMultiplier, PinState.X, baseInitialPinStatesAndDisplayEdgeMultiplierOnPreviousVector);

            // Pin data is inserted before the vector list entries, so both hold the same number of
            // vectors again once this returns.
            _vectors.InsertRange(vectorIndex, count);

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "InsertVectorTransaction_DummyProperty", vectorIndex, vectorIndex,
                    (_, reason) =>
                    {
                        // Undo and redo run with enlisting disabled, so replaying them never
                        // records new undo items or HRAM invalidations.
                        using (new PatternTransactionEnlistingDisabler(this))
                        {
                            if (reason == TransactionItemCallbackReason.UndoLastChange)
                                DeleteVectors(vectorIndex, count);
                            else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                InsertNewVectors(vectorIndex, count, baseInitialPinStatesAndDisplayEdgeMultiplierOnPreviousVector);
                        }
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Adds a new vector to the end of the vector list based on the keep alive pattern parameter.
        /// </summary>
        public void AppendClosingVector()
        {
            var count = VectorCount;
            // The closing vector does not take its initial pin states or multiplier from the
            // previous vector, and then gets KeepAlive or Halt depending on the pattern kind.
            InsertNewVectors(count, 1, false);
            if (IsKeepAlivePattern)
            {
                SetVectorCommand(count, new KeepAlive());
            }
            else
            {
                SetVectorCommand(count, new Halt());
            }
        }

        /// <summary>
        /// Adds a new vector scan items at the specified position.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <param name="scanIndex">The position in which to insert the vector.</param>
        public void InsertVectorScanItem(int vectorIndex, int scanIndex)
        {
            InsertVectorScanItems(vectorIndex, scanIndex, 1);
        }

        /// <summary>
        /// Adds the new vector scan items at the specified position.
        /// </summary>
        /// <param name="vectorIndex">Index of the vector.</param>
        /// <param name="scanIndex">Index of the scan.</param>
        /// <param name="count">The count.</param>
        public void InsertVectorScanItems(int vectorIndex, int scanIndex, int count)
        {
            InsertVectorScanItems(vectorIndex, scanIndex, count, false);
        }

        private void InsertVectorScanItems(int vectorIndex, int scanIndex, int count, bool skipOpcodeProcessing)
        {
            var oldScanCount = GetVectorScanCount(vectorIndex);
            if (scanIndex < 0 || scanIndex > oldScanCount)
            {
                throw new ArgumentOutOfRangeException("scanIndex");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if (count == 0)
            {
                return;  // inserting zero items has no effect - changes to pin states or opcode are done with their own methods.
            }

            IOpcode newOpcode = null;
            IOpcode oldOpcode = null;
            // Only the first scan item turns a vector into a scan vector. The opcode must be NoOp,
            // and its flags must be compatible with Scan, or the insert is rejected before
            // anything changes.
            if (!skipOpcodeProcessing && oldScanCount == 0)
            {
                // When going from no scan vector entries to one, we also have to change the opcode for the vector.
                newOpcode = new Scan();
                oldOpcode = GetVectorCommand(vectorIndex);

                if (!(oldOpcode is NoOp) || !newOpcode.IsCompatible(oldOpcode.Flags))
                {
                    throw new ModelInputValidationException(ErrorStrings.CannotConvertVectorToScanDueToIncompatibleOpcode);
                }

                // The NoOp's flags carry over to the new Scan opcode, so conversion keeps them.
                newOpcode.AddOpcodeFlags(oldOpcode.Flags);
            }

            PinState[,] previousTemplatePinStates = null;
            // When the first items are inserted, the template pin states (scan index -1) are
            // captured first. Undo can then put the template back as it was before it became a
            // scan template.
            if (!_disableTransactionEnlisting && oldScanCount == 0)
            {
                previousTemplatePinStates = _pinData.GetVectorPinStatesForTransaction(vectorIndex, -1);
            }

            // Pin data is changed before the opcode. If the pin data insert throws, the opcode
            // stays unchanged.
            _pinData.InsertNewScanItems(vectorIndex, scanIndex, count);

            if (newOpcode != null)
            {
                _vectors.SetCommand(vectorIndex, newOpcode);
            }

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "InsertVectorScanItemTransaction_DummyProperty", scanIndex, scanIndex,
                    (_, reason) =>
                    {
                        using (new PatternTransactionEnlistingDisabler(this))
                        {
                            if (reason == TransactionItemCallbackReason.UndoLastChange)
                            {
                                _pinData.DeleteInsertedScanItems(vectorIndex, scanIndex, count, previousTemplatePinStates);
                                // The opcode is restored only if this call changed it, that is,
                                // only when the vector had no scan items and opcode processing was
                                // on.
                                if (oldOpcode != null)
                                {
                                    _vectors.SetCommand(vectorIndex, oldOpcode);
                                }
                            }
                            else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                InsertVectorScanItems(vectorIndex, scanIndex, count, skipOpcodeProcessing: skipOpcodeProcessing);
                        }
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Inserts a new vector at the specified position for file loading.
        /// There might not be Pin Names for the vector to be inserted.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <param name="pinStates">The pin states.</param>
        /// <param name="displayEdgeMultiplier">The display edge multiplier.</param>
        public void InsertNewVectorForFileLoading(int vectorIndex, PinState[,] pinStates, int displayEdgeMultiplier)
        {
            _pinData.InsertNewVectorForFileLoading(vectorIndex, displayEdgeMultiplier, pinStates);
            // File loading writes pin data and list entries directly, without undo items or label
            // checks.
            _vectors.Insert(vectorIndex);
        }

        /// <summary>
        /// Sets the scan item pin states for file loading.
        /// There might not be Pin Names for the scan item to be inserted.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <param name="scanCount">The scan count.</param>
        /// <param name="scanPinData">The scan pin data.</param>
        public void SetScanItemPinStatesForFileLoading(int vectorIndex, int scanCount, List<AutoCompressedList<PinState>> scanPinData)
        {
            _pinData.SetScanItemPinStatesForFileLoading(vectorIndex, scanCount, scanPinData);
        }

        /// <summary>
        /// Creates saved vector data for a single vector for transaction purposes.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <returns>The saved vector data.</returns>
        private PatternVectorDataForTransaction CreateSavedVectorDataForTransaction(int vectorIndex)
        {
            return new PatternVectorDataForTransaction
                       {
                           VectorKey = _vectors.GetVectorKey(vectorIndex),
                           Comment = _vectors.GetVectorComments(vectorIndex),
                           TimeSet = GetVectorTimeSet(vectorIndex),
                           Label = GetVectorLabel(vectorIndex),
                           Command = _vectors.GetCommand(vectorIndex),
                           PinData = _pinData.GetVectorPinStateDataForTransaction(vectorIndex),
                           DisplayEdgeMultiplier = _pinData.GetVectorDisplayEdgeMultiplier(vectorIndex),
                           ScanCount = _pinData.GetVectorScanCount(vectorIndex),
                           IsScanVectorCollapsed = _pinData.IsScanVectorCollapsed(vectorIndex),
                       };
        }

        /// <summary>
        /// Creates the saved vector data for transaction for a specified number of sequential vectors.
        /// </summary>
        /// <param name="vectorIndex">The first vector index.</param>
        /// <param name="count">The number of vectors to save.</param>
        /// <returns>Saved data for transaction use that can recreate the deleted vectors.</returns>
        private PatternVectorDataForTransaction[] CreateSavedVectorDataForTransaction(int vectorIndex, int count)
        {
            var savedVectorData = new PatternVectorDataForTransaction[count];
            for (int i = 0; i < count; i++)
            {
                savedVectorData[i] = CreateSavedVectorDataForTransaction(vectorIndex + i);
            }

            return savedVectorData;
        }

        /// <summary>
        /// Inserts vectors from saved vector data.
        /// </summary>
        private void InsertVectorsFromSavedVectorData(int vectorIndex, PatternVectorDataForTransaction[] savedVectorData)
        {
            for (int i = 0; i < savedVectorData.Length; ++i)
            {
                InsertVectorFromSavedVectorData(vectorIndex + i, savedVectorData[i]);
            }
        }

        /// <summary>
        /// Reinsertion reuses the saved vector key, so labels and HRAM lookups keyed by it refer to
        /// the restored vector again.
        /// </summary>
        private void InsertVectorFromSavedVectorData(int vectorIndex, PatternVectorDataForTransaction savedVectorData)
        {
            // NOTE: This reuses the saved vector key.
            _vectors.InsertWithExistingVectorKey(vectorIndex, savedVectorData.VectorKey);
            _vectors.SetComment(vectorIndex, savedVectorData.Comment);
            // Pin data, scan count and collapsed state are restored here. The command is therefore
            // written directly below rather than through SetVectorCommand, which would insert scan
            // items a second time.
            _pinData.ReinsertDeletedVector(vectorIndex, savedVectorData.DisplayEdgeMultiplier, savedVectorData.ScanCount, savedVectorData.PinData, savedVectorData.IsScanVectorCollapsed);
            SetVectorTimeSet(vectorIndex, savedVectorData.TimeSet);
            // forRead keeps an empty saved label from removing anything. Callers run this with
            // enlisting disabled, so no undo items are recorded.
            SetVectorLabel(vectorIndex, savedVectorData.Label, true /* forRead */);
            _vectors.SetCommand(vectorIndex, savedVectorData.Command);
        }

        /// <summary>
        /// Deletes the specified vector.
        /// </summary>
        /// <param name="vectorIndex">The index of the vector to delete.</param>
        public void DeleteVector(int vectorIndex)
        {
            DeleteVectors(vectorIndex, 1);
        }

        /// <summary>
        /// Deletes the specified vectors.
        /// </summary>
        public void DeleteVectors(int vectorIndex, int count)
        {
            if (vectorIndex < 0)
            {
                throw new ArgumentOutOfRangeException("vectorIndex");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            // The range must lie within the vectors. For example, 5 vectors with vectorIndex 3
            // allow a count of 2 and reject 3 with ArgumentException.
            if (VectorCount - vectorIndex < count)
            {
                throw new ArgumentException();
            }
            if (count == 0)
            {
                return;  // deleting zero items has no effect
            }

            // Saved data is captured before anything is removed, and only when undo is possible.
            PatternVectorDataForTransaction[] savedVectorData = null;
            if (!_disableTransactionEnlisting)
            {
                savedVectorData = CreateSavedVectorDataForTransaction(vectorIndex, count);
            }

            // Labels are keyed by vector key, so they are removed while the keys can still be read
            // by index.
            for (int i = 0; i < count; ++i)
            {
                var vectorKey = _vectors.GetVectorKey(vectorIndex + i);
                _labelDictionary.Remove(vectorKey);
            }

            _pinData.DeleteVectors(vectorIndex, count);

            _vectors.RemoveRange(vectorIndex, count);

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "DeleteVectorTransaction_DummyProperty", vectorIndex, vectorIndex,
                    (_, reason) =>
                    {
                        using (new PatternTransactionEnlistingDisabler(this))
                        {
                            if (reason == TransactionItemCallbackReason.UndoLastChange)
                                InsertVectorsFromSavedVectorData(vectorIndex, savedVectorData);
                            else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                DeleteVectors(vectorIndex, count);
                        }
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Deletes the specified vector scan items.
        /// </summary>
        /// <param name="vectorIndex">The index of the vector</param>
        /// <param name="scanIndex">The index of the scan item within the vector.</param>
        public void DeleteVectorScanItems(int vectorIndex, int scanIndex, int count)
        {
            DeleteVectorScanItems(vectorIndex, scanIndex, count, false);
        }

        private void DeleteVectorScanItems(int vectorIndex, int scanIndex, int count, bool skipOpcodeProcessing)
        {
            var oldScanCount = GetVectorScanCount(vectorIndex);
            if (scanIndex < 0)
            {
                throw new ArgumentOutOfRangeException("scanIndex");
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            // Items from scanIndex onward must be at least count long. For example, 4 items with
            // scanIndex 3 allow a count of 1 and reject 2.
            if (oldScanCount - scanIndex < count)
            {
                throw new ArgumentException();
            }
            if (count == 0)
            {
                return;  // deleting zero items has no effect
            }

            IOpcode newOpcode = null;
            IOpcode oldOpcode = null;
            // Deleting every remaining item turns the vector back into NoOp. Only flags NoOp
            // accepts are kept, so undo must restore the old opcode object.
            if (!skipOpcodeProcessing && oldScanCount == count)
            {
                // Deleting all the scan items
                newOpcode = new NoOp();
                oldOpcode = GetVectorCommand(vectorIndex);

                // Carry over the flags of the old opcode that are compatible with NoOp.
                ((NoOp)newOpcode).AddCompatibleOpcodeFlags(oldOpcode.Flags);
            }

            // We must get this state before deleting the scan pin state items.
            Dictionary<int, AutoCompressedList<PinState>> deletedScanPinData = null;
            // The deleted items' pin data must be read before the delete, because it no longer
            // exists afterwards.
            if (!_disableTransactionEnlisting)
            {
                deletedScanPinData = _pinData.GetScanPinDataForTransaction(vectorIndex, scanIndex, count);
            }

            _pinData.DeleteScanItems(vectorIndex, scanIndex, count);
            if (newOpcode != null)
            {
                _vectors.SetCommand(vectorIndex, newOpcode);
            }

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "DeleteVectorScanItemTransaction_DummyProperty", scanIndex, scanIndex,
                    (_, reason) =>
                        {
                            using (new PatternTransactionEnlistingDisabler(this))
                            {
                                if (reason == TransactionItemCallbackReason.UndoLastChange)
                                {
                                    _pinData.ReinsertDeletedScanItems(vectorIndex, scanIndex, count, deletedScanPinData);
                                    if (oldOpcode != null)
                                    {
                                        _vectors.SetCommand(vectorIndex, oldOpcode);
                                    }
                                }
                                else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                    DeleteVectorScanItems(vectorIndex, scanIndex, count, skipOpcodeProcessing);
                            }
                        });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Gets the specified vector's display edge multiplier.
        /// </summary>
        public int GetVectorDisplayEdgeMultiplier(int vectorIndex)
        {
            return _pinData.GetVectorDisplayEdgeMultiplier(vectorIndex);
        }

        /// <summary>
        /// Sets the specified vector's display edge multiplier.
        /// </summary>
        public void SetVectorDisplayEdgeMultiplier(int vectorIndex, int displayEdgeMultiplier)
        {
            var savedDisplayEdgeMultiplier = _pinData.GetVectorDisplayEdgeMultiplier(vectorIndex);
            // The previous pin data returned here is what undo needs to rebuild the columns the
            // new multiplier dropped.
            var previousData = _pinData.ChangeVectorDisplayEdgeMultiplier(vectorIndex, displayEdgeMultiplier, null, true);
            // Comments beyond the new multiplier are cut off. Undo puts the returned text back.
            var truncatedComments = _vectors.TruncateCommentsForNewDisplayEdgeMultiplier(vectorIndex, displayEdgeMultiplier, savedDisplayEdgeMultiplier);

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "SetVectorDisplayEdgeMultiplierTransaction_DummyProperty", savedDisplayEdgeMultiplier, displayEdgeMultiplier,
                    (_, reason) =>
                    {
                        if (reason == TransactionItemCallbackReason.UndoLastChange)
                        {
                            // Undo must restore pin data with the saved multiplier and
                            // previousData, and then put back the truncated comments.
                            _pinData.ChangeVectorDisplayEdgeMultiplier(vectorIndex, savedDisplayEdgeMultiplier, previousData, false);
                            _vectors.UntruncateCommentsForUndoNewDisplayEdgeMultiplier(vectorIndex, displayEdgeMultiplier, truncatedComments);
                        }
                        else if (reason == TransactionItemCallbackReason.RedoLastChange)
                            _pinData.ChangeVectorDisplayEdgeMultiplier(vectorIndex, displayEdgeMultiplier, null, false);
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Gets a vector's label.
        /// </summary>
        /// <param name="vectorIndex">Vector index.</param>
        public string GetVectorLabel(int vectorIndex)
        {
            if (_labelDictionary.TryGetValue(_vectors.GetVectorKey(vectorIndex), out var result))
            {
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Checks that the identifier is correct and does not contain any unwanted characters.
        /// </summary>
        /// <param name="value">The value.</param>
        public static void ValidateIdentifier(string value)
        {
            bool isValid = false;
            // Null and empty strings are always invalid.
            if (!string.IsNullOrEmpty(value))
            {
                // An identifier is ASCII letters, digits and underscores, and must not start with
                // a digit. For example, "_1a" is valid while "1a", "a-b" and "é" are not.
                isValid = value.All(c =>
                    (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '_') &&
                              (value[0] < '0' || value[0] > '9');
            }
            if (!isValid)
            {
                throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture, ErrorStrings.InvalidIdentifier, value));
            }
        }

        /// <summary>
        /// Sets the specified vector's label.  When forRead is true, an empty label does not remove
        /// the existing label of the vector.
        /// </summary>
        public void SetVectorLabel(int vectorIndex, string label, bool forRead = false)
        {
            string previousValue = null;
            if (!_disableTransactionEnlisting)
            {
                previousValue = GetVectorLabel(vectorIndex);
            }

            // An empty label removes the vector's label unless forRead is set. In that case the
            // existing label is kept, which reinsertion relies on.
            if (string.IsNullOrEmpty(label))
            {
                if (!forRead)
                {
                    _labelDictionary.Remove(_vectors.GetVectorKey(vectorIndex));
                }
            }
            else
            {
                ValidateIdentifier(label);
                // Labels share one namespace with the pattern name, so a label may not equal
                // PatternName or any label already in use.
                if (_labelDictionary.LabelInUse(label) || label == PatternName)
                {
                    throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture, ErrorStrings.DuplicateLabel, label));
                }

                _labelDictionary[_vectors.GetVectorKey(vectorIndex)] = label;
            }

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ChangeVectorLabelTransaction_DummyProperty", vectorIndex, vectorIndex,
                    (_, reason) =>
                    {
                        using (new PatternTransactionEnlistingDisabler(this))
                        {
                            // Undo re-applies the previous label without forRead, so an empty
                            // previous label removes the label again.
                            if (reason == TransactionItemCallbackReason.UndoLastChange)
                                SetVectorLabel(vectorIndex, previousValue);
                            else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                SetVectorLabel(vectorIndex, label);
                        }
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Gets a specific vector opcode.  Throws an exception if vectorIndex &lt; 0.
        /// If the vector has scan items, the opcode count in the scan class will be updated with the count of scan items.
        /// </summary>
        public IOpcode GetVectorCommand(int vectorIndex)
        {
            // The returned opcode is the stored instance. Scan opcodes get their count refreshed
            // from the model without an undo item.
            var opcode = _vectors.GetCommand(vectorIndex);

            // This will update the scanCount property of 'scan', but not as an undoable operation, it is only
            // a temporary value used to display the current scan count per the model.
            if (opcode is Scan scanOpcode)
            {
                scanOpcode.UpdateScanCountFromModel(GetVectorScanCount(vectorIndex));
            }
            return opcode;
        }

        /// <summary>
        /// Gets a vector's opcode as a string. This method throws an exception if there is an error, such as a bad vectorIndex or bad opcode.
        /// </summary>
        public string GetVectorCommandAsString(int vectorIndex)
        {
            return GetVectorCommand(vectorIndex).FullOpcodeAsString();
        }

        /// <summary>
        /// Sets the specified vector's opcode. The specified opcode must be compatible with the specified vector; i.e. its version must be
        /// &lt;= the model's current version, and the opcode must not have an incompatibility with the opcodes' currently in the vector.
        /// </summary>
        public void SetVectorCommand(int vectorIndex, IOpcode command)
        {
            // Null is a shortcutted NoOp command.
            command = command ?? NoOp.Singleton;
            // The current command is read through GetVectorCommand, so a Scan opcode reports the
            // current scan count before the string comparison.
            var oldCommand = GetVectorCommand(vectorIndex);

            //  We must perform this check or else when pasted the opcodes may require an update that was not prerequested by the user.
            if (!_disableTransactionEnlisting && command.FullOpcodeAsString() == oldCommand.FullOpcodeAsString())
            {
                // This early return happens only while enlisting is enabled. With enlisting
                // disabled the command is always written, even if it is the same.
                return; // the command is the same
            }

            // If convert the old cmd or the new one to be a Scan command, then we must
            // add or delete the scan items associated with it.
            if (command is Scan || oldCommand is Scan)
            {
                // Scan items are adjusted before the command is written. The insert and delete
                // helpers enlist their own undo items, and skipOpcodeProcessing stops them from
                // writing a Scan or NoOp opcode over this command.
                var scanCount = GetVectorScanCount(vectorIndex);
                if (command is Scan scanCommand)
                {
                    // we can't just set the whole command when it's a Scan opcode, because changing scan count is incorporated into the set command.
                    var newScanCount = scanCommand.ScanCount;
                    // The item count follows the Scan opcode's count. For example, a count of 5 on
                    // a vector with 3 items inserts 2 at index 3, and a count of 1 deletes items 1
                    // and 2.
                    if (newScanCount > scanCount)
                    {
                        InsertVectorScanItems(vectorIndex, scanCount, newScanCount - scanCount, true);
                    }
                    else if (newScanCount < scanCount)
                    {
                        DeleteVectorScanItems(vectorIndex, newScanCount, scanCount - newScanCount, true);
                    }
                }
                else if (scanCount > 0)
                {
                    // Switching away from Scan drops every scan item the vector still has.
                    DeleteVectorScanItems(vectorIndex, 0, scanCount, true);
                }
            }

            _vectors.SetCommand(vectorIndex, command);

            if (!_disableTransactionEnlisting)
            {
                // This undo item restores only the command. Scan item changes made above are
                // undone by their own items in the same transaction.
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ChangeVectorCommandTransaction_DummyProperty", vectorIndex, vectorIndex,
                    (_, reason) =>
                    {
                        if (reason == TransactionItemCallbackReason.UndoLastChange)
                            _vectors.SetCommand(vectorIndex, oldCommand);
                        else if (reason == TransactionItemCallbackReason.RedoLastChange)
                            _vectors.SetCommand(vectorIndex, command);
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Gets the vector's opcode as 16-bit value and target/target reference type.
        /// </summary>
        public UInt32 GetVectorCommandAsBits(int vectorIndex, out string target, out OpcodeTargetReferenceType targetReferenceType)
        {
            return _vectors.GetCommandAsBits(vectorIndex, out target, out targetReferenceType);
        }

        /// <summary>
        /// Sets the specified vector's opcode as a 16-bit value and target/target reference type.
        /// </summary>
        public void SetVectorCommandAsBits(int vectorIndex, UInt32 opcodeBits, string target, OpcodeTargetReferenceType targetReferenceType)
        {
            // These are only read back for undo/redo, which only happens when transactions are enabled,
            // in which case they are initialized in the next chunk of code.
            uint oldOpcodeBits = 0;
            string oldTarget = null;
            OpcodeTargetReferenceType oldTargetReferenceType = OpcodeTargetReferenceType.None;

            // The old bits are read and compared only when enlisting. With enlisting disabled the
            // command is always written.
            if (!_disableTransactionEnlisting)
            {
                oldOpcodeBits = _vectors.GetCommandAsBits(vectorIndex, out oldTarget, out oldTargetReferenceType);

                if (opcodeBits == oldOpcodeBits && target == oldTarget && targetReferenceType == oldTargetReferenceType)
                {
                    return; // opcode is the same
                }
            }

            _vectors.SetCommandAsBits(vectorIndex, opcodeBits, target, targetReferenceType);

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ChangeVectorCommandTransaction_DummyProperty", vectorIndex, vectorIndex,
                    (_, reason) =>
                    {
                        if (reason == TransactionItemCallbackReason.UndoLastChange)
                            _vectors.SetCommandAsBits(vectorIndex, oldOpcodeBits, oldTarget, oldTargetReferenceType);
                        else if (reason == TransactionItemCallbackReason.RedoLastChange)
                            _vectors.SetCommandAsBits(vectorIndex, opcodeBits, target, targetReferenceType);
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Gets a list of the file's pin items.
        /// </summary>
        public IReadOnlyList<PinItem> PinItems => _pinData.PinItems;
        /// <summary>
        /// Gets the file's pin count.
        /// </summary>
        public ushort PinCount => _pinData.PinCount;

        /// <summary>
        /// Gets the pin index from a specified pin name.
        /// </summary>
        public bool TryGetPinIndexFromPinName(string pinName, out int pinIndex)
        {
            return _pinData.TryGetPinIndexFromPinName(pinName, out pinIndex);
        }

        /// <summary>
        /// Gets the pin index from a specified pin name.
        /// </summary>
        public int GetPinIndexFromPinName(string pinName)
        {
            if (!_pinData.TryGetPinIndexFromPinName(pinName, out var result))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, LocalizedStrings.PinDoesNotExistInPattern, pinName));
            }
            return result;
        }

        /// <summary>
        /// Gets the index of the pin item which contains the specified pin.
        /// </summary>
        public int GetContainingPinItemIndexOfPin(int pinIndex)
        {
            return _pinData.GetContainingPinItemIndexOfPin(pinIndex);
        }

        /// <summary>
        /// Gets the model name of a specified pin. The model is only intended to work with PinNames.
        /// </summary>
        public string GetPinName(int pinIndex)
        {
            return _pinData.GetPinName(pinIndex);
        }

        /// <summary>
        /// Gets per pin data for the specified pin.
        /// </summary>
        public PerPinData GetPerPinData(int pinIndex)
        {
            return _pinData.GetPerPinData(pinIndex);
        }

        /// <summary>
        /// Returns true if the pattern is using the specified pin or group name at least once.
        /// </summary>
        public bool UsingPinOrPinGroup(string pinOrPinGroupName)
        {
            return _pinData.UsingPinOrPinGroup(pinOrPinGroupName);
        }

        /// <summary>
        /// Sets the pin group format on the specified pin item.
        /// </summary>
        public void SetPinItemPinGroupFormat(int pinItemIndex, PinGroupFormat newValue)
        {
            // Group format only affects display, so it is undoable but does not invalidate HRAM
            // info.
            var oldValue = _pinData.PinItems[pinItemIndex].Format;
            _pinData.SetPinItemPinGroupFormat(pinItemIndex, newValue);
            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ChangePinGroupFormatTransaction_DummyProperty", pinItemIndex, pinItemIndex,
                    (_, reason) =>
                    {
                        if (reason == TransactionItemCallbackReason.UndoLastChange)
                            _pinData.SetPinItemPinGroupFormat(pinItemIndex, oldValue);
                        else if (reason == TransactionItemCallbackReason.RedoLastChange)
                            _pinData.SetPinItemPinGroupFormat(pinItemIndex, newValue);
                    });
            }
        }

        /// <summary>
        /// Appends the new pin item.
        /// </summary>
        public PinItem AppendNewPinItem(string name, PinGroupFormat format, IEnumerable<string> pinGroupPinItems = null, IEnumerable<PinType> pinTypes = null)
        {
            return InsertNewPinItem(name, _pinData.PinItems.Count, format, pinGroupPinItems, pinTypes);
        }

        /// <summary>
        /// Inserts a new pin item.
        /// </summary>
        public PinItem InsertNewPinItem(string name, int pinItemIndex, PinGroupFormat format = PinGroupFormat.Binary, IEnumerable<string> pinGroupPinItems = null, IEnumerable<PinType> pinTypes = null)
        {
            var newPinItemData = _pinData.InsertNewPinItem(name, pinItemIndex, format, pinGroupPinItems, pinTypes);

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "InsertNewPinItemTransaction_DummyProperty", pinItemIndex, pinItemIndex,
                    (_, reason) =>
                    {
                        if (reason == TransactionItemCallbackReason.UndoLastChange)
                        {
                            // The pin item returned by the insert above is kept so that redo
                            // reinserts the same pin item with its column data.
                            _pinData.GetAndRemovePinItem(pinItemIndex);
                        }
                        else if (reason == TransactionItemCallbackReason.RedoLastChange)
                        {
                            _pinData.InsertPinItem(newPinItemData.PinItem, newPinItemData.PinColumnData,
                                                   newPinItemData.NumVectorsOfEachEdgeMultiplierPerPin, pinItemIndex);
                        }
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }

            return newPinItemData.PinItem;
        }

        /// <summary>
        /// Removes an existing pin item.
        /// </summary>
        public void RemovePinItem(int pinItemIndex)
        {
            var removedPinItemData = _pinData.GetAndRemovePinItem(pinItemIndex);
            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "RemovePinItemTransaction_DummyProperty", pinItemIndex, pinItemIndex,
                    (_, reason) =>
                    {
                        if (reason == TransactionItemCallbackReason.UndoLastChange)
                        {
                            _pinData.InsertPinItem(removedPinItemData.PinItem, removedPinItemData.PinColumnData,
                                                   removedPinItemData.NumVectorsOfEachEdgeMultiplierPerPin, pinItemIndex);
                        }
                        else if (reason == TransactionItemCallbackReason.RedoLastChange)
                        {
                            _pinData.GetAndRemovePinItem(pinItemIndex);
                        }
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Moves the specified pin items by the specified offset. If a pin item can't be moved,
        /// due to out-of-range issues, no pin items will be moved, i.e. we either move all of them or none of them.
        /// </summary>
        /// <param name="pinItemIndices">An array of the pin item indices to move.</param>
        /// <param name="offset">The amount to move the pin items by with a negative offset indicating moving left</param>
        public void MovePinItems(int[] pinItemIndices, int offset)
        {
            _pinData.MovePinItems(pinItemIndices, offset);
            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "MovePinItemsTransaction_DummyProperty", (object)null, null,
                    (_, reason) =>
                    {
                        // After a move by offset the items sit at index + offset. For example, [1,
                        // 2] moved by +2 are at [3, 4], and undo moves [3, 4] by -2.
                        if (reason == TransactionItemCallbackReason.UndoLastChange)
                        {
                            // Move them back by the opposite offset.
                            _pinData.MovePinItems(pinItemIndices.Select(x => x + offset).ToArray(), -offset);
                        }
                        else if (reason == TransactionItemCallbackReason.RedoLastChange)
                        {
                            _pinData.MovePinItems(pinItemIndices, offset);
                        }
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Updates the pin groups with a new set of pins.
        /// </summary>
        /// <param name="updatedPinGroups">Dictionary of updated pin groups and the corresponding new pins lists. If any of the pin group new pins are invalid, an exception is thrown.</param>
        /// <param name="updatedPinItems">The updated pin items. If an existing vector conversion to single binary or multi-conversion member yields XX, then they are set to 0 to make it compileable. 
        /// A list of pin items that had such vectors is returned to the caller to warn about this.</param>
        public void UpdatePinGroupPins(Dictionary<string, string[]> updatedPinGroups, out List<string> updatedPinItems)
        {
            if (updatedPinGroups.Any())
            {
                //This would create and return a new copy of immutable pin data
                var oldPinData = _pinData;
                var newPinData = _pinData.UpdatePinGroupPins(updatedPinGroups, out updatedPinItems);

                // Pin data is swapped as a whole object. Undo and redo just switch between the old
                // and new objects.
                _pinData = newPinData;
                if (!_disableTransactionEnlisting)
                {
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, "UpdatePinGroupPinsTransaction_DummyProperty",
                                                                          oldPinData, newPinData,
                                                                          (_, reason) =>
                                                                          {
                                                                              if (reason == TransactionItemCallbackReason.UndoLastChange)
                                                                              {
                                                                                  _pinData = oldPinData;
                                                                              }
                                                                              else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                                                              {
                                                                                  _pinData = newPinData;
                                                                              }
                                                                          });

                    // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                    InvalidateHRAMInfo();
                }
            }
            else
            {
                // An empty request changes nothing and still returns an empty list instead of
                // null.
                updatedPinItems = new List<string>();
            }
        }

        /// <summary>
        /// Returns the pin states of all the pins for the specified vector and edge x index.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <param name="scanIndex">Scan index to get the pin state.</param>
        /// <param name="edgeXIndex">The index of the edge in the vector to get the pin state for</param>
        /// <param name="pinStates">The array in which the pin states are stored.</param>
        public void GetVectorPinStates(int vectorIndex, int scanIndex, int edgeXIndex, PinState[] pinStates)
        {
            _pinData.GetVectorPinStates(vectorIndex, scanIndex, edgeXIndex, pinStates);
        }

        ///<summary>
        /// Returns the effective edge multiplier at the vector, pin state, and pin.
        ///</summary>
        ///<param name="vectorIndex">The vector index.</param>
        ///<param name="pinIndex">The pin index.</param>
        public int GetEffectiveEdgeMultiplierAtVectorAndPin(int vectorIndex, int pinIndex)
        {
            return _pinData.GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex);
        }

        ///<summary>
        /// Returns the effective edge multiplier at the vector.
        ///</summary>
        ///<param name="vectorIndex">The vector index.</param>
        public int GetEffectiveEdgeMultiplierAtVector(int vectorIndex)
        {
            return _pinData.GetEffectiveEdgeMultiplierAtVector(vectorIndex);
        }

        ///<summary>
        /// Returns the effective edge multiplier at the pin state at the specified pin column index and pin, using the display edge multiplier to get the appropriate
        /// pin column.
        ///</summary>
        public int GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(int pinStateIndex, int pinIndex, int displayEdgeMultiplier)
        {
            return _pinData.GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(pinStateIndex, pinIndex, displayEdgeMultiplier);
        }

        /// <summary>
        /// Gets the vector number in the associated file (.hil or .tdms).
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <returns>The vector number.</returns>
        public int GetVectorVectorNumber(int vectorIndex)
        {
            // Currently the file always uses the internal vector index.
            return vectorIndex;
        }

        /// <summary>
        /// Gets the scan number in the associated file (.hil or .tdms) for the vector/scan index.
        /// When scanIndex = -1, (a non-scan vector) it returns -1.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <param name="scanIndex">The scan index.</param>
        /// <returns>The scan number.</returns>
        public int GetVectorScanNumber(int vectorIndex, int scanIndex)
        {
            // The file always uses the internal scan index (-1 for the location in non-scan vectors)
            return scanIndex;
        }

        /// <summary>
        /// Gets the HRAM cycle numbers for the vector/scan index.
        /// </summary>
        public long[] GetVectorCycleNumbers(int vectorIndex, int scanIndex)
        {
            var burstResultIndices = GetVectorBurstResults(vectorIndex, scanIndex);
            if (burstResultIndices != null)
            {
                long[] result = new long[burstResultIndices.Count];
                for (int i = 0; i < burstResultIndices.Count; ++i)
                {
                    var burstResultIndex = burstResultIndices[i];
                    result[i] = _overlayedBurstResult.GetBurstResultCycleNumber(burstResultIndex);
                }

                return result;
            }

            // A location without burst results yields an empty array, never null.
            return new long[0];
        }

        /// <summary>
        /// Gets the HRAM cycle numbers for the vector/scan index as a single string to display.
        /// </summary>
        public string GetVectorCycleNumbersDisplayString(int vectorIndex, int scanIndex)
        {
            var burstResultIndices = GetVectorBurstResults(vectorIndex, scanIndex);
            if (burstResultIndices != null)
            {
                string result = string.Empty;
                for (int i = 0; i < burstResultIndices.Count; ++i)
                {
                    if (i > 0)
                    {
                        result += ", ";
                    }

                    // At most 10 cycle numbers are shown. With 12 results the string ends with the
                    // tenth number and ", ...", while exactly 10 results show all of them.
                    if (i == 10)
                    {
                        result += "...";
                        break;
                    }

                    var burstResultIndex = burstResultIndices[i];
                    result += _overlayedBurstResult.GetBurstResultCycleNumber(burstResultIndex).ToString(CultureInfo.InvariantCulture);
                }

                return result;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the unqualified pattern name that is referencing the specified vector key.
        /// </summary>
        public string GetVectorPatternName(int vectorIndex)
        {
            return PatternName;
        }

        /// <summary>
        /// Gets the pattern file path that is referencing the specified vector key.
        /// </summary>
        public string GetVectorPatternFilePath(int vectorIndex)
        {
            return string.Empty;
        }
        #region Pin and Pin Group Methods

        /// <summary>
        /// Returns the formatted string, containing the pin states in HexDump format when the pin group format is binary,
        /// just the pin states concatenated if the format is HexDump, or, for hexadecimal format, the formatted hex that
        /// the user typed. The returned string's length always matches the "number of pin state symbols" in the pin item.
        /// For values lower than the pin group pin count, this string will be in the most significant bits of the Pin Group.
        /// </summary>
        public string GetPinItemPinStatesAsString(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
        {
            return _pinData.GetPinItemPinStatesAsString(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
        }

        /// <summary>
        /// Gets the pin states for a pin item for scan items, for reverse compiling.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <param name="scanIndex">The row index.</param>
        /// <param name="pinName">Name of pin to get scan pin states for</param>
        /// <param name="count">The number of pins to get the states for.</param>
        /// <returns>The Rid-like compressed pin state format for scan items for the pins in the specified pin item at the specified vector and scan index.</returns>
        public string GetScanPinStatesForScanItemsForReverseCompiling(int vectorIndex, int scanIndex, string pinName, int count)
        {
            return _pinData.GetScanPinStatesForScanItemsForReverseCompiling(vectorIndex, scanIndex, pinName, count);
        }

        /// <summary>
        /// Returns the pin states for a pin item in a string format that can be used in reverse compiling to restore the pin state of non-digitization Pin items.
        /// </summary>
        public string GetPinItemPinStatesForReverseCompiling(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
        {
            return _pinData.GetPinItemPinStatesForReverseCompiling(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
        }

        /// <summary>
        /// Gets the pin states of a pin item of the vector or scan item.
        /// </summary>
        public PinState[] GetPinItemPinStates(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
        {
            return _pinData.GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
        }

        /// <summary>
        /// Sets all the pin states for a pin item from a string provided by the user (or the pin group view model).
        /// </summary>
        public void SetPinItemPinStatesFromString(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, string newValue, bool forCompiling = false)
        {
            int numPins = PinItems[pinItemIndex].GetTotalPinCount();
            // A lone "-" is shorthand for "-" on every pin of the item, so the user needn't type
            // one per pin.
            if (newValue == "-")
            {
                newValue = new string('-', numPins);
            }
            else if (string.IsNullOrEmpty(newValue))
            {
                // Null or empty input becomes '_' on every pin rather than failing the length
                // check below.
                newValue = new string('_', numPins);
            }

            PinState[] pinStates;
            // The prefix check is ordinal and case-sensitive, so ".D" or ".C" fall through to
            // per-character conversion and must then match the pin count in length.
            bool isDriveValue = newValue.StartsWith(".d", StringComparison.Ordinal);
            bool isReceiveValue = !isDriveValue && newValue.StartsWith(".c", StringComparison.Ordinal);
            if (isDriveValue || isReceiveValue)
            {
                // Drive or receive
                if (PinItems[pinItemIndex].Format == PinGroupFormat.Binary)
                {
                    // Binary pin items only accept one symbol per pin, so numeric drive/compare
                    // input is rejected before any parsing.
                    throw new ModelInputValidationException(ErrorStrings.DriveAndReceivePrefixNotSupportedWithBinaryPinGroupFormat);
                }
                var isHexFormat = PinItems[pinItemIndex].Format == PinGroupFormat.Hexadecimal;

                BigInteger bigNum;
                // Hexadecimal pin items parse the number as hex. Every other non-binary format
                // parses it as a decimal integer.
                NumberStyles styles = isHexFormat ? NumberStyles.HexNumber : NumberStyles.Integer;
                var numAfterPrefix = newValue.Substring(2);
                // Prefixing a 0 keeps hex input positive. With NumberStyles.HexNumber, BigInteger
                // reads a leading digit of 8 or above as a sign bit, so "F" alone would parse as
                // -1, while "0F" parses as 15.
                string toParse = isHexFormat ? "0" + numAfterPrefix : numAfterPrefix; // For hex, need to specify that it's positive by adding a 0 in front.
                if (BigInteger.TryParse(toParse, styles, CultureInfo.InvariantCulture, out bigNum))
                {
                    // ToByteArray is little-endian two's complement. Byte 0 holds the lowest eight
                    // bits, and a positive value whose top bit is set gets an extra 0x00 sign
                    // byte. For example, 255 becomes [0xFF, 0x00].
                    byte[] bytes = bigNum.ToByteArray();
                    // i is the number of whole bytes the pins fill, and r is the number of pins
                    // left over in the next byte. For example, 10 pins give i = 1 and r = 2.
                    int i = numPins / 8;
                    int r = numPins % 8;

                    // bytes may have more elements than the count of pins in the pin group.  If the extra elements are not zero, we need not let it go through
                    // because the bytes in excess are not visible to the user and we should not go around modifying the pattern in ways that don't make sense.
                    if (bytes.Length > i)
                    {
                        // Every byte from index i upward must carry no bits beyond the pin count.
                        // Higher bytes must be exactly zero, which is why the sign byte of a value
                        // like 255 on 8 pins (i = 1, r = 0) passes.
                        for (int j = bytes.Length - 1; j >= i; j--)
                        {
                            // In the partial byte only the low r bits map to pins. For 4 pins the
                            // mask is 0xF0, so 15 ([0x0F]) is accepted and 16 ([0x10]) is
                            // rejected.
                            if (j == i && r != 0)
                            {
                                // If it's the top of the bytes that have to be zeroed when r != 0.
                                var mask = (byte)~((1 << r) - 1);
                                if ((mask & bytes[j]) != 0)
                                {
                                    throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture, ErrorStrings.NumberWithDriveOrReceivePrefixHasTooManyBits, numAfterPrefix));
                                }
                            }
                            else if (bytes[j] != 0)
                            {
                                throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture, ErrorStrings.NumberWithDriveOrReceivePrefixHasTooManyBits, numAfterPrefix));
                            }
                        }
                    }

                    // Pin 0 of the pin item takes the most significant bit. For example, ".d5" on
                    // 4 pins is binary 0101 and gives the states 0, 1, 0, 1 in pin order.
                    pinStates = new PinState[numPins];
                    for (int j = 0; j < numPins; j++)
                    {
                        // Counting from the right turns a pin position into a bit position: pin j
                        // reads bit (numPins - j - 1).
                        int bufferIndex = numPins - j - 1;
                        int base2bufferIndex = bufferIndex / 8;
                        int base2shift = bufferIndex % 8;
                        byte mask = (byte)(1 << base2shift);
                        byte byt = 0;
                        // Values shorter than the pin count leave the high bytes missing. Those
                        // bits read as 0, so ".d1" on 12 pins drives the last pin high and all
                        // others low.
                        if (base2bufferIndex < bytes.Length)
                            byt = bytes[base2bufferIndex];
                        bool isBitSet = (byt & mask) != 0;
                        // A ".d" value produces drive states (_1/_0), and a ".c" value produces
                        // compare states (H/L) from the same bits.
                        pinStates[j] = isBitSet ? (isDriveValue ? PinState._1 : PinState.H) : (isDriveValue ? PinState._0 : PinState.L);
                    }
                }
                else
                {
                    throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture, ErrorStrings.InvalidNumberSpecifiedAfterDriveOrReceivePrefix, numAfterPrefix));
                }
            }
            else
            {
                // Conversion
                if (numPins != newValue.Length)
                {
                    // Without a prefix the string must hold exactly one symbol per pin. For
                    // example, a 4-pin item accepts "01HL" and rejects "01H".
                    throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture, ErrorStrings.IncorrectNumberOfPinStateSymbols, numPins));
                }

                pinStates = new PinState[numPins];
                for (int i = 0; i < numPins; ++i)
                {
                    pinStates[i] = PinStateConverter.CharToPinState(newValue[i]);
                }
            }

            // The compiling path writes straight into the pin data. It skips failure-count
            // adjustment, equality checks and undo enlistment, which SetPinItemPinStates performs.
            if (forCompiling)
            {
                _pinData.SetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex, pinStates);
            }
            else
            {
                SetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex, pinStates);
            }
        } // SetPinItemPinStatesFromString

        /// <summary>
        /// Sets the pin states of a pin item on the specified vector without any error checking.
        /// </summary>
        public void SetPinItemPinStates(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, IList<PinState> pinStates)
        {
            var oldPinStateValues = _pinData.GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
            // The new states must have the same length as the pin item's pin count. The write and
            // the per-pin failure adjustment index both arrays by pin position.
            Log.Assert(pinStates.Count == oldPinStateValues.Length, "Wrong number of pinStates for pin item.");
            // Unchanged states return early, so no undo item, count change or HRAM invalidation
            // occurs.
            if (pinStates.SequenceEqual(oldPinStateValues))
            {
                return; // new and old pin states are the same
            }

            // Get the failure counts for this vector item before and after changing the pin states so we can make our HRAM failure count correct - embedded
            // in the PinData.
            var oldFailureCounts = GetPinItemFailureCountInfo(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
            _pinData.SetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex, pinStates);
            var newFailureCounts = GetPinItemFailureCountInfo(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
            AdjustPinItemFailureCounts(vectorIndex, scanIndex, pinItemIndex, edgeXIndex, oldFailureCounts, newFailureCounts);

            if (!_disableTransactionEnlisting)
            {
                // oldPinStateValues and pinStates will be the same SOURCE data by the time we need them for the lambda that will run when the
                // transaction item will be cleaned up (undone or redone), so we need copies of them.
                var newPinStateValues = pinStates.ToArray();

                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ChangeVectorPinItemPinStatesTransaction_DummyProperty", pinItemIndex, pinItemIndex,
                    (_, reason) =>
                    {
                        using (new PatternTransactionEnlistingDisabler(this))
                        {
                            if (reason == TransactionItemCallbackReason.UndoLastChange)
                                SetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex, oldPinStateValues);
                            else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                SetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex, newPinStateValues);
                        }
                    });

                // If any of the pin states changed to/from the "unused" value, we need to invalidate the overlayed HRAM info because
                // this may change which pins are REALLY used in the pattern for the purpose of mapping. See bug ID CAR 150778
                if (oldPinStateValues.Zip(newPinStateValues, (oldPinState, newPinState) => (oldPinState != PinState.Unused) != (newPinState != PinState.Unused)).Any(x => x))
                {
                    InvalidateHRAMInfo();
                }
            }
        } // SetPinItemPinStates

        /// <summary>
        /// Returns the largest string from the pin item.
        /// </summary>
        public int GetLargestVectorFormattedPinItemLength(int pinItemIndex)
        {
            return _pinData.GetLargestVectorFormattedPinItemLength(pinItemIndex);
        }

        /// <summary>
        /// Returns the pin state at the requested location.
        /// </summary>
        /// <param name="pinStateLocation">The pin state location.</param>
        public PinState GetPinState(PinStateLocation pinStateLocation)
        {
            return _pinData.GetPinState(pinStateLocation);
        }

        /// <summary>
        /// Returns the pin state at the pin state index at the pin index, using the display edge multiplier to get the appropriate
        /// pin column.
        /// </summary>
        public PinState GetPinStateUsingPinStateIndex(int pinStateIndex, int pinIndex)
        {
            return _pinData.GetPinStateUsingPinStateIndex(pinStateIndex, pinIndex);
        }

        /// <summary>
        /// Gets the pin state at the requested location as a string.
        /// </summary>
        public string GetPinStateAsString(PinStateLocation pinStateLocation)
        {
            return _pinData.GetPinStateAsString(pinStateLocation);
        }

        /// <summary>
        /// Sets the pin state at the requested location from a string being passed (i.e. by the user or from reverse compiling.)
        /// </summary>
        public void SetPinStateFromString(PinStateLocation pinStateLocation, string newValue)
        {
            // Only one symbol is accepted. An empty string means Unused, and a null string is not
            // allowed because Length is read first.
            if (newValue.Length > 1)
            {
                throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture, ErrorStrings.IncorrectNumberOfPinStateSymbols, 1));
            }

            var pinState = string.IsNullOrEmpty(newValue) ? PinState.Unused : PinStateConverter.CharToPinState(newValue[0]);
            SetPinState(pinStateLocation, pinState);
        }

        /// <summary>
        /// Sets the pin state at the requested location.
        /// </summary>
        public void SetPinState(PinStateLocation pinStateLocation, PinState newPinStateValue)
        {
            PinState oldPinStateValue = _pinData.GetPinState(pinStateLocation);
            if (oldPinStateValue == newPinStateValue)
            {
                return;
            }

            // Get the failure counts for this vector item before and after changing the pin states so we can make our HRAM failure count correct - embedded
            // in the PinData.
            var oldFailureCounts = GetPinFailureCountInfo(pinStateLocation);
            // The count adjustment brackets the write here as in SetPinItemPinStates, and it also
            // runs while enlisting is disabled. Undo/redo and learn edits therefore keep counts
            // correct too.
            _pinData.SetPinState(pinStateLocation, newPinStateValue);
            var newFailureCounts = GetPinFailureCountInfo(pinStateLocation);
            AdjustPinFailureCount(pinStateLocation, oldFailureCounts, newFailureCounts);

            if (!_disableTransactionEnlisting)
            {
                // The undo item is keyed by the containing pin item, matching the key used by
                // SetPinItemPinStates.
                var containingPinItemIndex = _pinData.GetContainingPinItemIndexOfPin(pinStateLocation.PinIndex);
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ChangeVectorPinItemPinStatesTransaction_DummyProperty", containingPinItemIndex, containingPinItemIndex,
                    (_, reason) =>
                    {
                        using (new PatternTransactionEnlistingDisabler(this))
                        {
                            if (reason == TransactionItemCallbackReason.UndoLastChange)
                                SetPinState(pinStateLocation, oldPinStateValue);
                            else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                SetPinState(pinStateLocation, newPinStateValue);
                        }
                    });

                // If any of the pin states changed to/from the "unused" value, we need to invalidate the overlayed HRAM info because
                // this may change which pins are REALLY used in the pattern for the purpose of mapping. See bug ID CAR 150778
                if ((oldPinStateValue != PinState.Unused) != (newPinStateValue != PinState.Unused))
                {
                    InvalidateHRAMInfo();
                }
            }
        }

        /// <summary>
        /// Converts the specified pins to a new type. The input list must not have any items with the same value for the new type as is already in the model.
        /// Can throw an exception if there are pin names that were valid that are no longer valid.
        /// </summary>
        public void ConvertPinsToType(IEnumerable<Tuple<int, PinType>> pinIndicesAndTypes)
        {
            // Pins already of the requested type are dropped. If none remain, nothing is changed
            // or enlisted.
            var pinIndicesAndTypesAsList = pinIndicesAndTypes.Where(x => x.Item2 != GetPinType(x.Item1)).ToList();
            if (pinIndicesAndTypesAsList.Any())
            {
                // Undo data is built only when enlisting. Redo converts again without collecting
                // it.
                var dataForUndo = _pinData.ConvertPinsToType(pinIndicesAndTypesAsList, !_disableTransactionEnlisting); // We need the undo data for transaction purposes if transactions are enabled.
                if (!_disableTransactionEnlisting)
                {
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, "ConvertPinTypesTransaction_DummyProperty", -1, -1,
                                                                          (_, reason) =>
                                                                          {
                                                                              if (reason == TransactionItemCallbackReason.UndoLastChange)
                                                                                  _pinData.UndoConvertPinsToType(dataForUndo);
                                                                              else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                                                                  _pinData.ConvertPinsToType(pinIndicesAndTypesAsList, false);
                                                                          });

                    // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                    // Also, the failure counts may no longer be correct
                    InvalidateHRAMInfo();
                }
            }
        }

        ///<summary>
        /// Converts the pin states of the specified vectors according to the set of pin state locations and the pin state conversion function passed in.
        ///</summary>
        public void ConvertPinStates(AutoCompressedList<PinStateLocation> pinStateLocations, Func<PinState, PinState> pinStateConversion)
        {
            AutoCompressedList<PinState> oldPinStates = null; // This list is used to save the old pin states for transaction undo/redo purposes only.
            if (!_disableTransactionEnlisting)
            {
                oldPinStates = new AutoCompressedList<PinState>();
            }

            // Old states are collected into this list only when it is non-null, so redo passes
            // null.
            _pinData.ConvertPinStates(pinStateLocations, pinStateConversion, oldPinStates);

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ConvertPinStatesTransaction_DummyProperty", oldPinStates, null,
                                                                      (_, reason) =>
                                                                      {
                                                                          if (reason == TransactionItemCallbackReason.UndoLastChange)
                                                                              _pinData.RestoreSavedPinStates(pinStateLocations, oldPinStates);
                                                                          else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                                                              _pinData.ConvertPinStates(pinStateLocations, pinStateConversion, null);
                                                                      });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                // Also, the failure counts may no longer be correct
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Only one of the two values is set. FailureCount is used for normal locations, and the
        /// list holds one count per scan item with results for template rows.
        /// </summary>
        private class PinFailureCountInfo
        {
            /// <summary>
            /// This is the failure count for a normal vector item.
            /// </summary>
            public int FailureCount { get; }

            /// <summary>
            /// This is a list of failure counts for each scan template row (one per pin column in the scan template for a scan vector item that mapped to a non-scan pin.)
            /// </summary>
            public AutoCompressedList<int> FailureCountsForParallelPinInScanTemplateRow { get; }

            public PinFailureCountInfo(int failureCount)
            {
                FailureCount = failureCount;
            }

            public PinFailureCountInfo(AutoCompressedList<int> failureCountsForParallelPinInScanTemplateRow)
            {
                FailureCountsForParallelPinInScanTemplateRow = failureCountsForParallelPinInScanTemplateRow;
            }
        }
        #endregion Pin and Pin Group Methods

        #region HRAM methods
        private bool IsPinStateFailure(BurstResult burstResult, int burstResultsIndex, PinStateLocation pinStateLocation)
        {
            return IsPinStateFailure(burstResult, burstResultsIndex, pinStateLocation, out _);
        }

        private bool IsPinStateFailure(BurstResult burstResult, int burstResultsIndex, PinStateLocation pinStateLocation, out PinState actual)
        {
            var pinName = _pinData.GetPinName(pinStateLocation.PinIndex);
            // The vector's Match flag changes how the comparison is judged, so it is passed to the
            // shared failure test.
            bool hasMatchOpcodeFlag = (GetVectorCommand(pinStateLocation.VectorIndex).Flags & OpcodeFlags.Match) != 0;
            actual = burstResult.GetActualHRAMPinStateForPin(burstResultsIndex, pinName, pinStateLocation.EdgeXIndex);
            var expected = _pinData.GetPinState(pinStateLocation);
            // For expected states PreviousValue and E the pattern holds no fixed value, so the
            // expected value recorded in HRAM is compared instead.
            if (expected == PinState.PreviousValue || expected == PinState.E)
            {
                expected = burstResult.GetExpectedHRAMPinStateForPin(burstResultsIndex, pinName, pinStateLocation.EdgeXIndex);
            }
            return BurstResult.IsPinStateFailure(expected, actual, burstResult.ComparesMaskedOnPin(pinName), hasMatchOpcodeFlag);
        }

        /// Sets the pin state overlayed HRAM expected/actual data and failure annotations, optionally replacing the previously overlayed HRAM data.
        /// Clears out the HRAM overlay entirely if burstResult is null.
        public void OverlayBurstResult(BurstResult burstResult)
        {
            if (burstResult != null && _hramOverlayEnabled)
            {
                // The maps are rebuilt when a different burst result arrives, or when the same one
                // is overlaid again after the pattern's marker object changed. Otherwise the
                // existing maps are reused unchanged.
                if (!ReferenceEquals(_overlayedBurstResult, burstResult) || _markerObjectWhenLastOverlayed != _hramInfoInvalidatedMarkerObject)
                {
                    _overlayedBurstResult = burstResult;
                    // The marker is recorded here so that a later edit that replaces the marker
                    // forces a rebuild on the next overlay of the same result.
                    _markerObjectWhenLastOverlayed = _hramInfoInvalidatedMarkerObject;

                    // All four lookup structures are replaced together. Every query below tests
                    // _vectorToBurstResultIndices for null and then assumes the other three exist.
                    _vectorToBurstResultIndices = new Dictionary<VectorKeyAndScanIndex, List<int>>();
                    _scanVectorToBurstResultsInfo = new Dictionary<int, ScanVectorBurstResultsInfo>(); // maps vector index to scan vector information for burst results.
                    _numFailuresPerVector = new SortedDictionary<VectorIndexAndScanIndex, int>();
                    // After the scan below every entry in _numFailuresPerVector is at least 1, and
                    // SortedDictionary keys enumerate in comparer order. Copying the keys
                    // therefore yields the sorted, non-zero list that AdjustVectorItemFailureCount
                    // later maintains by binary search.
                    _vectorIndicesWithFailuresInSortedOrder = new List<VectorIndexAndScanIndex>();

                    // Start with 0 failures for each pin. If we mapped a pin, we set its count after the initial reset.
                    for (ushort pinIndex = 0; pinIndex < _pinData.PinCount; ++pinIndex)
                    {
                        // The total failure count comes from the burst's own per-pin data when the
                        // pin name exists there. Pins missing from the burst get 0.
                        int burstPinIndex;
                        if (burstResult.TryGetPinIndexFromPinName(_pinData.GetPinName(pinIndex), out burstPinIndex))
                        {
                            _pinData.GetPerPinData(pinIndex).FailureCount = burstResult.GetPerPinData(burstPinIndex).FailureCount;
                        }
                        else
                        {
                            // Pins missing from the burst result are reset, so counts from an
                            // earlier overlay don't remain.
                            _pinData.GetPerPinData(pinIndex).FailureCount = 0;
                        }

                        // HRAM failure count is always 0 since we're starting over with a new burst result.
                        _pinData.GetPerPinData(pinIndex).HRAMFailureCount = 0;
                    }

                    // The pin count is read once. It stays the same while the overlay is built.
                    int numPins = _pinData.PinCount;

                    // The key for the dictionary is the vector key and scan index, and points to one or more burst result indices. We do this so we can
                    // deal quickly with potentially identical vectors (because of labeled subroutines/multi-instance.) Usually there will be one
                    // HRAM result per key, but depending on how the pattern set was constructed each one might have multiple HRAM results.
                    var burstResultIndices = burstResult.GetAllBurstResultIndicesForPattern(this);
                    // Several burst results can land on the same vector key and scan index, for
                    // example when the same vectors run more than once. Each key therefore
                    // collects a list of burst result indices.
                    foreach (int burstResultIndex in burstResultIndices)
                    {
                        // The burst result reports file vector and scan numbers. These are taken
                        // as model indices because GetVectorVectorNumber and GetVectorScanNumber
                        // return their inputs unchanged.
                        int vectorIndex = burstResult.GetVectorVectorNumber(burstResultIndex);
                        // -1 is passed as the default when the result has no scan number. Non-scan
                        // vectors get scan index -1 and skip the scan bookkeeping below.
                        int scanIndex = burstResult.GetVectorScanNumber(burstResultIndex, -1);
                        // Keys use the vector key rather than the index, so the map stays tied to
                        // the same vector while its index shifts. That is also why edits that
                        // touch vector keys invalidate HRAM info.
                        var key = new VectorKeyAndScanIndex(_vectors.GetVectorKey(vectorIndex), scanIndex);
                        if (!_vectorToBurstResultIndices.ContainsKey(key))
                        {
                            _vectorToBurstResultIndices.Add(key, new List<int>());
                        }

                        _vectorToBurstResultIndices[key].Add(burstResultIndex);
                        ScanVectorBurstResultsInfo scanVectorBurstResultsInfo = null;
                        // Only scan items (scan index 0 or above) feed the per-vector template
                        // counts and the summary row.
                        if (scanIndex >= 0)
                        {
                            if (!_scanVectorToBurstResultsInfo.TryGetValue(vectorIndex, out scanVectorBurstResultsInfo))
                            {
                                // The template count array is sized to the effective edge
                                // multiplier at the vector when first created. Later edge indices
                                // must stay below that bound.
                                scanVectorBurstResultsInfo = new ScanVectorBurstResultsInfo(PinCount, GetEffectiveEdgeMultiplierAtVector(vectorIndex));
                                _scanVectorToBurstResultsInfo.Add(vectorIndex, scanVectorBurstResultsInfo);
                            }

                            // Scan indices are recorded even when they have no failures, so
                            // template rows can compare every scan item that has results.
                            scanVectorBurstResultsInfo.AddScanIndexWithBurstResult(scanIndex);
                        }

                        // Every pin is checked at every edge of its own effective multiplier, so
                        // pins in one vector can be checked a different number of times.
                        for (int pinIndex = 0; pinIndex < numPins; pinIndex++)
                        {
                            int effectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex);

                            for (int edgeXIndex = 0; edgeXIndex < effectiveEdgeMultiplier; ++edgeXIndex)
                            {
                                if (IsPinStateFailure(burstResult, burstResultIndex, new PinStateLocation(vectorIndex, scanIndex, edgeXIndex, pinIndex)))
                                {
                                    // HRAMFailureCount counts failing pin states across all burst
                                    // results. One pin failing in 3 results at one location adds
                                    // 3.
                                    ++_pinData.GetPerPinData(pinIndex).HRAMFailureCount;

                                    // We need to keep a count of the number of failing pin states (i.e. bursts) which failed at this vector index/scan index. This
                                    // first key allows us find the next/previous VectorItem failure from a certain point.
                                    var vectorIndexAndScanIndex = new VectorIndexAndScanIndex(vectorIndex, scanIndex);
                                    // There is one entry per (vector, scan index) item with at
                                    // least one failing pin state, and its value counts the
                                    // failing pin states.
                                    if (!_numFailuresPerVector.ContainsKey(vectorIndexAndScanIndex))
                                    {
                                        _numFailuresPerVector[vectorIndexAndScanIndex] = 0;
                                    }

                                    ++_numFailuresPerVector[vectorIndexAndScanIndex];

                                    // Scan-item failures are also added to the template row and to
                                    // the vector's summary key (scan index -1). The summary row
                                    // therefore totals the failures of all its scan items.
                                    if (scanVectorBurstResultsInfo != null)
                                    {
                                        scanVectorBurstResultsInfo.AdjustPinFailureCountForTemplate(pinIndex, edgeXIndex, 1);
                                        // Summary rows use scan index -1 with the vector index,
                                        // which is the same key shape GetVectorHasFailure queries.
                                        var summaryIndexAndScanIndex = new VectorIndexAndScanIndex(vectorIndex, -1);
                                        if (!_numFailuresPerVector.ContainsKey(summaryIndexAndScanIndex))
                                        {
                                            _numFailuresPerVector[summaryIndexAndScanIndex] = 0;
                                        }
                                        ++_numFailuresPerVector[summaryIndexAndScanIndex];
                                    }
                                }
                            }
                        }
                    }

                    // This builds a sorted list of the non-zero values in _numFailuresPerVector, which is used to speed up failure lookup.
                    _vectorIndicesWithFailuresInSortedOrder.AddRange(_numFailuresPerVector.Keys);
                }
            }
            else if (_overlayedBurstResult != null) // remove the HRAM overlay information
            {
                // Clearing happens only when an overlay exists. A null result with no current
                // overlay, or a disabled overlay with none shown, changes nothing.
                _overlayedBurstResult = null;
                _markerObjectWhenLastOverlayed = null;

                _vectorToBurstResultIndices = null;
                _scanVectorToBurstResultsInfo = null;
                _numFailuresPerVector = null;
                _vectorIndicesWithFailuresInSortedOrder = null;

                // Both the burst-supplied count and the HRAM count are reset, so no pin shows
                // failures once the overlay is removed.
                for (ushort pinIndex = 0; pinIndex < _pinData.PinCount; ++pinIndex)
                {
                    _pinData.GetPerPinData(pinIndex).FailureCount = 0;
                    _pinData.GetPerPinData(pinIndex).HRAMFailureCount = 0;
                }
            }
        }

        /// <summary>
        /// One recorded learn change keeps both states, so one list serves apply and rollback.
        /// </summary>
        private struct PinStateModificationInfoForLearn
        {
            public PinStateLocation PinStateLocation;
            public PinState OldPinState;
            public PinState NewPinState;
        }

        /// <summary>
        /// This accumulates one edge's comment change during learning, with the original text kept
        /// for rollback.
        /// </summary>
        private class CommentModificationInfoForLearn
        {
            public string OldComment { get; }

            public string NewComment { get; private set; }

            private AutoCompressedList<int> ScanIndices { get; } = new AutoCompressedList<int>();

            public CommentModificationInfoForLearn(string oldComment)
            {
                OldComment = oldComment;
            }

            public void AddScanIndex(int scanIndex)
            {
                ScanIndices.Add(scanIndex);
            }

            private static string GetRangeDisplayString(int startIndex, int endIndex)
            {
                if (startIndex == endIndex)
                {
                    return startIndex.ToString(CultureInfo.CurrentCulture);
                }
                else
                {
                    return startIndex.ToString(CultureInfo.CurrentCulture) + "-" + endIndex.ToString(CultureInfo.CurrentCulture);
                }
            }

            private IEnumerable<string> GetScanIndexRanges()
            {
                // -1 marks "no range open yet". Scan indices are never negative, because only
                // indices of 0 or above are added.
                int inRangeStart = -1;
                int inRangePrev = -1;

                // Runs are merged only when indices arrive consecutively in the order they were
                // added. For example, 0, 1, 2, 5, 7, 8 gives "0-2", "5", "7-8".
                foreach (var scanIndex in ScanIndices)
                {
                    // Start of first range.
                    if (inRangeStart < 0)
                    {
                        inRangeStart = scanIndex;
                        inRangePrev = scanIndex;
                    }
                    else if (scanIndex == inRangePrev + 1)
                    {
                        ++inRangePrev;
                    }
                    else
                    {
                        yield return GetRangeDisplayString(inRangeStart, inRangePrev);
                        inRangeStart = scanIndex;
                        inRangePrev = scanIndex;
                    }
                }

                if (inRangeStart >= 0)
                {
                    yield return GetRangeDisplayString(inRangeStart, inRangePrev);
                }
            }

            public void FinalizeNewComment(string vectorCommentPrefix)
            {
                // A new comment is appended after the old one. For example, old "init" with prefix
                // "learned" becomes "init, learned", followed by the localized scan-index list if
                // there is one.
                if (!string.IsNullOrEmpty(OldComment))
                {
                    NewComment = OldComment + ", " + vectorCommentPrefix;
                }
                else
                {
                    NewComment = vectorCommentPrefix;
                }

                if (ScanIndices.Count > 0)
                {
                    NewComment = NewComment + " " + string.Format(CultureInfo.CurrentCulture, LocalizedStrings.LearnCommentPrefixScanIndices, string.Join(", ", GetScanIndexRanges()));
                }
            }
        }

        /// <summary>
        /// Learns new expected pin states from the HRAM results at the failing pin states, IF AN HRAM OVERLAY HAS BEEN APPLIED TO THIS PATTERN.
        /// For each failing pin state, the old pin state and the actual values are used, based on pin type, to determine a new pin state.
        /// Pin states for which no new value can be determined are handled according to the learn settings.
        /// </summary>
        /// <param name="isPinStateSelectedInView">A method that says whether or not a given pin state is selected in the grid view - it should return true if learn selected mode is off.</param>
        /// <param name="conflictLocations">Any pin states that could not be learned because an obvious replacement could not be determined.</param>
        /// <param name="numPinStatesChanged">This gives how many pin states were converted - i.e. learned in some way.</param>
        public void LearnFromHRAMOverlay(Func<PinStateLocation, bool> isPinStateSelectedInView, out List<PinStateLocation> conflictLocations, out int numPinStatesChanged)
        {
            LearnSettings learnSettings = LearnSettings.GetLearnSettings(Host);
            // An empty comment prefix turns off comment generation entirely.
            var genCommentDuringLearn = !string.IsNullOrEmpty(learnSettings.VectorCommentPrefix);
            conflictLocations = new List<PinStateLocation>();  // This goes in the output regardless of null or not.

            // We have to do all our analysis for learning based on the original pattern as-is, so we need this list to be calculated first, then we do a second pass which actually modifies
            // the pattern. We do this so that we don't have to take a snapshot of the entire pattern at the beginning, which could be quite expensive.
            var pinStateModifications = new List<PinStateModificationInfoForLearn>();
            // Comments are keyed by vector and edge because the comment store is per edge. Scan
            // items of one vector share a comment and list their scan indices in it.
            var commentModifications = new Dictionary<VectorIndexAndEdgeXIndex, CommentModificationInfoForLearn>();

            bool stopBecauseOfConflictResolution = false;

            var actualValuesForLearning = new List<PinState>();

            var numPins = PinCount;

            // Only need to operate on our list of known failures.
            for (int iFailure = 0; iFailure < _vectorIndicesWithFailuresInSortedOrder.Count && !stopBecauseOfConflictResolution; ++iFailure)
            {
                var vectorIndexAndScanIndex = _vectorIndicesWithFailuresInSortedOrder[iFailure];
                // A scan vector's summary row has no HRAM data of its own. Learning happens on its
                // scan items, which carry real scan indices.
                if (vectorIndexAndScanIndex.ScanIndex == -1 && IsScanVector(vectorIndexAndScanIndex.VectorIndex))
                {
                    // We don't learn from scan summary rows (only vector items having a real scan index with HRAM data can be learned from)
                    continue;
                }

                // We need to learn for each edge x index, which is based on display edge multiplier.
                var edgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndexAndScanIndex.VectorIndex);
                // Edges follow the display edge multiplier, not the per-pin effective multiplier
                // used when counting failures.
                for (int edgeXIndex = 0; edgeXIndex < edgeMultiplier && !stopBecauseOfConflictResolution; ++edgeXIndex)
                {
                    // This flag is reset for every edge. A vector item therefore contributes its
                    // scan index to the comment for each edge that gets a learned change.
                    bool commentIndexModified = false; // keep track of whether vector comments should be modified with learn info for this vector.

                    for (int pinIndex = 0; pinIndex < numPins && !stopBecauseOfConflictResolution; ++pinIndex)
                    {
                        var pinStateLocation = new PinStateLocation(vectorIndexAndScanIndex.VectorIndex, vectorIndexAndScanIndex.ScanIndex, edgeXIndex, pinIndex);

                        // We need to verify that either all pin states are to be learned, or that the pin state is selected in order to learn. If the user
                        // has pin state selection off, it is assumed that learning new pin state values from all pin states is desired.
                        if (learnSettings.WhichPinStates != LearnWhichPinStates.Selected || isPinStateSelectedInView(pinStateLocation))
                        {
                            // This overload also refills actualValuesForLearning with the actual
                            // value from every burst result at the location. That gives the learn
                            // rules all results, not just failing ones.
                            if (GetHasPinStateFailure(pinStateLocation, actualValuesForLearning))
                            {
                                // First, assign the new pin state based on the obvious rules.
                                var oldPinState = GetPinState(pinStateLocation);
                                // Scan locations are those with a scan index of 0 or above, and
                                // the learn rule treats them differently from normal vector items.
                                bool isScanPinStateLocation = (vectorIndexAndScanIndex.ScanIndex >= 0);
                                var newPinState = BurstResult.LearnFromActualPinStates(oldPinState, actualValuesForLearning, isScanPinStateLocation, GetPinType(pinIndex));

                                // If the learning algorithm couldn't determine a new pin state it will return unknown.
                                if (newPinState == PinState.Unknown)
                                {
                                    // Conflicts are reported in all modes, including when the
                                    // chosen mode leaves the pin state alone.
                                    conflictLocations.Add(pinStateLocation); // This must go in the output regardless of how we deal with the conflict (or specifically which pin states we choose to conflict.)
                                    switch (learnSettings.ConflictResolution)
                                    {
                                        // Skipping leaves the new state Unknown, so the check
                                        // below records no change for this location.
                                        case LearnConflictResolution.SkipConflicting:
                                            break;
                                        // Stopping ends all three loops. Changes already
                                        // collected, including earlier conflicts replaced with X,
                                        // are still applied below.
                                        case LearnConflictResolution.Stop:
                                            stopBecauseOfConflictResolution = true;
                                            break;
                                        case LearnConflictResolution.ReplaceWithX:
                                            newPinState = PinState.X;
                                            break;
                                        default:
                                            Log.Assert(false, "Invalid LearnConflictResolution value.");
                                            break;
                                    }
                                }
                                // If the "replace with X" learn setting is on, learned pin states are replaced with X.
                                else if (learnSettings.ReplaceWith == LearnReplaceWith.X)
                                {
                                    // Replace-with-X applies only to states that could be learned.
                                    // Conflicts follow ConflictResolution instead.
                                    newPinState = PinState.X;
                                }

                                // Unknown is the marker for "no change". Every other value becomes
                                // one recorded modification with its old state for undo.
                                if (newPinState != PinState.Unknown)
                                {
                                    // Here we either learned something or are just replacing it with X if this option was set in the Learn Settings dialog.
                                    pinStateModifications.Add(new PinStateModificationInfoForLearn { PinStateLocation = pinStateLocation, OldPinState = oldPinState, NewPinState = newPinState });

                                    // At most one comment accumulator is touched per vector, edge
                                    // and failing item. The comment changes only when a pin state
                                    // there actually changes.
                                    if (genCommentDuringLearn && !commentIndexModified)
                                    {
                                        // We only want to generate a new comment for this vector item if there is a failure at the vector item, and that vector item
                                        // is to be modified for learning.
                                        commentIndexModified = true;
                                        // Create an accumulator for the comments that need to be set for all modifications
                                        var vectorAndEdgeXIndex = new VectorIndexAndEdgeXIndex(pinStateLocation.VectorIndex, pinStateLocation.EdgeXIndex);
                                        if (!commentModifications.TryGetValue(vectorAndEdgeXIndex, out var commentModificationInfo))
                                        {
                                            // The original comment is read once, when the
                                            // accumulator is created. Undo restores exactly that
                                            // text even if several items share the edge.
                                            commentModificationInfo = new CommentModificationInfoForLearn(_vectors.GetComment(pinStateLocation.VectorIndex, pinStateLocation.EdgeXIndex));
                                            commentModifications.Add(vectorAndEdgeXIndex, commentModificationInfo);
                                        }

                                        // Non-scan vectors add no scan index, so their comment
                                        // gets the prefix alone.
                                        if (vectorIndexAndScanIndex.ScanIndex >= 0)
                                        {
                                            commentModificationInfo.AddScanIndex(vectorIndexAndScanIndex.ScanIndex);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Nothing is changed or enlisted when learning found neither pin states nor comments
            // to update.
            if (pinStateModifications.Count > 0 || commentModifications.Count > 0)
            {
                // Update the comments that need to be updated, for each comment index
                foreach (var commentModification in commentModifications.Values)
                {
                    // Comment text is finalized only after all scan indices are collected, so the
                    // ranges are complete.
                    commentModification.FinalizeNewComment(learnSettings.VectorCommentPrefix);
                }

                // Actually make pattern data modifications
                DoLearnEdits(pinStateModifications, commentModifications, rollback: false);

                if (!_disableTransactionEnlisting)
                {
                    TransactionRecruiter.EnlistNonPersistedElementChange(this, "LearnFromHRAMOverlay_DummyProperty", 0, 0,
                          (_, reason) =>
                          {
                              if (reason == TransactionItemCallbackReason.UndoLastChange)
                              {
                                  DoLearnEdits(pinStateModifications, commentModifications, rollback: true);
                              }
                              else if (reason == TransactionItemCallbackReason.RedoLastChange)
                              {
                                  DoLearnEdits(pinStateModifications, commentModifications, rollback: false);
                              }
                          });
                }
            }

            // The reported number counts recorded modifications. Several modifications can write
            // the same template location, as DoLearnEdits shows.
            numPinStatesChanged = pinStateModifications.Count;
        }

        /// <summary>
        /// Encapsulated method which does all the proper disabling of transaction enlisting (in a using block) while performing the specified set of pin state modifications,
        /// as well as the specified set of comment modifications.
        /// </summary>
        /// <param name="rollback">When false, performs the modifications. When true, the changes are rolled back.</param>
        private void DoLearnEdits(List<PinStateModificationInfoForLearn> pinStateModifications, Dictionary<VectorIndexAndEdgeXIndex, CommentModificationInfoForLearn> commentModifications, bool rollback)
        {
            // The edits run with enlisting disabled so that the single learn item covers them.
            // SetPinState still adjusts failure counts here.
            using (new PatternTransactionEnlistingDisabler(this))
            {
                foreach (var pinStateModification in pinStateModifications)
                {
                    // In the case of learning the pin state and the containing vector has a scan pin and the active pin is not a scan pin it means that the scan index is meaningless.
                    // For such pins the pin state at the scan template (scan index -1) is set.
                    bool learnAtScanTemplate = (pinStateModification.PinStateLocation.ScanIndex >= 0 && !IsScanPin(pinStateModification.PinStateLocation.PinIndex));
                    // A non-scan pin in a scan item has no per-item state, so the learned value
                    // goes to the template row (scan index -1) shared by all scan items.
                    var pinStateLocation = new PinStateLocation(pinStateModification.PinStateLocation.VectorIndex, learnAtScanTemplate ? -1 : pinStateModification.PinStateLocation.ScanIndex, pinStateModification.PinStateLocation.EdgeXIndex, pinStateModification.PinStateLocation.PinIndex);
                    // Rollback applies the recorded old states in the same order as the forward
                    // edits.
                    SetPinState(pinStateLocation, rollback ? pinStateModification.OldPinState : pinStateModification.NewPinState);
                }

                foreach (var entry in commentModifications)
                {
                    _vectors.SetComment(entry.Key.VectorIndex, entry.Key.EdgeXIndex, rollback ? entry.Value.OldComment : entry.Value.NewComment);
                }
            }
        }

        /// <summary>
        /// Returns true or false based on whether or not the pin state location specified has one or more burst results, and counts the failing burst result/pin state combinations.
        /// </summary>
        private bool GetPinFailureCount(PinStateLocation pinStateLocation, out int failureCount)
        {
            failureCount = 0;
            // The method returns true whenever the location has burst results, even with zero
            // failures. Callers use false to mean there are no HRAM results.
            var burstResultIndices = GetVectorBurstResults(pinStateLocation.VectorIndex, pinStateLocation.ScanIndex);
            if (burstResultIndices != null)
            {
                foreach (var burstResultIndex in burstResultIndices)
                {
                    if (IsPinStateFailure(_overlayedBurstResult, burstResultIndex, pinStateLocation))
                    {
                        ++failureCount;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns an instance of PinFailureCountInfo for the specified pin state location, including special processing if the location refers to a scan template.
        /// This method returns null if the scanIndex in the pin state location is a scan template and there are no HRAM vectors that refer to that scan template.
        /// </summary>
        private PinFailureCountInfo GetPinFailureCountInfo(PinStateLocation pinStateLocation)
        {
            // A non-scan pin on the template row of a scan vector has no HRAM result of its own.
            // Its state is compared once per scan item that has results, so one count per such
            // scan item is collected.
            if (pinStateLocation.ScanIndex == -1 && IsScanVector(pinStateLocation.VectorIndex) && !IsScanPin(pinStateLocation.PinIndex))
            {
                ScanVectorBurstResultsInfo scanBurstResultsInfo;
                if (_scanVectorToBurstResultsInfo != null && _scanVectorToBurstResultsInfo.TryGetValue(pinStateLocation.VectorIndex, out scanBurstResultsInfo))
                {
                    var scanTemplateFailureCounts = new AutoCompressedList<int>();
                    // The counts are stored in the set's enumeration order. AdjustPinFailureCount
                    // walks the same set in the same order and pairs before/after counts by
                    // position, so the set must not change between the two calls.
                    foreach (var scanIndex in scanBurstResultsInfo.ScanIndicesWithBurstResults)
                    {
                        int scanTemplateFailureCount;
                        if (GetPinFailureCount(pinStateLocation.WithNewScanIndex(scanIndex), out scanTemplateFailureCount))
                        {
                            scanTemplateFailureCounts.Add(scanTemplateFailureCount);
                        }
                        else
                        {
                            Log.Assert(false, "There should always be an HRAM result for this scan index.");
                        }
                    }

                    return new PinFailureCountInfo(scanTemplateFailureCounts);
                }
            }
            else
            {
                int failureCount;
                if (GetPinFailureCount(pinStateLocation, out failureCount))
                {
                    return new PinFailureCountInfo(failureCount);
                }
            }

            // A null result means there is nothing to adjust. The before and after infos are both
            // null in that case and the adjustment is skipped.
            return null; // Can happen for scan template items that don't have a corresponding match in the HRAM.
        }

        /// <summary>
        /// Returns an array of PinFailureCountInfo's corresponding to the pins in the specified pin item for the specified location.
        /// </summary>
        private PinFailureCountInfo[] GetPinItemFailureCountInfo(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
        {
            var pinItem = PinItems[pinItemIndex];
            var totalPinCount = pinItem.GetTotalPinCount();
            var result = new PinFailureCountInfo[totalPinCount];

            // Pins of the item are StartIndex through StartIndex + count - 1, which is the same
            // order AdjustPinItemFailureCounts uses.
            for (int pinItemPin = 0; pinItemPin < totalPinCount; ++pinItemPin)
            {
                result[pinItemPin] = GetPinFailureCountInfo(new PinStateLocation(vectorIndex, scanIndex, edgeXIndex, pinItem.StartIndex + pinItemPin));
            }

            return result;
        }

        private bool VectorHasBurstResults(int vectorIndex, int scanIndex)
        {
            if (_vectorToBurstResultIndices != null)
            {
                VectorKeyAndScanIndex key = new VectorKeyAndScanIndex(_vectors.GetVectorKey(vectorIndex), scanIndex);
                return _vectorToBurstResultIndices.ContainsKey(key);
            }

            return false;
        }

        private List<int> GetVectorBurstResults(int vectorIndex, int scanIndex)
        {
            List<int> result = null;
            if (_vectorToBurstResultIndices != null)
            {
                var key = new VectorKeyAndScanIndex(_vectors.GetVectorKey(vectorIndex), scanIndex);
                _vectorToBurstResultIndices.TryGetValue(key, out result);
            }

            return result;
        }

        /// <summary>
        /// Changes the number of failures for the specified vector/scan index summary. Takes into account use of _vectorIndicesWithFailuresInSortedOrder.
        /// </summary>
        private void AdjustVectorItemFailureCount(VectorIndexAndScanIndex vectorIndexAndScanIndex, int adjustment)
        {
            // A zero adjustment returns early so that no zero-count entry is ever created.
            if (adjustment != 0)
            {
                // A new key is inserted into the dictionary with 0 and into the sorted list at its
                // binary-search position. The list must always hold exactly the dictionary's keys
                // in the dictionary comparer's order.
                if (!_numFailuresPerVector.ContainsKey(vectorIndexAndScanIndex))
                {
                    _numFailuresPerVector[vectorIndexAndScanIndex] = 0;
                    // The dictionary's own comparer is used so that list order and dictionary
                    // order never disagree.
                    int foundIndex = _vectorIndicesWithFailuresInSortedOrder.BinarySearch(vectorIndexAndScanIndex, _numFailuresPerVector.Comparer);
                    if (foundIndex < 0)
                    {
                        // A negative BinarySearch result is the bitwise complement of the
                        // insertion point. For example, -3 means insert at index 2.
                        foundIndex = ~foundIndex;
                        _vectorIndicesWithFailuresInSortedOrder.Insert(foundIndex, vectorIndexAndScanIndex);
                    }
                }

                _numFailuresPerVector[vectorIndexAndScanIndex] += adjustment;
                // Entries that reach zero are removed from both structures. Presence in
                // _numFailuresPerVector therefore means at least one failure, which
                // GetVectorHasFailure and the find methods rely on.
                if (_numFailuresPerVector[vectorIndexAndScanIndex] == 0)
                {
                    _numFailuresPerVector.Remove(vectorIndexAndScanIndex);
                    int foundIndex = _vectorIndicesWithFailuresInSortedOrder.BinarySearch(vectorIndexAndScanIndex, _numFailuresPerVector.Comparer);
                    if (foundIndex >= 0)
                    {
                        _vectorIndicesWithFailuresInSortedOrder.RemoveAt(foundIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Modifies the failure count for the specified pinStateLocation.  Also make sure the State Summary Map is updated and the _vectorIndicesWithFailuresInSortedOrder collection.
        /// </summary>
        private void AdjustPinFailureCount(PinStateLocation pinStateLocation, int adjustment)
        {
            if (adjustment != 0)
            {
                // The per-pin total moves with every location change, whether the location is a
                // scan item or a normal vector.
                _pinData.GetPerPinData(pinStateLocation.PinIndex).HRAMFailureCount += adjustment;

                // In order to correctly support both non-scan and scan items at the same time, we need to keep a failure
                // count for the pin state locations at the scan template location (i.e. scanIndex == -1). This second chunk handles the scan template
                // failure count.
                var key = new VectorIndexAndScanIndex(pinStateLocation.VectorIndex, pinStateLocation.ScanIndex);
                AdjustVectorItemFailureCount(key, adjustment);
                // A scan-item change must also update the template count for that pin and edge and
                // the vector's summary row. Otherwise the template markers and the summary would
                // drift from the per-item counts.
                if (pinStateLocation.ScanIndex >= 0)
                {
                    // A scan index of 0 or above implies that OverlayBurstResult created this
                    // vector's entry, so the indexer lookup assumes it exists.
                    _scanVectorToBurstResultsInfo[pinStateLocation.VectorIndex].AdjustPinFailureCountForTemplate(pinStateLocation.PinIndex, pinStateLocation.EdgeXIndex, adjustment);

                    // Also adjust the scan summary entry for the vector.
                    var summaryKey = new VectorIndexAndScanIndex(pinStateLocation.VectorIndex, -1);
                    AdjustVectorItemFailureCount(summaryKey, adjustment);
                }
            }
        }

        /// <summary>
        /// Note - countBeforeEdit and countAfterEdit could be null if we are updating the scan template failure counts when there are no associated scan items with
        /// HRAM results in the current overlayed HRAM results. In this case there is nothing to adjust since there is no information to adjust at the template row.
        /// </summary>
        private void AdjustPinFailureCount(PinStateLocation pinStateLocation, PinFailureCountInfo countBeforeEdit, PinFailureCountInfo countAfterEdit)
        {
            // Before and after infos are taken for the same location, so they are expected to be
            // either both present or both missing.
            Log.Assert((countBeforeEdit != null) == (countAfterEdit != null), "These should either be both null or both not null. They are only null when there are no HRAM results for a pin state.");
            if (countBeforeEdit != null && countAfterEdit != null)
            {
                // In order to correctly support both non-scan and scan items at the same time, we need to keep a failure
                // count for the pin state locations at the scan template location (i.e. scanIndex == -1). This chunk handles the scan template failure count.
                if (pinStateLocation.ScanIndex == -1 && IsScanVector(pinStateLocation.VectorIndex) && !IsScanPin(pinStateLocation.PinIndex))
                {
                    ScanVectorBurstResultsInfo scanBurstResultsInfo;
                    if (_scanVectorToBurstResultsInfo != null && _scanVectorToBurstResultsInfo.TryGetValue(pinStateLocation.VectorIndex, out scanBurstResultsInfo))
                    {
                        Log.Assert(countBeforeEdit.FailureCountsForParallelPinInScanTemplateRow.Count == countAfterEdit.FailureCountsForParallelPinInScanTemplateRow.Count, "These should always be the same size.");

                        // This chunk adjusts the failure counts for the scan items that share the scan template row.
                        var templateIndex = 0;
                        // Each scan item sharing the template row gets its own delta. For example,
                        // before counts [1, 0] and after counts [0, 0] subtract one failure from
                        // the first scan item only.
                        foreach (var foundscanIndex in scanBurstResultsInfo.ScanIndicesWithBurstResults)
                        {
                            var adjustment = countAfterEdit.FailureCountsForParallelPinInScanTemplateRow[templateIndex] - countBeforeEdit.FailureCountsForParallelPinInScanTemplateRow[templateIndex];
                            AdjustPinFailureCount(pinStateLocation.WithNewScanIndex(foundscanIndex), adjustment);
                            ++templateIndex;
                        }

                        Log.Assert(templateIndex == countBeforeEdit.FailureCountsForParallelPinInScanTemplateRow.Count, "The number of scan items with HRAM results should match the number of failure counts we have.");
                    }
                    else
                    {
                        Log.Assert(false, "We shouldn't have gotten here if there was no HRAM results for scan items because countBeforeEdit and countAfterEdit should be null in that case.");
                    }
                }
                else
                {
                    // For a normal location the delta is simply after minus before, with 0 to 1
                    // burst result failures per result.
                    var adjustment = countAfterEdit.FailureCount - countBeforeEdit.FailureCount;
                    AdjustPinFailureCount(pinStateLocation, adjustment);
                }
            }
        }

        /// <summary>
        /// Calculates and sets the failure counts for a specific vector item after pins in the vector item are changed.
        /// </summary>
        private void AdjustPinItemFailureCounts(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, PinFailureCountInfo[] countsBeforeEdit, PinFailureCountInfo[] countsAfterEdit)
        {
            int currentPinIndex = PinItems[pinItemIndex].StartIndex;
            int totalPinCount = PinItems[pinItemIndex].GetTotalPinCount();

            // Adjust the failure count of each pin in the pin item by the difference between the counts after and before the edit.
            for (int pinItemPin = 0; pinItemPin < totalPinCount; ++pinItemPin)
            {
                var countBeforeEdit = countsBeforeEdit[pinItemPin];
                var countAfterEdit = countsAfterEdit[pinItemPin];
                AdjustPinFailureCount(new PinStateLocation(vectorIndex, scanIndex, edgeXIndex, currentPinIndex + pinItemPin), countBeforeEdit, countAfterEdit);
            }
        }

        /// <summary>
        /// This holds per-pin, per-edge failure counts for the template row of one scan vector,
        /// plus the scan indices that have HRAM results.
        /// </summary>
        private class ScanVectorBurstResultsInfo
        {
            private readonly int[,] _pinIndexToFailureCount;
            private readonly HashSet<int> _scanIndicesWithBurstResults = new HashSet<int>();

            public ScanVectorBurstResultsInfo(int pinCount, int edgeMultiplier)
            {
                _pinIndexToFailureCount = new int[pinCount, edgeMultiplier];
            }

            /// <summary>
            /// Returns true if the scan index wasn't already added.
            /// </summary>
            public bool AddScanIndexWithBurstResult(int scanIndex)
            {
                // Duplicates are ignored, so each scan index appears once however many results it
                // has.
                return _scanIndicesWithBurstResults.Add(scanIndex);
            }

            public IEnumerable<int> ScanIndicesWithBurstResults => _scanIndicesWithBurstResults;

            public bool HasFailedPin(int pinIndex, int edgeXIndex)
            {
                return _pinIndexToFailureCount[pinIndex, edgeXIndex] > 0;
            }

            public void AdjustPinFailureCountForTemplate(int pinIndex, int edgeXIndex, int adjustment)
            {
                _pinIndexToFailureCount[pinIndex, edgeXIndex] += adjustment;
            }
        }

        /// <summary>
        /// Returns true if any pin of the specified pin item fails in any HRAM result at the specified location.
        /// </summary>
        public bool GetHasPinItemPinStateFailure(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
        {
            if (HasHRAMInfo)
            {
                var burstResultIndices = GetVectorBurstResults(vectorIndex, scanIndex);
                if (burstResultIndices != null)
                {
                    var pinItem = PinItems[pinItemIndex];
                    var totalPinCount = pinItem.GetTotalPinCount();
                    foreach (var burstResultIndex in burstResultIndices)
                    {
                        for (int pinItemPin = 0; pinItemPin < totalPinCount; pinItemPin++)
                        {
                            if (IsPinStateFailure(_overlayedBurstResult, burstResultIndex, new PinStateLocation(vectorIndex, scanIndex, edgeXIndex, pinItem.StartIndex + pinItemPin)))
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    ScanVectorBurstResultsInfo scanBurstResultsInfo;
                    // A template row has no results of its own. Failures there come from the
                    // template counts that its scan items built up.
                    if (scanIndex == -1 && _scanVectorToBurstResultsInfo.TryGetValue(vectorIndex, out scanBurstResultsInfo))
                    {
                        var pinItem = PinItems[pinItemIndex];
                        var totalPinCount = pinItem.GetTotalPinCount();
                        for (int pinItemPin = 0; pinItemPin < totalPinCount; pinItemPin++)
                        {
                            var pinIndex = pinItem.StartIndex + pinItemPin;
                            if (scanBurstResultsInfo.HasFailedPin(pinIndex, edgeXIndex))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if the pin state at the specified location fails in any HRAM result.
        /// </summary>
        public bool GetHasPinStateFailure(PinStateLocation pinStateLocation)
        {
            if (HasHRAMInfo)
            {
                var burstResultIndices = GetVectorBurstResults(pinStateLocation.VectorIndex, pinStateLocation.ScanIndex);
                if (burstResultIndices != null)
                {
                    // A failure in any one burst result at this location counts.
                    return burstResultIndices.Any(burstResultIndex => IsPinStateFailure(_overlayedBurstResult, burstResultIndex, pinStateLocation));
                }

                ScanVectorBurstResultsInfo scanBurstResultsInfo;
                if (pinStateLocation.ScanIndex == -1 && _scanVectorToBurstResultsInfo.TryGetValue(pinStateLocation.VectorIndex, out scanBurstResultsInfo))
                {
                    return scanBurstResultsInfo.HasFailedPin(pinStateLocation.PinIndex, pinStateLocation.EdgeXIndex);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if the pin state at the specified location fails in any HRAM result, and fills actualValuesForLearning with the actual values of all HRAM results.
        /// </summary>
        private bool GetHasPinStateFailure(PinStateLocation pinStateLocation, List<PinState> actualValuesForLearning)
        {
            actualValuesForLearning.Clear();
            bool hasFailure = false;
            var burstResultIndices = GetVectorBurstResults(pinStateLocation.VectorIndex, pinStateLocation.ScanIndex);
            if (burstResultIndices != null)
            {
                foreach (var burstResultIndex in burstResultIndices)
                {
                    PinState actual;
                    if (IsPinStateFailure(_overlayedBurstResult, burstResultIndex, pinStateLocation, out actual))
                    {
                        hasFailure = true;
                    }
                    // The actual value is collected whether or not this result failed.
                    actualValuesForLearning.Add(actual);
                }
            }

            return hasFailure;
        }

        /// <summary>
        /// Returns true if any pin of the specified pin item fails in the specified HRAM result at the specified location.
        /// </summary>
        public bool GetHasPinItemPinStateFailure(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, int hramResultIndex)
        {
            var burstResultIndices = GetVectorBurstResults(vectorIndex, scanIndex);
            if (burstResultIndices != null)
            {
                var pinItem = PinItems[pinItemIndex];
                var totalPinCount = pinItem.GetTotalPinCount();
                // hramResultIndex must be below GetNumHRAMResults for this location.
                var burstResultIndex = burstResultIndices[hramResultIndex];
                for (int pinItemPin = 0; pinItemPin < totalPinCount; pinItemPin++)
                {
                    if (IsPinStateFailure(_overlayedBurstResult, burstResultIndex, new PinStateLocation(vectorIndex, scanIndex, edgeXIndex, pinItem.StartIndex + pinItemPin)))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if the pin state at the specified location fails in the specified HRAM result.
        /// </summary>
        public bool GetHasPinStateFailure(PinStateLocation pinStateLocation, int hramResultIndex)
        {
            var burstResultIndices = GetVectorBurstResults(pinStateLocation.VectorIndex, pinStateLocation.ScanIndex);
            if (burstResultIndices != null)
            {
                var burstResultIndex = burstResultIndices[hramResultIndex];
                return IsPinStateFailure(_overlayedBurstResult, burstResultIndex, pinStateLocation);
            }

            return false;
        }

        /// <summary>
        /// Returns true if the pin state at the specified location is a compare whose pin had masked compares in the overlayed burst.
        /// </summary>
        public bool HasMaskedComparesInLastBurst(PinStateLocation pinStateLocation)
        {
            // A pin state is reported only if a compare is expected there and the overlaid burst
            // masked compares on that pin.
            return _overlayedBurstResult != null
                && PinStateConverter.IsComparePinState(_pinData.GetPinState(pinStateLocation), false)
                && _overlayedBurstResult.ComparesMaskedOnPin(_pinData.GetPinName(pinStateLocation.PinIndex));
        }

        /// <summary>
        /// Returns true if the specified vector item has failures.
        /// </summary>
        public bool GetVectorHasFailure(int vectorIndex, int scanIndex)
        {
            // A key is only present while its count is above zero, so presence alone means
            // failures.
            return _vectorToBurstResultIndices != null && _numFailuresPerVector.ContainsKey(new VectorIndexAndScanIndex(vectorIndex, scanIndex));
        }

        /// <summary>
        /// Returns true if the specified vector item has HRAM results (for a scan summary row, if any of its scan items has).
        /// </summary>
        public bool GetVectorHasHRAMResult(int vectorIndex, int scanIndex)
        {
            // A summary row counts as having results when any of its scan items has one.
            return VectorHasBurstResults(vectorIndex, scanIndex)
                || (scanIndex == -1 && _scanVectorToBurstResultsInfo != null && _scanVectorToBurstResultsInfo.ContainsKey(vectorIndex));
        }

        /// <summary>
        /// Moves the specified location to the next failing pin state. Returns false if there is none.
        /// </summary>
        public bool FindNextPinStateFailure(ref int vectorIndex, ref int scanIndex, ref int pinIndex, ref int edgeXIndex)
        {
            // Without an overlay nothing is found. Searches use the sorted failure list to move
            // between failing items.
            return _vectorToBurstResultIndices != null
                && BurstResult.FindNextPinStateFailure(ref vectorIndex, ref scanIndex, ref pinIndex, ref edgeXIndex, this, _numFailuresPerVector, _vectorIndicesWithFailuresInSortedOrder);
        }

        /// <summary>
        /// Moves the specified location to the previous failing pin state. Returns false if there is none.
        /// </summary>
        public bool FindPreviousPinStateFailure(ref int vectorIndex, ref int scanIndex, ref int pinIndex, ref int edgeXIndex)
        {
            return _vectorToBurstResultIndices != null
                && BurstResult.FindPreviousPinStateFailure(ref vectorIndex, ref scanIndex, ref pinIndex, ref edgeXIndex, this, _numFailuresPerVector, _vectorIndicesWithFailuresInSortedOrder);
        }

        /// <summary>
        /// Gets whether the overlayed HRAM results have failures.
        /// </summary>
        public bool HasFailures => _vectorToBurstResultIndices != null && _numFailuresPerVector.Count > 0;

        /// <summary>
        /// Gets whether HRAM results are overlayed on the pattern.
        /// </summary>
        public bool HasHRAMInfo => _vectorToBurstResultIndices != null && _vectorToBurstResultIndices.Count > 0;

        /// <summary>
        /// Returns the number of HRAM results for the specified vector item.
        /// </summary>
        public int GetNumHRAMResults(int vectorIndex, int scanIndex)
        {
            var burstResultIndices = GetVectorBurstResults(vectorIndex, scanIndex);
            if (burstResultIndices != null)
            {
                return burstResultIndices.Count;
            }

            return 0;
        }

        /// <summary>
        /// For the specified pin item at the specified vector and scan item, returns 2 PinState arrays: the expected values from the HRAM results for the corresponding HRAM result,
        /// followed by the actual values from the HRAM result.
        /// If neither expected nor actual values are available, both arrays are returned null, and cycleNumber is -1.
        /// This method can only be called when both the vector and the scan item have burst results.
        /// </summary>
        public void GetHRAMPinItemPinStates(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, int hramResultIndex, out PinState[] expected, out PinState[] actual, out long cycleNumber)
        {
            expected = null;
            actual = null;
            cycleNumber = -1;
            var burstResultIndices = GetVectorBurstResults(vectorIndex, scanIndex);
            if (burstResultIndices != null)
            {
                var pinItem = PinItems[pinItemIndex];
                var totalPinCount = pinItem.GetTotalPinCount();
                expected = new PinState[totalPinCount];
                actual = new PinState[totalPinCount];
                // hramResultIndex must be below GetNumHRAMResults. The outputs stay null with
                // cycle -1 only when the location has no results.
                var burstResultIndex = burstResultIndices[hramResultIndex];
                cycleNumber = _overlayedBurstResult.GetBurstResultCycleNumber(burstResultIndex);
                for (int pinItemPin = 0; pinItemPin < totalPinCount; pinItemPin++)
                {
                    var pinName = pinItem.GetPinName(pinItemPin);
                    expected[pinItemPin] = _overlayedBurstResult.GetExpectedHRAMPinStateForPin(burstResultIndex, pinName, edgeXIndex);
                    actual[pinItemPin] = _overlayedBurstResult.GetActualHRAMPinStateForPin(burstResultIndex, pinName, edgeXIndex);
                }
            }
        }

        /// <summary>
        /// For the specified pin state location, at the specified pin state location and HRAM result index, returns
        /// the expected and actual pin state values.
        /// If neither expected nor actual values are available, both pin states are returned Unknown, and cycleNumber is -1.
        /// This method can only be called when both the vector and the scan item have burst results.
        /// </summary>
        public void GetHRAMPinState(PinStateLocation pinStateLocation, int hramResultIndex, out PinState expected, out PinState actual, out long cycleNumber)
        {
            // Unknown states and cycle -1 are returned when the location has no burst results.
            expected = PinState.Unknown;
            actual = PinState.Unknown;
            cycleNumber = -1;
            var burstResultIndices = GetVectorBurstResults(pinStateLocation.VectorIndex, pinStateLocation.ScanIndex);
            if (burstResultIndices != null)
            {
                var burstResultIndex = burstResultIndices[hramResultIndex];
                cycleNumber = _overlayedBurstResult.GetBurstResultCycleNumber(burstResultIndex);
                var pinName = _pinData.GetPinName(pinStateLocation.PinIndex);
                expected = _overlayedBurstResult.GetExpectedHRAMPinStateForPin(burstResultIndex, pinName, pinStateLocation.EdgeXIndex);
                actual = _overlayedBurstResult.GetActualHRAMPinStateForPin(burstResultIndex, pinName, pinStateLocation.EdgeXIndex);
            }
        }

        /// <summary>
        /// Returns true if the pin state can't be modified because the failure actually occurred on an HRAM record from a different pattern document (which can only happen with an HRAM Set.)
        /// Currently this always returns false.
        /// </summary>
        public bool GetVectorHRAMResultDoesNotHavePatternData(int vectorIndex)
        {
            return false;
        }

        /// <summary>
        /// Calls the pin data class and fills pinItemEdgeX array with the corresponding edgeX value for the time set of the specified vector
        /// along with a boolean to indicate whether any edge X locations are different in the pin item.
        /// </summary>
        public void GetEdgeX(int vectorIndex, int pinItemIndex, ref int[] pinItemEdgeX, out bool isDifferent)
        {
            _pinData.GetEdgeX(vectorIndex, pinItemIndex, ref pinItemEdgeX, out isDifferent);
        }

        /// <summary>
        /// Converts the specified row index (a zero-based index of the vector or scan item in the pattern starting at the first vector) to its vector based
        /// indices.
        /// </summary>
        /// <param name="rowIndex">Row index to convert</param>
        /// <param name="vectorIndex">the vector index for the row</param>
        /// <param name="scanIndex">The scan index in the vector. Returns -1 if row is not part of a scan vector</param>
        /// <param name="edgeXIndex">the edgeX index for the row.</param>
        public void GetVectorBasedIndices(int rowIndex, out int vectorIndex, out int scanIndex, out int edgeXIndex)
        {
            _pinData.GetVectorBasedIndices(rowIndex, out vectorIndex, out scanIndex, out edgeXIndex);
        }

        ///<summary>
        /// Given the vector item index, returns the vector index and scan index for that vector item.
        ///</summary>
        public void GetVectorBasedIndicesForVectorItemIndex(int vectorItemIndex, out int vectorIndex, out int scanIndex)
        {
            _pinData.GetVectorBasedIndicesForVectorItemIndex(vectorItemIndex, out vectorIndex, out scanIndex);
        }

        /// <summary>
        /// Returns the row index corresponding to the provided indices.
        /// </summary>
        public int GetRowIndex(int vectorIndex, int scanIndex, int edgeXIndex)
        {
            return _pinData.GetRowIndex(vectorIndex, scanIndex, edgeXIndex);
        }

        /// <summary>
        /// Gets the pin state index (the edgeX column index) for compiling a vector.
        /// </summary>
        /// <param name="vectorIndex">Vector for which the edgeX index is required.</param>
        /// <param name="scanIndex">The scan index in the vector. Must be one of the scan items in this vector.</param>
        /// <param name="edgeXIndex">The index of the desired edgeX in the vector. This also serves to retrieve the corresponding row index, which can be used to get the pin state.</param>
        public int GetPinStateIndexForCompiling(int vectorIndex, int scanIndex, int edgeXIndex)
        {
            return _pinData.GetPinStateIndex(vectorIndex, scanIndex, edgeXIndex);
        }

        /// <summary>
        /// Returns the vector item index for the specified vector and scan index into the vector. Vector item indices include both non-
        /// scan vectors and scan items (i.e. non-scan vectors have one vector item, and scan vectors with 5 scan items have 5 vector items.)
        /// Use ScanIndex == -1 for the scan summary row of a scan vector.
        /// </summary>
        /// <param name="vectorIndex">Index of the vector</param>
        /// <param name="scanIndex">The scan item (or -1 for a scan summary).</param>
        /// <returns>The vector item index corresponding to the specified vector index and scan index.</returns>
        public int GetVectorItemIndex(int vectorIndex, int scanIndex)
        {
            return _pinData.GetVectorItemIndex(vectorIndex, scanIndex);
        }
        #endregion

        /// <summary>
        /// Gets the set of source waveforms that are used in this pattern.
        /// </summary>
        public HashSet<string> GetSourceWaveformNamesUsedInPattern()
        {
            return _vectors.ReferencedSourceWaveforms.ToHashSet();
        }

        /// <summary>
        /// Gets the set of capture waveforms that are used in this pattern.
        /// </summary>
        public HashSet<string> GetCaptureWaveformNamesUsedInPattern()
        {
            return _vectors.ReferencedCaptureWaveforms.ToHashSet();
        }

        /// <summary>
        /// Gets the time set reference name for the specified vector.
        /// </summary>
        public string GetVectorTimeSet(int vectorIndex)
        {
            var reference = _vectors.GetTimeSetReference(vectorIndex);
            // A vector without a time set reference reports the dash time set name rather than
            // null.
            return reference != null ? reference.Name : VectorDataList.DashTimeSetName;
        }

        /// <summary>
        /// Sets the time set reference name for the specified vector.
        /// </summary>
        public void SetVectorTimeSet(int vectorIndex, string name)
        {
            string previousValue = null;
            if (!_disableTransactionEnlisting)
            {
                previousValue = GetVectorTimeSet(vectorIndex);
            }

            _vectors.SetTimeSet(vectorIndex, name);

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ChangeVectorTimeSetTransaction_DummyProperty", vectorIndex, vectorIndex,
                    (_, reason) =>
                    {
                        using (new PatternTransactionEnlistingDisabler(this))
                        {
                            if (reason == TransactionItemCallbackReason.UndoLastChange)
                                SetVectorTimeSet(vectorIndex, previousValue);
                            else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                SetVectorTimeSet(vectorIndex, name);
                        }
                    });

                // The current HRAM info may no longer be valid after this transaction occurs, even if it is undone or redone (_vectorToBurstResultIndices is based on vector key).
                InvalidateHRAMInfo();
            }
        }

        /// <summary>
        /// Returns the length of the longest time set reference name.
        /// </summary>
        public int GetLargestVectorTimeSetLength()
        {
            // The width is never below 1, even when the pattern uses no time sets.
            var result = 1;
            foreach (var timeSet in TimeSets)
            {
                result = Math.Max(result, timeSet.Length);
            }

            return result;
        }

        /// <summary>
        /// Gets the comment for the vector at the given vector index and edgeXIndex.
        /// </summary>
        public string GetVectorComment(int vectorIndex, int edgeXIndex)
        {
            // Missing comments read as empty strings, but undo in SetVectorComment stores the raw
            // value, which may be null.
            return _vectors.GetComment(vectorIndex, edgeXIndex) ?? string.Empty;
        }

        /// <summary>
        /// Sets the comment for the vector at the given vectorIndex and edgeIndex to the comment specified
        /// </summary>
        public void SetVectorComment(int vectorIndex, int edgeXIndex, string comment)
        {
            string previousValue = null;
            if (!_disableTransactionEnlisting)
            {
                previousValue = _vectors.GetComment(vectorIndex, edgeXIndex);
            }

            _vectors.SetComment(vectorIndex, edgeXIndex, comment);

            if (!_disableTransactionEnlisting)
            {
                TransactionRecruiter.EnlistNonPersistedElementChange(this, "ChangeVectorCommentTransaction_DummyProperty", vectorIndex, vectorIndex,
                    (_, reason) =>
                    {
                        using (new PatternTransactionEnlistingDisabler(this))
                        {
                            if (reason == TransactionItemCallbackReason.UndoLastChange)
                                SetVectorComment(vectorIndex, edgeXIndex, previousValue);
                            else if (reason == TransactionItemCallbackReason.RedoLastChange)
                                SetVectorComment(vectorIndex, edgeXIndex, comment);
                        }
                    });
            }
        }

        #region Transaction Implementation
        /// <summary>
        /// When called sets a marker field indicating that the current HRAM info may no longer be valid after this transaction occurs, which means we have to throw out the current HRAM info the next time somebody wants to use it.
        /// Also takes care of making the change undoable/redoable so that if an undo/redo occurs the HRAM info is once again assumed invalid.
        /// HRAM info is only considered invalid until it has been overlayed once, so this can be safely called multiple times without having an effect on the speed, so that
        /// code is not correctness critical if it misses adding a call to this method anywhere, since it is not going to be creating explicit undo/redo steps to deal with that situation.
        /// </summary>
        private void InvalidateHRAMInfo()
        {
            // With enlisting disabled the marker is never replaced. This is the case inside
            // undo/redo callbacks and during file loading, so those operations don't invalidate
            // HRAM info themselves.
            if (!_disableTransactionEnlisting)
            {
                // The marker is replaced only while it still equals the one recorded at the last
                // save. Repeated edits before the next save therefore create one undo item, not
                // one per edit.
                if (!HRAMInfoInvalidated) // its really not necessary to do this more than once, primarily this is just to create fewer undo items so we don't have double undos.
                {
                    var oldValue = _hramInfoInvalidatedMarkerObject;
                    // A fresh object differs by reference from every earlier marker, so both
                    // HRAMInfoInvalidated and the overlay check in OverlayBurstResult see a
                    // change.
                    _hramInfoInvalidatedMarkerObject = new object();
                    // Undo puts the previous marker object back. If that was the marker recorded
                    // at save time, HRAMInfoInvalidated becomes false again.
                    TransactionRecruiter.EnlistPropertyItem(this, "HRAMInfoInvalidated", oldValue, _hramInfoInvalidatedMarkerObject, (x, reason) => _hramInfoInvalidatedMarkerObject = x, TransactionHints.Semantic);
                }
            }
        }

        #endregion

        protected override void OnFirstAttach()
        {
            base.OnFirstAttach();
            // Background edits are turned off once the definition is first attached.
            TransactionManager.BackgroundEditsAllowed = false;
        }
    }
}
