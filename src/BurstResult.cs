/*
 * Holds the outcome of one digital pattern burst as a read-only pattern view. Two parallel
 * VectorPinData stores keep the expected and actual pin states, and a list of BurstCycleResult
 * entries supplies per-vector cycle numbers, labels, opcodes, time sets and pattern info.
 * UpdateWithNewHRAMResults rebuilds everything from scratch: it takes pin items from the first
 * matching loaded pattern, fills both stores row by row and records which vectors have failures.
 * UpdateForNewlyLoadedPatternIfNeeded later merges patterns that were still loading. Failure
 * checks all go through IsPinStateFailure, the find-next and find-previous searches walk a sorted
 * failure list, and most editing members of the pattern interface throw NotSupportedException.
 */
namespace NationalInstruments.PatternBasedDigital.Model
{
#region Used Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Core;
using NationalInstruments.DynamicProperties;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;
using NationalInstruments.PatternBasedDigital.Model.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using System.Globalization;
using System.IO;
using System.Text;

#endregion
/// <summary>
/// BurstResult is a pattern used to show the results from a DigitalPatternInstrument burst.
/// </summary>
public class BurstResult : Content, IPatternTransactional
{
    // Storage for actual (DUT-produced) pin data and expected (user) pin data resulting from the last burst.
    private readonly VectorPinData _actualPinData = new VectorPinData();
    /// <summary>
    /// Pin items and vectors are appended to both stores together, so a pin index or vector index
    /// means the same thing in each; the read-only geometry queries of this class are answered from
    /// this expected store.
    /// </summary>
    private readonly VectorPinData _expectedPinData = new VectorPinData();

    /// <summary>
    /// One entry per vector, added in the same loop pass that appends the vector to both stores, so
    /// a vector index also indexes this list; it supplies cycle, vector and scan numbers, labels,
    /// opcodes, time sets, comments and the match-opcode flag.
    /// </summary>
    private readonly List<BurstCycleResult> _burstResults = new List<BurstCycleResult>();
    
    // (vectorIndex, scanIndex) -> (failureCount) for the latest HRAM results that have just been added
    private readonly SortedDictionary<VectorIndexAndScanIndex, int> _numFailuresPerVector = new SortedDictionary<VectorIndexAndScanIndex, int>();

    // list of (vectorIndex, scanIndex) for the latest HRAM results that have just been added, parallel to _numFailuresPerVector
    private readonly List<VectorIndexAndScanIndex> _vectorIndicesWithFailuresInSortedOrder = new List<VectorIndexAndScanIndex>();

    // Pattern info from where each BSF vector comes from
    private readonly Dictionary<string, PatternInfo> _patternInfoFromPatternName = new Dictionary<string, PatternInfo>();

    // Tracks which pattern vectors still have not been merged with result data due to missing pattern data
    private readonly Dictionary<string, PatternInfo> _patternsWithResultMergeStillPendingByPatternName = new Dictionary<string, PatternInfo>();

    /// <summary>
    /// Stays DateTime.MinValue until UpdateWithNewHRAMResults sets it, and Clear puts it back to
    /// that value.
    /// </summary>
    private DateTime _burstCompleteTime = DateTime.MinValue;

    /// <summary>
    /// Pins named here never fail: ComparesMaskedOnPin passes membership to IsPinStateFailure,
    /// which then reports no failure for any states. Each update replaces it with a copy of the
    /// caller's set, so later changes to that set do not reach it.
    /// </summary>
    private HashSet<string> _maskedPinNames = new HashSet<string>();

    #region IPatternTransactional

    /// <summary>
    /// Element name and namespace feed both XmlElementName and the parser factory registration
    /// below, so they must stay in step.
    /// </summary>
    private const string ElementName = "BurstResult";
    public const string NamespaceName = "http://www.ni.com/PatternBasedDigital";

    /// <summary />
    public override bool DoNotGenerateThisElement(ElementGenerationOptions options)
    {
        // Returning true for every option asks the element generator to skip this element, so a
        // burst result produces no XML of its own.
        return true;
    }

    public override XName XmlElementName => XName.Get(ElementName, NamespaceName);

    /// <summary>
    /// Registered as the XML parser factory for this element name. Without a host the object is
    /// constructed directly, otherwise the host creates it, and Init runs in both cases before it
    /// is returned.
    /// </summary>
    [XmlParserFactoryMethod(ElementName, NamespaceName)]
    public static new BurstResult Create(IElementCreateInfo elementCreateInfo)
    {
        var burstResult = elementCreateInfo.Host == null
            ? new BurstResult()
            : elementCreateInfo.Host.CreateInstance<BurstResult>();
        burstResult.Init(elementCreateInfo);
        return burstResult;
    }

    /// <summary>
    /// clear all content include stored result, list of pattern info etc.. 
    /// </summary>
    private void Clear()
    {
        // Resets both pin-data stores, the failure bookkeeping, pattern tracking, flags,
        // completion time and time-set width, so UpdateWithNewHRAMResults always starts from an
        // empty result instead of layering on the previous burst.
        _actualPinData.Clear();
        _expectedPinData.Clear();
        HasScanCycles = false;
        _burstResults.Clear();
        _numFailuresPerVector.Clear();
        _vectorIndicesWithFailuresInSortedOrder.Clear();
        _largestVectorTimeSetLength = 0;
        _patternInfoFromPatternName.Clear();
        _patternsWithResultMergeStillPendingByPatternName.Clear();
        Passed = false;
        Aborted = false;
        TotalFailureCount = 0;
        _burstCompleteTime = DateTime.MinValue;
        _maskedPinNames.Clear();
    }

    /// <summary>
    /// Editing members of the pattern interface throw NotSupportedException here; a burst result
    /// changes only through the HRAM update methods and SetPinItemPinGroupFormat.
    /// </summary>
    public IDisposable DisableTransactions()
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Lets pattern-level code reach the Element API, which for this class is the object itself.
    /// </summary>
    public Element Element
    {
        get { return this; }
    }

    public string LoadedFilePath
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    public bool IsDirty
    {
        get { throw new NotSupportedException(); }
    }

    public DateTime LastWriteTimeUtc
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    public string PatternName
    {
        get { throw new NotSupportedException(); }
        set { throw new NotSupportedException(); }
    }

    public bool IsKeepAlivePattern
    {
        get { throw new NotSupportedException(); }
        set { throw new NotSupportedException(); }
    }

    /// <summary>
    /// Pin and vector queries are answered from the expected store, which was built with the same
    /// pin items and vectors as the actual store.
    /// </summary>
    public bool HasScanVector => _expectedPinData.ScanVectorCount > 0;

    public int MaxEdgeMultiplierUsed => _expectedPinData.MaxEdgeMultiplierUsed;

    public IList<string> HeaderComments
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    public void GetMinimumCompatibleVersions(out UInt32 minDriverVersion, out UInt32 minEditorVersion, out UInt32 downgradeWarningOnSaveVersion)
    {
        throw new NotSupportedException();
    }

    public IVersionDeclaration Version
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    public uint? DowngradeWarningOnSaveVersion
    {
        get
        {
            throw new NotSupportedException();
        }
        set
        {
            throw new NotSupportedException();
        }
    }

    public IDeclaration Exports
    {
        get { throw new NotSupportedException(); }
    }

    public HashSet<string> CalculateImports()
    {
        throw new NotSupportedException();
    }

    public HashSet<string> CalculateReferencedLocalLabels()
    {
        throw new NotSupportedException();
    }

    public IEnumerable<string> TimeSets
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// After an update the expected store holds one vector per burst cycle result, with one edge
    /// per DUT cycle.
    /// </summary>
    public int VectorCount => _expectedPinData.VectorCount;
    public int VectorItemCount => _expectedPinData.VectorItemCount;
    public int RowCount => _expectedPinData.RowCount;

    public int GetVectorScanCount(int vectorIndex)
    {
        return _expectedPinData.GetVectorScanCount(vectorIndex);
    }

    /// <summary>
    /// Set during UpdateWithNewHRAMResults once any burst cycle result has a scan cycle number of
    /// zero or more; Clear resets it to false.
    /// </summary>
    public bool HasScanCycles {get; private set;}

    public bool IsScanVector(int vectorIndex)
    {
        return _expectedPinData.IsScanVector(vectorIndex);
    }

    public bool IsScanPin(int pinIndex)
    {
        return _expectedPinData.IsScanPin(pinIndex);
    }

    public PinType GetPinType(int pinIndex)
    {
        return _expectedPinData.GetPinType(pinIndex);
    }

    public IEnumerable<int> GetPinIndicesOfType(PinType pinType)
    {
        return _expectedPinData.GetPinIndicesOfType(pinType);
    }

    public ICollection<string> VectorLabels
    {
        get
        {
            throw new NotSupportedException();
        }
    }

    public int AppendNewVector()
    {
        throw new NotSupportedException();
    }

   /// <summary>
    /// This adds a scan item to a scan vector. vectorIndex is the index of the main vector.
    /// This does set all the scan pins to the same states as the X item for that vector,
    /// but to be subsequently usable, each scan item needs to have its pin states changed
    /// (using PinGroup data or multiple calls to SetScanPinStatesForFileLoading).
    /// </summary>
    /// <param name="vectorIndex"></param>
    public void AppendVectorScanItem(int vectorIndex)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// This adds multiple scan items to a scan vector using AppendVectorScanItem.
    /// </summary>
    /// <param name="vectorIndex"></param>
    public void AppendVectorScanItems(int vectorIndex, int count)
    {
        throw new NotSupportedException();
    }

   /// <summary>
    /// This only allows usage when compiling, to allow compilation to add vectors while setting a global edge multiplier.
    /// Of course, that displayEdgeMultiplier will be ignored for pins that have pin item local format edits.
    /// </summary>
    /// <param name="displayEdgeMultiplier"></param>
    /// <returns></returns>
    public int AppendNewVectorForCompiling(int displayEdgeMultiplier)
    {
        throw new NotSupportedException();
    }

  /// <summary>
    /// Directly sets the pin states of a vector. Does not append or insert any vectors. Initial vectors pin states can be
    /// initially set by this method.
    /// </summary>
    /// <param name="vectorIndex"></param>
    /// <param name="scanIndex"></param>
    /// <param name="edgeXIndex"></param>
    /// <param name="pinIndex"></param>
    /// <param name="effectiveEdgeMultiplierForPin"></param>
    /// <param name="pinStates"></param>
    public void SetScanPinStatesForCompiling(int vectorIndex, ref int scanIndex, ref int edgeXIndex, int pinIndex,
        int effectiveEdgeMultiplierForPin, string pinStates)
    {
        throw new NotSupportedException();
    }

    public void InsertNewVectors(int vectorIndex, int count, bool baseInitialPinStatesAndDisplayEdgeMultiplierOnPreviousVector = true)
    {
        throw new NotSupportedException();
    }

    public void AppendClosingVector()
    {
        throw new NotSupportedException();
    }

    public void InsertVectorScanItems(int vectorIndex, int scanIndex, int count)
    {
        throw new NotSupportedException();
    }

    public void InsertNewVectorForFileLoading(int vectorIndex, PinState[,] pinStates, int displayEdgeMultiplier)
    {
       throw new NotSupportedException();
    }

    /// <summary />
    public void SetScanItemPinStatesForFileLoading(int vectorIndex, int scanCount, List<AutoCompressedList<PinState>> scanPinData)
    {
        throw new NotSupportedException();
    }

    public void DeleteVector(int vectorIndex)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// This deletes vectors starting with (and including) vectorIndex and going through vectorIndex + count. vectorIndex is the main vector index, not the scan cycle index.
    /// </summary>
    /// <param name="vectorIndex"></param>
    /// <param name="count"></param>
    public void DeleteVectors(int vectorIndex, int count)
    {
        throw new NotSupportedException();
    }

    public void DeleteVectorScanItems(int vectorIndex, int scanIndex, int count)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Pin items come from the first matching loaded pattern, followed by any HRAM pin names that
    /// pattern did not already use.
    /// </summary>
    public IReadOnlyList<PinItem> PinItems
    {
        get { return _expectedPinData.PinItems; }
     }

    /// <summary>
    /// This switches the format of an existing pin item. The actual pin states are
    /// not changed, but the editor view of the pin item states will change. Defaults
    /// to pattern level format.
    /// </summary>
    /// <param name="pinItemIndex"></param>
    public void SetPinItemPinGroupFormat(int pinItemIndex, PinGroupFormat newValue)
    {
        // The old format is captured before the change so the undo callback can restore it.
        PinGroupFormat oldValue = _expectedPinData.PinItems[pinItemIndex].Format;
        _expectedPinData.SetPinItemPinGroupFormat(pinItemIndex, newValue);
        // Enlisted as a non-persisted change: undo and redo reapply the old or new format on the
        // expected store, and other callback reasons do nothing. The actual store keeps whatever
        // format it had.
        this.TransactionRecruiter.EnlistNonPersistedElementChange(this, "ChangePinGroupFormatTransaction_DummyProperty", pinItemIndex,
                pinItemIndex,
                (_, reason) =>
                {
                    if (reason == TransactionItemCallbackReason.Undo)
                    {
                        // Undone
                        _expectedPinData.SetPinItemPinGroupFormat(pinItemIndex, oldValue);
                    }
                    else if (reason == TransactionItemCallbackReason.Redo)
                    {
                        _expectedPinData.SetPinItemPinGroupFormat(pinItemIndex, newValue);
                    }
                },
                TransactionHints.Semantic);
    }

    public PinItem AppendNewPinItem(string name, PinGroupFormat format, IEnumerable<string> pinGroupPinItems = null,
        IEnumerable<PinType> pinTypes = null)
    {
        throw new NotSupportedException();
    }

    public PinItem InsertNewPinItem(string name, int pinItemIndex, PinGroupFormat format = PinGroupFormat.Binary,
        IEnumerable<string> pinGroupPinItems = null, IEnumerable<PinType> pinTypes = null)
    {
        throw new NotSupportedException();
    }

    public void RemovePinItem(int pinItemIndex)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// This moves the PinItems at the specified locations by the specified offset. If
    /// the offset makes the PinItems move outside the boundaries of the PinItem list
    /// then nothing is done.
    /// </summary>
    /// <param name="pinItemIndices"></param>
    /// <param name="offset"></param>
    public void MovePinItems(int[] pinItemIndices, int offset)
    {
        throw new NotSupportedException();
    }

    public void UpdatePinGroupPins(Dictionary<string, string[]> updatedPinGroups, out List<string> updatedPinItems)
    {
        throw new NotSupportedException();
    }

    public void ConvertPinsToType(IEnumerable<Tuple<int, PinType>> pinIndicesAndTypes)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Returns the number of individual pins (i.e. the sum of the pins in the embedded pin groups).
    /// </summary>
    public UInt16 PinCount => _expectedPinData.PinCount;

    public bool TryGetPinIndexFromPinName(string pinName, out int pinIndex)
    {
        return _expectedPinData.TryGetPinIndexFromPinName(pinName, out pinIndex);
    }

    public int GetPinIndexFromPinName(string pinName)
    {
        int pinIndex;
        // Unlike TryGetPinIndexFromPinName, an unknown name raises ArgumentException carrying the
        // localized message with the pin name.
        if (!_expectedPinData.TryGetPinIndexFromPinName(pinName, out pinIndex))
        {
            throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, LocalizedStrings.PinDoesNotExistInPattern, pinName));
        }
        return pinIndex;
    }

    public int GetContainingPinItemIndexOfPin(int pinIndex)
    {
        return _expectedPinData.GetContainingPinItemIndexOfPin(pinIndex);
    }

    /// <summary>
    /// Pin names are not stored individually and this has to be calculated.
    /// </summary>
    /// <param name="pinIndex"></param>
    /// <returns></returns>
    public string GetPinName(int pinIndex)
    {
        return _expectedPinData.GetPinName(pinIndex);
    }

    public PerPinData GetPerPinData(int pinIndex)
    {
        return _expectedPinData.GetPerPinData(pinIndex);
    }

    public bool UsingPinOrPinGroup(string pinOrPinGroupName)
    {
        return _expectedPinData.UsingPinOrPinGroup(pinOrPinGroupName);
    }

    public void GetVectorPinStates(int vectorIndex, int scanIndex, int edgeXIndex, PinState[] pinStates)
    {
        _expectedPinData.GetVectorPinStates(vectorIndex, scanIndex, edgeXIndex, pinStates);
    }

    public int GetEffectiveEdgeMultiplierAtVectorAndPin(int vectorIndex, int pinIndex)
    {
        return _expectedPinData.GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex);
    }

    public int GetEffectiveEdgeMultiplierAtVector(int vectorIndex)
    {
        return _expectedPinData.GetEffectiveEdgeMultiplierAtVector(vectorIndex);
    }

    /// <summary />
    public int GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(int pinStateIndex, int pinIndex, int displayEdgeMultiplier)
    {
        return _expectedPinData.GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(pinStateIndex, pinIndex, displayEdgeMultiplier);
    }

    /// <summary>
    /// Returns the vector number reported by the burst; WriteToStream shows it as '?' when it is
    /// negative.
    /// </summary>
    public int GetVectorVectorNumber(int vectorIndex)
    {
        return _burstResults[vectorIndex].Vector;
    }

    public int GetVectorScanNumber(int vectorIndex, int scanIndex)
    {
        // Every vector of a burst result is stored flat with scan index -1, and the scan cycle
        // number is kept in the burst cycle result rather than in a scan row, so callers must pass
        // -1.
        Log.Assert(0, scanIndex == -1, "Vectors in BurstResult must be parallel.");
        return _burstResults[vectorIndex].ScanCycle;
    }

    public long[] GetVectorCycleNumbers(int vectorIndex, int scanIndex)
    {
        Log.Assert(0, scanIndex == -1, "Vectors in BurstResult must be parallel.");
        // A one-element array, because each flat vector corresponds to a single burst cycle.
        return new[] { _burstResults[vectorIndex].Cycle };
    }

    public string GetVectorCycleNumbersDisplayString(int vectorIndex, int scanIndex)
    {
        Log.Assert(0, scanIndex == -1, "Vectors in BurstResult must be parallel.");
        return _burstResults[vectorIndex].Cycle.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Indexed by burst result, which is the same as the vector index because both are appended in
    /// one loop pass.
    /// </summary>
    public long GetBurstResultCycleNumber(int burstResultIndex)
    {
        return _burstResults[burstResultIndex].Cycle;
    }

    /// <summary>
    /// Pattern name and file path come from the PatternInfo the burst reported, whether or not a
    /// loaded pattern matched it.
    /// </summary>
    public string GetVectorPatternName(int vectorIndex)
    {
        return _burstResults[vectorIndex].PatternInfo.PatternName;
    }

    public string GetVectorPatternFilePath(int vectorIndex)
    {
        return _burstResults[vectorIndex].PatternInfo.LoadedFilePath;
    }

    public string GetPinItemPinStatesAsString(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
    {
        return _expectedPinData.GetPinItemPinStatesAsString(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
    }

    public string GetScanPinStatesForScanItemsForReverseCompiling(int vectorIndex, int scanIndex, string pinName, int count)
    {
        throw new NotSupportedException();
    }

    public string GetPinItemPinStatesForReverseCompiling(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
    {
        throw new NotSupportedException();
    }

    public PinState[] GetPinItemPinStates(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
    {
        return _expectedPinData.GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
    }

    public void SetPinItemPinStatesFromString(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, string newValue,
           bool forCompiling = false)
    {
        throw new NotSupportedException();
    }

    public int GetLargestVectorFormattedPinItemLength(int pinItemIndex)
    {
        return _expectedPinData.GetLargestVectorFormattedPinItemLength(pinItemIndex);
    }

    public PinState GetPinState(PinStateLocation pinStateLocation)
    {
        return _expectedPinData.GetPinState(pinStateLocation);
    }

    public PinState GetPinStateUsingPinStateIndex(int pinStateIndex, int pinIndex)
    {
        return _expectedPinData.GetPinStateUsingPinStateIndex(pinStateIndex, pinIndex);
    }

    public string GetPinStateAsString(PinStateLocation pinStateLocation)
    {
        return _expectedPinData.GetPinStateAsString(pinStateLocation);
    }

    public void SetPinStateFromString(PinStateLocation pinStateLocation, string newValue)
    {
        throw new NotSupportedException();

    }

    /// <summary>
    /// Derives a new expected state from the actual states read at one location, or
    /// PinState.Unknown when no single answer exists. Unknown actuals are skipped; L, H and M must
    /// all agree, and any other actual state gives Unknown. The agreed state is then combined with
    /// the original expected state, and scan items are limited to what their pin type allows. An
    /// empty or all-Unknown sequence also yields Unknown.
    /// </summary>
    public static PinState LearnFromActualPinStates(PinState originalExpected, IEnumerable<PinState> actualPinStates, bool isScanItem, PinType pinType)
    {
        // we don't supporting learning under 'PreviousValue' and 'E' states
        if (originalExpected == PinState.PreviousValue || originalExpected == PinState.E)
        {
            return PinState.Unknown;
        }

        //only accumulate L, H except X for learning
        var newExpected = PinState.Unknown;
        // Example: actuals L, Unknown, L give L; actuals L, H return Unknown as soon as they
        // disagree; an actual V reaches the default case and returns Unknown.
        foreach (var actual in actualPinStates)
        {
            if (actual == PinState.Unknown)
            {
                continue;
            }
            switch (actual)
            {                
                case PinState.L:
                case PinState.H:
                    {
                        if (newExpected != PinState.Unknown && newExpected != actual)
                        {
                            return PinState.Unknown;
                        }
                        newExpected = actual;
                        break;
                    }
                case PinState.M:
                    {
                        if (newExpected != PinState.Unknown && newExpected != actual)
                        {
                            return PinState.Unknown;
                        }
                        newExpected = actual;
                        break;
                    }
                default:
                    {
                        return PinState.Unknown;
                    }
            }
        }


        // Keeps the kind of the original expected state: an original S with a learned L becomes J,
        // K with L becomes R, R with H becomes K, and J with H becomes S; any other original keeps
        // the plain L or H. For example, original S with actuals L, L gives J.
        switch (newExpected)
        {
            case PinState.L:
                {
                    switch (originalExpected)
                    {
                        case PinState.S:
                            {
                                newExpected = PinState.J;
                                break;
                            }
                        case PinState.K:
                            {
                                newExpected = PinState.R;
                                break;
                            }
                    }
                    break;
                }
            case PinState.H:
                {
                    switch (originalExpected)
                    {
                        case PinState.R:
                            {
                                newExpected = PinState.K;
                                break;
                            }
                        case PinState.J:
                            {
                                newExpected = PinState.S;
                                break;
                            }
                    }
                    break;
                }
            // A learned M is rejected for the two pattern-value-masked originals; any other
            // original keeps M.
            case PinState.M:
                {
                    switch (originalExpected)
                    {
                        case PinState.PatternValueMaskedPreviousValue:
                        case PinState.PatternValueMaskedNotPreviousValue:
                            return PinState.Unknown;
                    }
                    break;
                }
        }

        // if in ScanPins, new expected state shall not be more restricted than its pinType definition
        if (isScanItem && newExpected != PinState.Unknown)
        {
            // Inside a scan item only ScanOutput pins can learn, and only when VectorPinData
            // accepts the new state for that pin type; every other pin type returns Unknown.
            switch (pinType)
            {
                case PinType.ScanOutput:
                {
                    if (!VectorPinData.IsPinStateValidForPinTypeInEffectiveScanRow(newExpected, pinType))
                    {
                        return PinState.Unknown;
                    }
                    break;
                }
                default:
                {
                    return PinState.Unknown;
                }
            }
        }
       
 
        return newExpected;
    }

    public void ConvertPinStates(AutoCompressedList<PinStateLocation> pinStateLocations,
        Func<PinState, PinState> pinStateConversion)
    {
        throw new NotSupportedException();
    }

    // makes it possible to customize the behavior for vector matching and events that should be veiled, but may be triggering
    // a fail currently
    public static bool IsPinStateFailure(PinState expected, PinState actual, bool comparesMasked, bool hasMatchOpcodeFlag)
    {
        // Masked pins and vectors with the match-opcode flag never fail, whatever the states.
        // Below, expected _1, _0, X, D and Unused never fail; M must read back M; V accepts V, L
        // or H; L, R and J accept V or L; H, S and K accept V or H; any other expected state,
        // Unknown included, fails whenever an actual was read. Example: expected J with actual H
        // fails, while expected S with actual V passes.
        if (comparesMasked || hasMatchOpcodeFlag)
        {
            return false;
        }

        // can't have failure when no actual data for any reason, e.g. special vector type like capture vector
        if (actual == PinState.Unknown)
        {
            return false;
        }

        switch (expected)
        {
            case PinState._1:
            case PinState._0:
            case PinState.X:
            case PinState.D:
            case PinState.Unused:
                {
                    return false;
                }
            case PinState.M:
                {
                    return actual != PinState.M;
                }
            case PinState.V:
                {
                    return actual != PinState.V && actual != PinState.L && actual != PinState.H;
                }
            case PinState.L:
            case PinState.R:
            case PinState.J:
                {
                    return actual != PinState.V && actual != PinState.L;
                }
            case PinState.H:
            case PinState.S:
            case PinState.K:
                {
                    return actual != PinState.V && actual != PinState.H;
			}
            case PinState.Unknown:
                return true;
            default:
                return true;
        }
    }


    /// <summary>
    /// This function is used to check if the pin should be masked in comparing
    /// </summary>
    /// <param name="pinName"></param>
    /// <returns></returns>
    public bool ComparesMaskedOnPin(string pinName) => _maskedPinNames.Contains(pinName);

    /// <summary>
    /// Checks each pin of the item at one location and stops at the first failure. Pin names come
    /// from the expected store so each pin's mask can be looked up, and the vector's match-opcode
    /// flag applies to all of them.
    /// </summary>
    public bool GetHasPinItemPinStateFailure(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
    {
        var hasMatchOpcodeFlag = _burstResults[vectorIndex].HasMatchOpcodeFlag;
        var names = _expectedPinData.GetPinItemPinNames(pinItemIndex);


        var actual = _actualPinData.GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
        var expected = _expectedPinData.GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
        for (var index = 0; index < actual.Length; index++)
            if (IsPinStateFailure(expected[index], actual[index], ComparesMaskedOnPin(names[index]), hasMatchOpcodeFlag))
                return true;
        return false;
    }

    /// <summary>
    /// Single-location version of the same test, using the pin's name for the mask lookup and the
    /// vector's match-opcode flag.
    /// </summary>
    public bool GetHasPinStateFailure(PinStateLocation pinStateLocation)
    {
        var hasMatchOpcodeFlag = _burstResults[pinStateLocation.VectorIndex].HasMatchOpcodeFlag;
        var actual = _actualPinData.GetPinState(pinStateLocation);
        return IsPinStateFailure(_expectedPinData.GetPinState(pinStateLocation), actual, ComparesMaskedOnPin(_expectedPinData.GetPinName(pinStateLocation.PinIndex)), hasMatchOpcodeFlag);
    }

    /// <summary>
    /// Each vector holds exactly one HRAM result here, so only result index 0 is accepted and any
    /// other index throws ArgumentOutOfRangeException.
    /// </summary>
    public bool GetHasPinItemPinStateFailure(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex,
        int hramResultIndex)
    {
        if (hramResultIndex != 0)
            throw new ArgumentOutOfRangeException();
        return GetHasPinItemPinStateFailure(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
    }

    public bool GetHasPinStateFailure(PinStateLocation pinStateLocation, int hramResultIndex)
    {
        if (hramResultIndex != 0)
            throw new ArgumentOutOfRangeException();

        return GetHasPinStateFailure(pinStateLocation);
    }

    /// <summary>
    /// True when the expected state is a compare state and the pin was masked in the burst, meaning
    /// IsPinStateFailure ignored the comparison at this location.
    /// </summary>
    public bool HasMaskedComparesInLastBurst(PinStateLocation pinStateLocation)
    {
        var pinState = _expectedPinData.GetPinState(pinStateLocation);
        return PinStateConverter.IsComparePinState(pinState, false) && ComparesMaskedOnPin(_expectedPinData.GetPinName(pinStateLocation.PinIndex));
    }

    public bool GetVectorHasFailure(int vectorIndex, int scanIndex)
    {
        Log.Assert(0, scanIndex == -1, "Vectors in BurstResult must be parallel.");
        // A vector has a failure exactly when it has a key in _numFailuresPerVector; those keys
        // are built with scan index -1, so the asserted -1 is also what lets the lookup match.
        return _numFailuresPerVector.ContainsKey(new VectorIndexAndScanIndex(vectorIndex, scanIndex));
    }

    /// <summary>
    /// Every vector in range came from HRAM, so this reports true for any valid index and throws
    /// for an index outside 0 to VectorCount - 1.
    /// </summary>
    public bool GetVectorHasHRAMResult(int vectorIndex, int scanIndex)
    {
        Log.Assert(0, scanIndex == -1, "Vectors in BurstResult must be parallel.");
        if (vectorIndex < 0 || vectorIndex >= VectorCount)
        {
            throw new ArgumentOutOfRangeException("vectorIndex");
        }

        return true;
    }

    /// <summary>
    /// Moves the cursor forward to the next failing pin state of any IPattern, given its failure
    /// map and the sorted key list built from it. The cursor arguments are in and out: on true they
    /// name the failure found, and on false they may already have been moved. Within a vector the
    /// search goes edge by edge and pin by pin inside each edge, and a cursor with edge -1 starts
    /// at the beginning of the entry it lands on.
    /// </summary>
    public static bool FindNextPinStateFailure(ref int currentVectorIndex, ref int currentScanIndex, ref int currentPinIndex, ref int currentEdgeXIndex,
      IPattern vectorSource, SortedDictionary<VectorIndexAndScanIndex, int> numFailuresPerVector, List<VectorIndexAndScanIndex> vectorIndicesWithFailuresInSortedOrder)
    {
        // The starting position is remembered so the search can tell whether it landed on the
        // cursor's own entry and should resume after the current pin.
        var oldVector = currentVectorIndex;
        var oldScan = currentScanIndex;

        // this now use binary search to find the closest insertion point of the "finding" vectorScanIndex pair, thus reduce overall complexity from O(N*M) to O(N), while N is length of 
        // vectorIndicesWithFailuresInSortedOrder, M is length of number of vectors
        var searchVectorIndexAndScanIndex = new VectorIndexAndScanIndex(currentVectorIndex, currentScanIndex);
        // The list has the same order as the dictionary keys, so searching it with the
        // dictionary's comparer is valid. A hit gives that entry's index, and a miss gives the
        // complement of the next larger entry: with entries for vectors 3 and 8 and a cursor on
        // vector 5 the result is ~1, so the search moves to vector 8. A complement equal to the
        // count means no later vector fails.
        var index = vectorIndicesWithFailuresInSortedOrder.BinarySearch(searchVectorIndexAndScanIndex, numFailuresPerVector.Comparer);
        var lastVectorScanIndice = false;
        if (index < 0)
        {
            index = ~index;
            if (index == vectorIndicesWithFailuresInSortedOrder.Count)
            {
                return false;
            }
        }

        var patternPinCount = vectorSource.PinCount;
        searchVectorIndexAndScanIndex = vectorIndicesWithFailuresInSortedOrder[index];
        currentVectorIndex = searchVectorIndexAndScanIndex.VectorIndex;
        currentScanIndex = searchVectorIndexAndScanIndex.ScanIndex;
        var effectiveEdgeMultiplier = vectorSource.GetEffectiveEdgeMultiplierAtVector(currentVectorIndex);

        var startPinIndex = 0;
        var startEdgeIndex = 0;
        // Resuming on the cursor's own entry starts after the current pin on the current edge, and
        // a pin of -1 with a valid edge restarts that edge from pin 0. Example: with 4 pins and
        // the cursor at edge 0, pin 3, the start pin is 4, which skips the rest of edge 0 and
        // checks edge 1 from pin 0.
        if (currentVectorIndex == oldVector && currentScanIndex == oldScan && currentEdgeXIndex >= 0)
        {
            if (currentPinIndex >= 0)
            {
                startPinIndex = currentPinIndex + 1;
            }
            startEdgeIndex = currentEdgeXIndex;
        }

        // Starting at edge 0, pin 0 means the whole entry is scanned in this call, and the flag
        // then stops the move to the following entry below.
        if (startPinIndex == 0 && startEdgeIndex == 0)
        {
            lastVectorScanIndice = true;
        }

        var start = startEdgeIndex;
        var end = effectiveEdgeMultiplier;
        // Edges run up to the vector's effective edge multiplier; only the first edge honours the
        // resume pin, and later edges start from pin 0.
        for (var i = start; i < end; i++)
        {
            startPinIndex = i == start ? startPinIndex : 0;
            for (var j = startPinIndex; j < patternPinCount; j++)
            {
                {
                    if (vectorSource.GetHasPinStateFailure(new PinStateLocation(currentVectorIndex, currentScanIndex, i, j)))// May be being called for another burst so always pass along masked data.
                    {
                        // it is now possible we are iterating over the top collapsed row. Being more discerning here
                        // cursor reported during iteration shall still stay on the last row for this scan vector
                        if (currentScanIndex >= 0 && vectorSource.IsScanVectorCollapsed(currentVectorIndex))
                        {
                            // The cursor is placed on the last pin and edge of the vector's last
                            // scan row and the search repeats from there, so the rest of the
                            // collapsed vector is passed over.
                            currentScanIndex = vectorSource.GetVectorScanCount(currentVectorIndex) - 1;
                            currentPinIndex = vectorSource.PinCount - 1;
                            currentEdgeXIndex = effectiveEdgeMultiplier - 1;
                            return FindNextPinStateFailure(
                                ref currentVectorIndex, ref currentScanIndex, ref currentPinIndex, ref currentEdgeXIndex,
                                vectorSource, numFailuresPerVector, vectorIndicesWithFailuresInSortedOrder);
                        }

                        // resume search from current location
                        currentEdgeXIndex = i;
                        currentPinIndex = j;
                        return true;
                    }
                }
            }
        }

        // if not end of burstResult still available to search, adjust parameter to search parameter and research function
        // if end of burst results return false to signal user search has reached
        if (!lastVectorScanIndice && index + 1 < vectorIndicesWithFailuresInSortedOrder.Count)
        {
            // The next entry is entered with pin and edge -1, so the recursive call starts it at
            // edge 0, pin 0; that sets its own flag, so the recursion goes no further than this
            // one entry.
            searchVectorIndexAndScanIndex = vectorIndicesWithFailuresInSortedOrder[index + 1];
            currentVectorIndex = searchVectorIndexAndScanIndex.VectorIndex;
            currentScanIndex = searchVectorIndexAndScanIndex.ScanIndex;
            currentPinIndex = -1;
            currentEdgeXIndex = -1;

            return FindNextPinStateFailure(
                ref currentVectorIndex, ref currentScanIndex, ref currentPinIndex, ref currentEdgeXIndex,
                vectorSource, numFailuresPerVector, vectorIndicesWithFailuresInSortedOrder);
        }

        return false;
    }

    /// <summary />
    public static bool FindPreviousPinStateFailure(ref int currentVectorIndex, ref int currentScanIndex, ref int currentPinIndex, ref int currentEdgeXIndex,
     IPattern vectorSource, SortedDictionary<VectorIndexAndScanIndex, int> numFailuresPerVector, List<VectorIndexAndScanIndex> vectorIndicesWithFailuresInSortedOrder)
    {
        // Mirror of the forward search: it walks failing entries backwards and, within a vector,
        // goes from the last edge down to 0 and from the last pin down to 0, resuming before the
        // current pin when the cursor sits on its own entry.
        var oldVector = currentVectorIndex;
        var oldScan = currentScanIndex;

        var searchVectorIndexAndScanIndex = new VectorIndexAndScanIndex(currentVectorIndex, currentScanIndex);
        var index = vectorIndicesWithFailuresInSortedOrder.BinarySearch(searchVectorIndexAndScanIndex, numFailuresPerVector.Comparer);
        if (index < 0)
        {
            // On a miss the complement names the next larger entry, so stepping back one gives the
            // nearest earlier failing vector; with entries 3 and 8 and a cursor on 5 that is index
            // 0, vector 3. A result below zero means nothing earlier fails.
            index = ~index;
            index -= 1;
            if (index < 0)
            {
                return false;
            }
        }

        var patternPinCount = vectorSource.PinCount;

        searchVectorIndexAndScanIndex = vectorIndicesWithFailuresInSortedOrder[index];
        currentVectorIndex = searchVectorIndexAndScanIndex.VectorIndex;
        currentScanIndex = searchVectorIndexAndScanIndex.ScanIndex;
        vectorSource.GetVectorScanCount(currentVectorIndex);
         var effectiveEdgeMultiplier = vectorSource.GetEffectiveEdgeMultiplierAtVector(currentVectorIndex);

        // A fresh entry starts at its final cell. Resuming on the cursor's entry starts one pin
        // before the current pin, so pin 0 gives -1, which skips the rest of that edge and goes on
        // with the edge below from its last pin.
        var startPinIndex = patternPinCount - 1;
        var startEdgeIndex = effectiveEdgeMultiplier - 1;
        if (currentVectorIndex == oldVector && currentScanIndex == oldScan && currentEdgeXIndex >= 0)
        {
            if (currentPinIndex >= 0)
            {
                startPinIndex = currentPinIndex - 1;
            }
            startEdgeIndex = currentEdgeXIndex;
        }

        var lastVectorScanIndice = false;
        // Starting at the final cell means the whole entry is scanned in this call, and the flag
        // then stops the move to the previous entry below.
        if (startPinIndex == patternPinCount - 1 && startEdgeIndex == effectiveEdgeMultiplier - 1)
        {
            lastVectorScanIndice = true;
        }

        var start = startEdgeIndex;
        var end = 0;
        for (var i = start; i >= end; i--)
        {
            startPinIndex = i == start ? startPinIndex : patternPinCount - 1;
            for (var j = startPinIndex; j >= 0; j = j - 1)
            {
                {
                    if (vectorSource.GetHasPinStateFailure(new PinStateLocation(currentVectorIndex, currentScanIndex, i, j)))// May be being called for another burst so always pass along masked data.
                    {
                        // it is now possible we are iterating over the top collapsed row. Being more discerning here
                        // cursor reported during iteration shall still stay on the last row for this scan vector
                        if (currentScanIndex >= 0 && vectorSource.IsScanVectorCollapsed(currentVectorIndex))
                        {
                            // The cursor is set to the start of the collapsed vector and the
                            // search repeats, so it goes on to earlier locations instead of
                            // stopping inside the collapsed rows.
                            currentScanIndex = 0;
                            currentPinIndex = 0;
                            currentEdgeXIndex = 0;
                            return FindPreviousPinStateFailure(
                                ref currentVectorIndex, ref currentScanIndex, ref currentPinIndex, ref currentEdgeXIndex,
                                vectorSource, numFailuresPerVector, vectorIndicesWithFailuresInSortedOrder);
                        }

                        // resume search from current location
                        currentEdgeXIndex = i;
                        currentPinIndex = j;

                        return true;
                    }
                }
            }
        }

        // The earlier entry is entered with pin and edge -1, so it starts at its final cell and
        // sets its own flag, and the recursion ends after that entry.
        if (!lastVectorScanIndice && index - 1 >= 0)
        {
            searchVectorIndexAndScanIndex = vectorIndicesWithFailuresInSortedOrder[index - 1];
            currentVectorIndex = searchVectorIndexAndScanIndex.VectorIndex;
            currentScanIndex = searchVectorIndexAndScanIndex.ScanIndex;
            currentPinIndex = -1;
            currentEdgeXIndex = -1;
            return FindPreviousPinStateFailure(
                ref currentVectorIndex, ref currentScanIndex, ref currentPinIndex, ref currentEdgeXIndex,
                vectorSource, numFailuresPerVector, vectorIndicesWithFailuresInSortedOrder);
        }

        return false;
    }

    /// <summary>
    /// The instance forms run the static searches over this result's own failure map and sorted
    /// list.
    /// </summary>
    public bool FindNextPinStateFailure(ref int vectorIndex, ref int scanIndex, ref int pinIndex, ref int edgeXIndex)
    {
        return FindNextPinStateFailure(ref vectorIndex, ref scanIndex, ref pinIndex, ref edgeXIndex,
            this, _numFailuresPerVector, _vectorIndicesWithFailuresInSortedOrder);
    }

    public bool FindPreviousPinStateFailure(ref int vectorIndex, ref int scanIndex, ref int pinIndex, ref int edgeXIndex)
    {
        return FindPreviousPinStateFailure(ref vectorIndex, ref scanIndex, ref pinIndex, ref edgeXIndex,
            this, _numFailuresPerVector, _vectorIndicesWithFailuresInSortedOrder);
    }

    /// <summary>
    /// True while any vector holds a counted failure; it can turn false after
    /// UpdateForNewlyLoadedPatternIfNeeded removes match-opcode vectors from the map.
    /// </summary>
    public bool HasFailures
    {
        get
        {
            return _numFailuresPerVector.Count > 0;
        }
    }

    /// <summary />
    public int GetNumHRAMResults(int vectorIndex, int scanIndex)
    {
        // Each vector in range has exactly one HRAM result, matching the index-0 rule of the HRAM
        // getters.
        Log.Assert(0, scanIndex == -1, "Vectors in BurstResult must be parallel.");
        if (vectorIndex < 0 || vectorIndex >= VectorCount)
        {
            throw new ArgumentOutOfRangeException("vectorIndex");
        }

        return 1;
    }

    /// <summary>
    /// Returns the expected and actual states of the pin item together with the vector's burst
    /// cycle number, for result index 0 only.
    /// </summary>
    public void GetHRAMPinItemPinStates(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, int hramResultIndex, out PinState[] expected, out PinState[] actual,
        out long cycleNumber)
    {
        if (hramResultIndex != 0)
            throw new ArgumentOutOfRangeException();

        expected = _expectedPinData.GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
        actual = _actualPinData.GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
        cycleNumber = _burstResults[vectorIndex].Cycle;
    }

    /// <summary />
    public void GetHRAMPinState(PinStateLocation pinStateLocation, int hramResultIndex, out PinState expected, out PinState actual, out long cycleNumber)
    {
        if (hramResultIndex != 0)
            throw new ArgumentOutOfRangeException();

        expected = _expectedPinData.GetPinState(pinStateLocation);
        actual = _actualPinData.GetPinState(pinStateLocation);
        cycleNumber = _burstResults[pinStateLocation.VectorIndex].Cycle;
    }

    /// <summary>
    /// Inverts the HasMergedPatternData flag of the vector's burst cycle result; this class passes
    /// a result to UpdateFromPattern only once its pattern has matched.
    /// </summary>
    public bool GetVectorHRAMResultDoesNotHavePatternData(int vectorIndex)
    {
        return !_burstResults[vectorIndex].HasMergedPatternData;
    }

    /// <summary>
    /// This returns the PinItem's edge multiples for the pins for the vector. This returns an array (pinItemEdgeX) into which the results can be put, as well as
    /// an out expression that tells whether any of the edge multipliers are different from the others in pinItemEdgeX. This lets the caller avoid possibly out
    /// of date cached edge multiplier data. When isDifferent = false, all members of pinItemEdgeX are set to the same values corresponding to the pattern edge multiplier.
    /// </summary>
    /// <param name="vectorIndex"></param>
    /// <param name="pinItemIndex"></param>
    /// <param name="pinItemEdgeX"></param>
    /// <param name="isDifferent"></param>
    public void GetEdgeX(int vectorIndex, int pinItemIndex, ref Int32[] pinItemEdgeX, out bool isDifferent)
    {
        _expectedPinData.GetEdgeX(vectorIndex, pinItemIndex, ref pinItemEdgeX, out isDifferent);
    }

    public void GetVectorBasedIndices(int rowIndex, out int vectorIndex, out int scanIndex, out int edgeXIndex)
    {
        _expectedPinData.GetVectorBasedIndices(rowIndex, out vectorIndex, out scanIndex, out edgeXIndex);
    }

    public void GetVectorBasedIndicesForVectorItemIndex(int vectorItemIndex, out int vectorIndex, out int scanIndex)
    {
        _expectedPinData.GetVectorBasedIndicesForVectorItemIndex(vectorItemIndex, out vectorIndex, out scanIndex);
    }

    public int GetRowIndex(int vectorIndex, int scanIndex, int edgeXIndex)
    {
        return _expectedPinData.GetRowIndex(vectorIndex, scanIndex, edgeXIndex);
    }

    /// <summary />
    public int GetPinStateIndexForCompiling(int vectorIndex, int scanIndex, int edgeXIndex)
    {
        throw new NotSupportedException();
    }

    public int GetVectorItemIndex(int vectorIndex, int scanIndex)
    {
        throw new NotSupportedException();
    }

    public int GetVectorDisplayEdgeMultiplier(int vectorIndex)
    {
        return _expectedPinData.GetVectorDisplayEdgeMultiplier(vectorIndex);
    }

    public void SetVectorDisplayEdgeMultiplier(int vectorIndex, int displayEdgeMultiplier)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Labels, opcodes and comments fall back to '?' when the burst cycle result has none.
    /// </summary>
    public string GetVectorLabel(int vectorIndex)
    {
        return _burstResults[vectorIndex].Label ?? "?";
    }

    public void SetVectorLabel(int vectorIndex, string label, bool forRead = false)
    {
        throw new NotSupportedException();
    }

    public IOpcode GetVectorCommand(int vectorIndex)
    {
        throw new NotSupportedException();
    }

    public string GetVectorCommandAsString(int vectorIndex)
    {
        return _burstResults[vectorIndex].Opcode ?? "?";
    }

    public void SetVectorCommand(int vectorIndex, IOpcode command)
    {
        throw new NotSupportedException();
    }

    public UInt32 GetVectorCommandAsBits(int vectorIndex, out string target, out OpcodeTargetReferenceType targetReferenceType)
    {
        throw new NotSupportedException();
    }

    public void SetVectorCommandAsBits(int vectorIndex, UInt32 opcodeBits, string target, OpcodeTargetReferenceType targetReferenceType)
    {
        throw new NotSupportedException();
    }

    public string GetVectorTimeSet(int vectorIndex)
    {
        return _burstResults[vectorIndex].TimeSet;
    }

    public void SetVectorTimeSet(int vectorIndex, string name)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The width is the largest value reported by the loaded patterns matched during
    /// UpdateWithNewHRAMResults.
    /// </summary>
    public int GetLargestVectorTimeSetLength()
    {
        return _largestVectorTimeSetLength;
    }

    public string GetVectorComment(int vectorIndex, int edgeXIndex)
    {
        return _burstResults[vectorIndex].GetComment(edgeXIndex) ?? "?";
    }

    public void SetVectorComment(int vectorIndex, int edgeXIndex, string comment)
    {
        throw new NotSupportedException();
    }

    public bool IsScanVectorCollapsed(int vectorIndex)
    {
        return _expectedPinData.IsScanVectorCollapsed(vectorIndex);
    }

    public void SetScanVectorCollapsedState(int vectorIndex, bool collapsed)
    {
        throw new NotSupportedException();
    }

    public void SetIsCollapsedForAllScanVectors(bool collapsed)
    {
        throw new NotSupportedException();
    }

    public void LearnFromHRAMOverlay(Func<PinStateLocation, bool> isPinStateSelectedInView, out List<PinStateLocation> conflictLocations, out int numPinStatesChanged)
    {
        throw new NotSupportedException();
    }


    #endregion
    /// <summary>
    /// Reset to zero by Clear and raised only in UpdateWithNewHRAMResults, so patterns merged later
    /// by UpdateForNewlyLoadedPatternIfNeeded leave it unchanged.
    /// </summary>
    private int _largestVectorTimeSetLength;
    /// <summary>
    /// Pairs a loaded pattern with the PatternInfo it matched, so the per-cycle loop can check that
    /// a burst result refers to that exact PatternInfo instance before taking data from the
    /// pattern.
    /// </summary>
    private struct LoadedPatternInfo
    {
        public IPattern Pattern { get; }
        public PatternInfo PatternInfo { get; }

        public LoadedPatternInfo(IPattern pattern, PatternInfo patternInfo)
        {
            Pattern = pattern;
            PatternInfo = patternInfo;
        }
    }



    /// <summary>
    /// Passed and Aborted copy the flags given to the last update, and both are false after Clear.
    /// </summary>
    public bool Passed { get; private set; }


    public bool Aborted { get; private set; }

    
    /// <summary>
    /// Sum of the per-pin failure counts given to the last update; it is not changed when
    /// UpdateForNewlyLoadedPatternIfNeeded lowers per-pin HRAM failure counts.
    /// </summary>
    public Int64 TotalFailureCount { get; private set; }

    public DateTime BurstCompleteTime => _burstCompleteTime;

    /// <summary>
    /// Takes already loaded ModeledPatternFiles and HRAM reads pass/faile result, stored that failure data including master failed signal (Burst pass)
    /// abort signal and tatal failure count; raw data from HRAM reads and the pinNames, all HRAM ReadData parallel lists            
    /// pinname failue counts, maskedPinNames and BrustCompletionTime
    /// </summary>
    public void UpdateWithNewHRAMResults(IEnumerable<PatternDefinition> alreadyLoadedPatterns, bool burstPassed, bool burstAborted,
        List<BurstCycleResult> hramBurstResults,
        PinState[,] expectedPinStates, PinState[,] actualPinStates, string[] pinNames,
        Dictionary<string, long> pinFailureCounts, HashSet<string> maskedPinNames, DateTime burstCompleteTime)
    {
        // Every update discards the previous burst, so the stores, failure map and pattern
        // tracking reflect only the arguments of this call.
        Clear();

        _burstCompleteTime = burstCompleteTime;

        Passed = burstPassed;
        Aborted = burstAborted;
        // Sums the reported counts over all pins, so pins A with 3 and B with 5 give 8, and an
        // empty dictionary gives 0.
        TotalFailureCount = pinFailureCounts.Sum(x=>x.Value);

        
        // Only the first PatternInfo seen for each pattern name is kept. Burst results that carry
        // a different PatternInfo instance under the same name fail the reference checks below and
        // are not merged with pattern data.
        foreach (var patternInfo in hramBurstResults.Select(x => x.PatternInfo))
        {
            if (!_patternInfoFromPatternName.ContainsKey(patternInfo.PatternName))
            {
                _patternInfoFromPatternName.Add(patternInfo.PatternName, patternInfo);
            }
        }
        // Every known pattern starts out pending. Patterns matched below are removed, and the rest
        // wait for UpdateForNewlyLoadedPatternIfNeeded.
        _patternsWithResultMergeStillPendingByPatternName.AddRange(_patternInfoFromPatternName);

        // The mask must be in place before the cycle loop, since IsPinStateFailure reads it for
        // every pin state.
        _maskedPinNames = new HashSet<string>(maskedPinNames);

        var hramResultPatternDefinitionsByPatternName = new Dictionary<string, LoadedPatternInfo>();
        PatternDefinition firstMatchingPattern = null;

        foreach (var loadedPattern in alreadyLoadedPatterns)
        {
            PatternInfo loadedPatternInfo;
            // A loaded pattern counts only when its name is pending and its PatternInfo says it
            // matches. Removing the name at the end of this branch also stops a second loaded
            // pattern with the same name from matching, so the Add into the local dictionary below
            // never meets a duplicate key.
            if (_patternsWithResultMergeStillPendingByPatternName.TryGetValue(loadedPattern.PatternName, out loadedPatternInfo) && loadedPatternInfo.MatchesPattern(loadedPattern))
            {
                // The first matching pattern fixes the pin item layout of both stores, including
                // formats, group members and pin types; later matches can only switch digital pins
                // to scan types through UpdateScanPinTypesFromPattern.
                if (firstMatchingPattern == null)
                {
                    firstMatchingPattern = loadedPattern;

                    // Set the BurstResult to the same pin counts
                    // as the user pattern file
                    foreach (var pinItem in firstMatchingPattern.PinItems)
                    {
                        _expectedPinData.AppendNewPinItem(pinItem.Name, pinItem.Format, pinItem.PinGroupPinNames, pinItem.PinTypes);
                        _actualPinData.AppendNewPinItem(pinItem.Name, pinItem.Format, pinItem.PinGroupPinNames, pinItem.PinTypes);
                    }             
                }
                else
                {
                    // If it's an overlay pattern, check for possible customized ScanPinTypes
                    UpdateScanPinTypesFromPattern(loadedPattern);
                }

                hramResultPatternDefinitionsByPatternName.Add(loadedPattern.PatternName, new LoadedPatternInfo(loadedPattern, loadedPatternInfo));

                // Don't need to merge this PatternInfo again even if this method is called again while waiting for pattern upload
                // due to labels being read back
                _largestVectorTimeSetLength = Math.Max(_largestVectorTimeSetLength, loadedPattern.GetLargestVectorTimeSetLength());
                _patternsWithResultMergeStillPendingByPatternName.Remove(loadedPattern.PatternName);
            }
        }

        // Add the pinNames (required)
        foreach (var pinName in pinNames.Where(x => !_expectedPinData.UsingPinOrPinGroup(x)))
        {
            // HRAM pin names that the stores do not already use are appended as single-pin binary
            // items to both stores; when no pattern matched, these are the only pin items.
            _expectedPinData.AppendNewPinItem(pinName, PinGroupFormat.Binary, null, null);
            _actualPinData.AppendNewPinItem(pinName, PinGroupFormat.Binary, null, null);
        }

        // Pin failure counts
        foreach (var pinName in _expectedPinData.AllPinNames)
        {
            // Pins with no entry in pinFailureCounts keep their existing FailureCount.
            long failureCount;
            if (pinFailureCounts.TryGetValue(pinName, out failureCount))
            {
                _expectedPinData.GetPerPinData(pinName).FailureCount = failureCount;   // note: default pinData already has one from the compile
            }
        }

        // Each burst cycle result becomes one vector, and pinNames gives the column order of both
        // state arrays.
        var numVectorsAdded = hramBurstResults.Count;
        var numPinsAdded = pinNames.Length;

        // note: this shouldn't change during the algorithm, but this refreshes it in case it was out of date
        var allPinNamesSet = new HashSet<string>(_actualPinData.AllPinNames);

        // Row counter into the flattened state arrays; it advances once per DUT cycle, not once
        // per vector. For results with 2 and 1 DUT cycles, vector 0 reads rows 0 and 1 and vector
        // 1 reads row 2, so each array needs at least the total DUT cycle count of rows and
        // pinNames.Length columns.
        var resultsIndex = 0L;

        for (var c = 0; c < numVectorsAdded; c++)
        {
            var hasMatchOpcodeFlag = false;     // don't know, but assume false

            var burstResult = hramBurstResults[c];
            LoadedPatternInfo matchingLoadedPattern;

            // Use the data in the pattern file to fill in missing things such as the vector labels AND time sets
            if (hramResultPatternDefinitionsByPatternName.TryGetValue(burstResult.PatternInfo.PatternName, out matchingLoadedPattern))
            {
                // Pattern data is merged only when this result shares the exact PatternInfo
                // instance that matched, and only then is the match-opcode flag taken from the
                // result; otherwise the vector is checked with the flag false.
                if (ReferenceEquals(burstResult.PatternInfo, matchingLoadedPattern.PatternInfo))
                {
                    burstResult.UpdateFromPattern(matchingLoadedPattern.Pattern);
                    hasMatchOpcodeFlag = burstResult.HasMatchOpcodeFlag;
                }
            }

            // Both stores receive a vector with one edge per DUT cycle, filled with Unknown;
            // because both stores get the same call sequence, the returned index also applies to
            // the actual store and to _burstResults.
            var vectorIndex = _expectedPinData.AppendNewVector(burstResult.DUTCycleCount, PinState.Unknown, false);

            // These are the actual state, but are initialized to unknown
            _actualPinData.AppendNewVector(burstResult.DUTCycleCount, PinState.Unknown, false);
 
            if (!HasScanCycles && burstResult.ScanCycle >= 0)
            {
                HasScanCycles = true;
            }

            // States are written by pin name with scan index -1, so the column order of pinNames
            // need not match the pin item order of the stores.
            for (var dutCycleIndex = 0; dutCycleIndex < burstResult.DUTCycleCount; dutCycleIndex++)
            {
                for (var pinIndex = 0; pinIndex < numPinsAdded; pinIndex++)
                {
                    var pinName = pinNames[pinIndex];

                    // Columns whose name is not a pin of the store are skipped, and their states
                    // are neither stored nor counted.
                    if (allPinNamesSet.Contains(pinName))  // should be true
                    {
                        var expected = expectedPinStates[resultsIndex, pinIndex];
                        var actual = actualPinStates[resultsIndex, pinIndex];
                        _expectedPinData.SetPinStateByName(vectorIndex, -1, pinName, dutCycleIndex, expected);
                        _actualPinData.SetPinStateByName(vectorIndex, -1, pinName, dutCycleIndex, actual);

                        // Each failing pin state raises the pin's HRAM failure count and the
                        // vector's entry in the failure map, so a vector with 2 DUT cycles where
                        // pin A fails in both and pin B in one ends with a count of 3.
                        if (IsPinStateFailure(expected, actual, ComparesMaskedOnPin(pinName), hasMatchOpcodeFlag))
                        {
                            _expectedPinData.GetPerPinData(pinName).HRAMFailureCount++;

                            var vectorIndexAndScanIndex = new VectorIndexAndScanIndex(vectorIndex, -1);
                            if (!_numFailuresPerVector.ContainsKey(vectorIndexAndScanIndex))
                            {
                                _numFailuresPerVector[vectorIndexAndScanIndex] = 0;
                            }

                            _numFailuresPerVector[vectorIndexAndScanIndex]++;   
                        }
                    }
                }

                // Advanced outside the pin loop, so skipped columns do not shift rows.
                resultsIndex++;
            }

            // Added after the vector, so index c in _burstResults matches the vector index
            // returned above.
            _burstResults.Add(burstResult);
        }

        // The sorted list is filled once from the dictionary keys, which are already in comparer
        // order, giving the parallel list that the failure searches binary-search.
        _vectorIndicesWithFailuresInSortedOrder.AddRange(_numFailuresPerVector.Keys);
    }

    /// <summary />
    private void UpdateScanPinTypesFromPattern(PatternDefinition pattern)
    {
        // Collects every pin of this result that is Digital here but has a scan pin type in the
        // given pattern, matched by pin name; pins the pattern lacks are left alone. Example: a
        // pin that is Digital here and ScanOutput in an overlay pattern becomes ScanOutput in both
        // stores.
        var pinsToUpdate = new List<Tuple<int, PinType>>();

        for (var pinIndex = 0; pinIndex < PinCount; pinIndex++)
        {
            var pinName = GetPinName(pinIndex);

            int newPatternPinIndex;
            if (pattern.TryGetPinIndexFromPinName(pinName, out newPatternPinIndex))
            {

                var thisPinType = GetPinType(pinIndex);
                var patternPinType = pattern.GetPinType(newPatternPinIndex);

                if (thisPinType == PinType.Digital && patternPinType.IsScanPinType())
                {
                    pinsToUpdate.Add(Tuple.Create(pinIndex, patternPinType));
                }
            }
        }

        // Both stores are converted together so expected and actual keep the same pin types, and
        // nothing is converted when no pin qualifies.
        if(pinsToUpdate.Any())
        {
            _expectedPinData.ConvertPinsToType(pinsToUpdate, false);
            _actualPinData.ConvertPinsToType(pinsToUpdate, false);
        }
    }

    /// <summary>
    /// Merges a pattern that finished loading after the last HRAM update into the vectors that
    /// reference its PatternInfo, returning true when at least one vector was updated. A pattern
    /// that is not pending, or does not match its PatternInfo, changes nothing and returns false.
    /// </summary>
    public bool UpdateForNewlyLoadedPatternIfNeeded(PatternDefinition newlyLoadedPattern)
    {
        var someVectorUpdated = false;
        PatternInfo  loadedPatternInfo;
        if (_patternsWithResultMergeStillPendingByPatternName.TryGetValue(newlyLoadedPattern.PatternName, out loadedPatternInfo) && loadedPatternInfo.MatchesPattern(newlyLoadedPattern))
        {
            UpdateScanPinTypesFromPattern(newlyLoadedPattern);
            // We have dealt with this one now so we can stop tracking it
            var needsNewSortedList = false;
            // The name is removed before the vectors are visited, so a later call with the same
            // pattern does nothing.
            _patternsWithResultMergeStillPendingByPatternName.Remove(newlyLoadedPattern.PatternName);
            for (var vectorIndex = 0; vectorIndex < _burstResults.Count; vectorIndex++)
            {
                var vectorResult = _burstResults[vectorIndex];
                // The same reference test as in UpdateWithNewHRAMResults picks out the vectors of
                // this exact PatternInfo.
                if (ReferenceEquals(vectorResult.PatternInfo, loadedPatternInfo))
                {
                    someVectorUpdated = true;
                    // The flag is read only after UpdateFromPattern has run on the result.
                    vectorResult.UpdateFromPattern(newlyLoadedPattern);
                    var hasMatchOpcodeFlag = vectorResult.HasMatchOpcodeFlag;
                    // if this burstResult has matching opcode, then theoretically re-check of this burst with new compiled pattern may cause non-zero failures to become zero
                    // failureCount shall be adjested accordingly
                    if (hasMatchOpcodeFlag)
                    {
                        // Vectors now known to carry the match-opcode flag were counted earlier
                        // with the flag false; the same check is repeated here with false, and
                        // each hit takes back one HRAM failure from that pin, so per-pin counts
                        // drop by what this vector added.
                        for (var pinIndex = 0; pinIndex < _expectedPinData.PinCount; pinIndex++)
                        {
                            var pinItemEdgeMultiplier = _expectedPinData.GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex);
                            for (var edgeXIndex = 0; edgeXIndex < pinItemEdgeMultiplier; edgeXIndex++)
                            {
                                var pinStateLocation = new PinStateLocation(vectorIndex, -1, edgeXIndex, pinIndex);
                                var expected = _expectedPinData.GetPinState(pinStateLocation);
                                var actual = _actualPinData.GetPinState(pinStateLocation);
                                if (IsPinStateFailure(expected, actual, ComparesMaskedOnPin(_expectedPinData.GetPinName(pinIndex)),  false))
                                {
                                    _expectedPinData.GetPerPinData(pinIndex).HRAMFailureCount--;
                                }
                            }
                        }

                        // this help to remove failure count from non match op
                        _numFailuresPerVector.Remove(new VectorIndexAndScanIndex(vectorIndex, -1));
                        
                        // _vectorIndicesWithFailuresInSortedOrder is created from _numFailuresPerVector, so removal above means we need to redo the sorted vector
                        needsNewSortedList = true;
                    }
                }
            }

            // The sorted list is rebuilt from the remaining keys only when an entry was removed,
            // which keeps it parallel to the map for the binary searches.
            if (needsNewSortedList)
            {
                _vectorIndicesWithFailuresInSortedOrder.Clear();
                _vectorIndicesWithFailuresInSortedOrder.AddRange(_numFailuresPerVector.Keys);
            }
        }
        return someVectorUpdated;
    }

    /// <summary>
    /// Runs lazily, producing indices as the caller enumerates: they are the burst results
    /// referencing the PatternInfo recorded under this pattern's name. Nothing is yielded when the
    /// name is unknown or the recorded PatternInfo does not match the pattern.
    /// </summary>
    public IEnumerable<int> GetAllBurstResultIndicesForPattern(PatternDefinition pattern)
    {
        PatternInfo loadedPatternInfo;
        if (_patternInfoFromPatternName.TryGetValue(pattern.PatternName, out loadedPatternInfo) && loadedPatternInfo.MatchesPattern(pattern))
        {
            for (var burstResultIndex = 0; burstResultIndex < _burstResults.Count; burstResultIndex++)
            {
                var vectorResult = _burstResults[burstResultIndex];
                if (ReferenceEquals(vectorResult.PatternInfo, loadedPatternInfo))
                {
                    yield return burstResultIndex;
                }
            }
        }
    }

    /// <summary>
    /// Note, this is an actual HRAM value and not the expected pinState that could be stored with ComparePatternValue.
    /// </summary>
    /// <param name="vectorIndex"></param>
    /// <param name="pinName"></param>
    /// <param name="edgeXIndex"></param>
    /// <returns></returns>
    public PinState GetExpectedHRAMPinStateForPin(int vectorIndex, string pinName, int edgeXIndex)
    {
        // Indices at or above MaxEdgeX throw, while valid indices beyond this vector's display
        // edge multiplier give Unused without reading the store. Example: with a display
        // multiplier of 2, edge index 2 returns Unused, provided it is below MaxEdgeX.
        if (edgeXIndex >= VectorPinData.MaxEdgeX)
        {
            throw new ArgumentOutOfRangeException("edgeXIndex");
        }

        if (edgeXIndex >= _expectedPinData.GetVectorDisplayEdgeMultiplier(vectorIndex))
        {
            return PinState.Unused;
        }

        return _expectedPinData.GetPinStateByName(vectorIndex, -1, pinName, edgeXIndex);
    }

    public PinState GetActualHRAMPinStateForPin(int vectorIndex, string pinName, int edgeXIndex)
    {
        if (edgeXIndex >= VectorPinData.MaxEdgeX)
        {
            throw new ArgumentOutOfRangeException("edgeXIndex");
        }

        // The range check uses the expected store's display multiplier, which also fits the actual
        // store since both received the same vectors.
        if (edgeXIndex >= _expectedPinData.GetVectorDisplayEdgeMultiplier(vectorIndex))
        {
            return PinState.Unused;
        }

        return _actualPinData.GetPinStateByName(vectorIndex, -1, pinName, edgeXIndex);
    }

    /// <summary>
    /// Writes the whole result as CSV: a header row, then one row per vector and edge holding the
    /// vector columns, an optional DUT cycle index, every pin's actual state, every pin's expected
    /// state and the comment. Disposing the StreamWriter also closes the given stream.
    /// </summary>
    public void WriteToStream(Stream stream)
    {
        using (var sw = new StreamWriter(stream))
        {
            // The DUTCycleIndex column appears only when some vector uses an edge multiplier above
            // 1, so single-edge results keep the shorter layout.
            var isSuperDensePattern = MaxEdgeMultiplierUsed > 1;

            var headerItems = new List<string>(
                new[]
                {
                    "TimeSet", "Label", "Opcode", "Pattern","Vector", "Cycle"
                });

            if (isSuperDensePattern)
            {
                headerItems.Add("DUTCycleIndex");
            }

            // Actual columns for all pins come first, then expected columns in the same pin order,
            // matching the order of the data rows below.
            headerItems.AddRange(_actualPinData.AllPinNames.Select(x => x + " Actual"));
            headerItems.AddRange(_actualPinData.AllPinNames.Select(x => x + " Expected"));
            headerItems.Add("Comment");
            sw.WriteLine(String.Join(",", headerItems));

            for (var vectorIndex = 0; vectorIndex < VectorCount; vectorIndex++)
            {
                var timeSet = GetVectorTimeSet(vectorIndex);
                var label = GetVectorLabel(vectorIndex);
                var opCode = FormatStringForCSV(GetVectorCommandAsString(vectorIndex));
                var patternName = GetVectorPatternName(vectorIndex);
                var vectorCol = GetVectorVectorNumber(vectorIndex);
                // A negative vector number is shown as '?', and a scan cycle of zero or more is
                // appended after a colon, so vector 12 with scan cycle 3 gives 12:3.
                var vectorCell = vectorCol < 0 ? "?" : vectorCol.ToString(CultureInfo.InvariantCulture);
                var scanCol = GetVectorScanNumber(vectorIndex, -1);
                if(scanCol >= 0)
				{
					vectorCell += ":" +  scanCol.ToString(CultureInfo.InvariantCulture);
                }
				
                var cycle = GetBurstResultCycleNumber(vectorIndex).ToString(CultureInfo.InvariantCulture);

                // Only the opcode and the comment pass through FormatStringForCSV; the other
                // fields are joined as they are.
                var vectorRow = string.Join(",", timeSet, label, opCode, patternName, vectorCell, cycle);
                
                var effectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtVector(vectorIndex);
                // Each edge of the vector gets its own row repeating the vector columns, so an
                // effective multiplier of 2 gives two rows with DUTCycleIndex 0 and 1.
                for (var subcycleIdx = 0; subcycleIdx < effectiveEdgeMultiplier; subcycleIdx++)
                {
                    var dataRow = new List<string>(){vectorRow};

                    if (isSuperDensePattern)
                    {
                        dataRow.Add(subcycleIdx.ToString(CultureInfo.InvariantCulture));
                    }

                    dataRow.AddRange(_actualPinData.GetVectorPinStates(vectorIndex, -1, subcycleIdx).Select(x => PinStateConverter.PinStateToString(x, true)));
                    dataRow.AddRange(_expectedPinData.GetVectorPinStates(vectorIndex, -1, subcycleIdx).Select(x => PinStateConverter.PinStateToString(x, true)));
                    dataRow.Add(FormatStringForCSV(GetVectorComment(vectorIndex, subcycleIdx)));
                    sw.WriteLine(string.Join(",", dataRow));
                }
            }
        }
    }

    /// <summary>
    /// Writes only failures: one CSV row per failing pin state, with cycle number, optional DUT
    /// cycle index, pin name, and actual and expected states. Like WriteToStream, it closes the
    /// stream when done.
    /// </summary>
    public void WriteToStreamAsPinFailureList(Stream stream)
    {
        using (var sw = new StreamWriter(stream))
        {
            var isSuperDensePattern = MaxEdgeMultiplierUsed > 1;

            var headerItems = new List<string>(new[] { "Cycle" });

            if (isSuperDensePattern)
            {
                headerItems.Add("DUTCycleIndex");
            }

            headerItems.AddRange(new[] { "Pin", "Actual", "Expected" });
            sw.WriteLine(String.Join(",", headerItems));
            var numPins = _actualPinData.PinCount;

            for (var vectorIndex = 0; vectorIndex < VectorCount; vectorIndex++)
            {
                var cycle = GetBurstResultCycleNumber(vectorIndex).ToString(CultureInfo.InvariantCulture);
                for (var pinIndex = 0; pinIndex < numPins; pinIndex++)
                {
                    // Edges are bounded by the multiplier for this vector and pin, rather than the
                    // vector-wide value used in WriteToStream.
                    var effectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex);
                    for (var dutCycleIndex = 0; dutCycleIndex < effectiveEdgeMultiplier; dutCycleIndex++)
                    {
                        var pinLocation = new PinStateLocation(vectorIndex, -1, dutCycleIndex, pinIndex);
                        // Uses the same mask- and match-opcode-aware test as the rest of the
                        // class, so masked pins never appear in the list.
                        if (GetHasPinStateFailure(pinLocation))
                        {
                            var dataRow = new List<string>() { cycle };

                            if (isSuperDensePattern)
                            {
                                dataRow.Add(dutCycleIndex.ToString(CultureInfo.InvariantCulture));
                            }

                            dataRow.Add(_actualPinData.GetPinName(pinIndex));
                            dataRow.Add(PinStateConverter.PinStateToString(_actualPinData.GetPinState(pinLocation), true));
                            dataRow.Add(PinStateConverter.PinStateToString(_expectedPinData.GetPinState(pinLocation), true));
                            sw.WriteLine(string.Join(",", dataRow));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Makes a value fit in one quoted CSV field: line breaks become spaces, embedded quotes are
    /// doubled and the whole value is wrapped in quotes. Example: say "hi" followed by a CRLF and
    /// then now becomes "say ""hi"" now".
    /// </summary>
    private static string FormatStringForCSV(string input)
    {
        // The two-character Windows break is replaced before the single characters, so it becomes
        // one space rather than two.
        input = input.Replace("\r\n", " "); //Remove windows newlines
        input = input.Replace('\r', ' '); //Remove mac newlines
        input = input.Replace('\n', ' '); //Remove linux newlines
        var csvString = new StringBuilder();
        csvString.Append("\"");
        csvString.Append(input.Replace("\"", "\"\""));
        csvString.Append("\"");
        return csvString.ToString();
    }
}
}
