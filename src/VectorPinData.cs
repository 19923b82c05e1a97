using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using NationalInstruments.Core;
using NationalInstruments.PatternBasedDigital.Model.Properties;
using NationalInstruments.PatternBasedDigital.Model.Resources;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Represents all vector-based pin data.
    /// </summary>
    public class VectorPinData
    {
        /// <summary>
        /// Maximum number of edgeX's per vector.
        /// </summary>
        public const int MaxEdgeX = 2;

        /// <summary>
        /// Maximum number of edgeX's per scan vector.
        /// </summary>
        public const int MaxEdgeXForScan = 1;

        /// <summary>
        /// Per-pin state data. Each item of <see cref="_pinColumnData"/> stores the pin states caused by one of <see cref="_pinItems"/>.
        /// Each item of <see cref="_pinColumnData"/> has the same number of elements. Pin states are where scan pin states for
        /// a vector with scan items are not mapped onto the template row, but are where those states would occur during
        /// execution.
        /// </summary>
        private List<AutoCompressedList<PinState>> _pinColumnData;
        /// <summary>
        /// Represents the individual pin items that make up the pattern editor grid.
        /// </summary>
        private List<PinItem> _pinItems;
        /// <summary>
        /// Maps pin names to pin indices.
        /// </summary>
        private Dictionary<string, int> _pinNameToIndex;
        /// <summary>
        /// Maps pin item names to pin item indices.
        /// </summary>
        private Dictionary<string, int> _pinItemNameToIndex;
        /// <summary>
        /// The names of all pins, including pins in pin groups.
        /// </summary>
        private List<string> _pinNames;
        /// <summary>
        /// The <see cref="PinType"/> for each pin (individual pin name from pin map file, even if it is part of a pin group).
        /// </summary>
        private List<PinType> _pinTypes;
        /// <summary>
        /// Per-pin data.
        /// </summary>
        private List<PerPinData> _perPinData;
        /// <summary>
        /// Maintains a mapping between vectors and rows.
        /// </summary>
        private RowVectorMapper _rowVectorMapper;
        /// <summary>
        /// For each pin, a list where the index is the edge multiplier and the value is the number of vectors where that pin uses that edge multiplier. Entries for
        /// edge multipliers greater than the maximum allowed for the pin type are always zero.
        /// </summary>
        private List<long[]> _numVectorsOfEachEdgeMultiplierPerPin;
        /// <summary>
        /// Indicates the largest number of EdgeX's used. Valid if <see cref="_maxEdgeMultiplierUsedNeedsUpdating"/> is false.
        /// </summary>
        private int _maxEdgeMultiplierUsed;
        /// <summary>
        /// Indicates whether <see cref="_maxEdgeMultiplierUsed"/> has the correct value.
        /// </summary>
        private bool _maxEdgeMultiplierUsedNeedsUpdating;

        /// <summary>
        /// Max number of rows (parallel and scan template) allowed in pattern editor.
        /// </summary>
        private const int MaxRowCount = int.MaxValue;

        /// <summary>
        /// Constructs an empty VectorPinData.
        /// </summary>
        public VectorPinData()
        {
            Clear();
        }

        /// <summary>
        /// Clears all data.
        /// </summary>
        public void Clear()
        {
            // New collections are created rather than emptied, so lists handed out before, such as
            // PinItems or AllPinNames, keep their old contents.
            _pinColumnData = new List<AutoCompressedList<PinState>>();
            _pinItems = new List<PinItem>();
            _pinNameToIndex = new Dictionary<string, int>();
            _pinItemNameToIndex = new Dictionary<string, int>();
            _pinNames = new List<string>();
            _pinTypes = new List<PinType>();
            _perPinData = new List<PerPinData>();
            _rowVectorMapper = new RowVectorMapper();
            _numVectorsOfEachEdgeMultiplierPerPin = new List<long[]>();

            // With no pins, 1 is also what MaxEdgeMultiplierUsed would compute.
            _maxEdgeMultiplierUsed = 1;
            _maxEdgeMultiplierUsedNeedsUpdating = false;
        }

        #region Row/Vector Conversion

        /// <summary>
        /// Gets the number of vectors (not counting dummy vectors for empty scan vectors).
        /// </summary>
        public int VectorCount => _rowVectorMapper.VectorCount;

        /// <summary>
        /// Gets the number of vector (/scan) items.
        /// </summary>
        /// <remarks>
        /// This number does not
        /// include the dummy vector for empty scan vectors.
        /// </remarks>
        public int VectorItemCount => _rowVectorMapper.VectorItemCount;

        /// <summary>
        /// Gets the number of rows (parallel and scan template) in the pattern.
        /// </summary>
        public int RowCount => _rowVectorMapper.RowCount;

        /// <summary>
        /// Gets the number of scan vector (/scan) items (not counting the dummy vector for empty scan vectors).
        /// </summary>
        public int ScanVectorCount => _rowVectorMapper.ScanVectorCount;

        /// <summary>
        /// Converts the specified <paramref name="rowIndex"/> to the corresponding vector-based indices. Returns a non-null scan index and edgeX index if
        /// the <paramref name="rowIndex"/> specifies a scan row.
        /// </summary>
        /// <remarks>
        /// This method ignores collapsed states (when considering what rows exist).
        /// </remarks>
        public void GetVectorBasedIndices(int rowIndex, out int vectorIndex, out int scanIndex, out int edgeXIndex)
        {
            _rowVectorMapper.GetVectorBasedIndices(rowIndex, out vectorIndex, out scanIndex, out edgeXIndex);
        }

        /// <summary>
        /// Converts the vector item index to the corresponding vector and scan index.
        /// </summary>
        /// <remarks>
        /// This method ignores collapsed states (when considering what vector items exist).
        /// </remarks>
        public void GetVectorBasedIndicesForVectorItemIndex(int vectorItemIndex, out int vectorIndex, out int scanIndex)
        {
            _rowVectorMapper.GetVectorBasedIndicesForVectorItemIndex(vectorItemIndex, out vectorIndex, out scanIndex);
        }

        /// <summary>
        /// Converts the specified <paramref name="vectorIndex"/>, <paramref name="scanIndex"/>, and
        /// <paramref name="edgeXIndex"/> to the corresponding row index.
        /// </summary>
        /// <remarks>
        /// This method ignores collapsed states (when considering what rows exist).
        /// </remarks>
        public int GetRowIndex(int vectorIndex, int scanIndex, int edgeXIndex)
        {
            return _rowVectorMapper.GetRowIndex(vectorIndex, scanIndex, edgeXIndex);
        }

        /// <summary>
        /// Changes whether the specified scan vector is collapsed.
        /// </summary>
        public void SetScanVectorCollapsedState(int vectorIndex, bool isScanVectorCollapsed)
        {
            _rowVectorMapper.SetScanVectorCollapsedState(vectorIndex, isScanVectorCollapsed);
        }

        /// <summary>
        /// Sets the collapsed state for all scan vectors, returning a list of states where the
        /// Item1 is the index of a scan vector whose state was changed and Item2 is
        /// the previous state.  Useful for restoring the previously set state (for example, for Undo).
        /// </summary>
        public List<Tuple<int, bool>> SetCollapsedStateForScanVectorsAndReturnPreviousState(
            bool collapsed, bool returnPreviousState)
        {
            return _rowVectorMapper.SetCollapsedStateForScanVectorsAndReturnPreviousState(collapsed, returnPreviousState);
        }

        /// <summary>
        /// Restores the specified collapsed states obtained from the SetCollapsedStateForScanVectorsAndReturnPreviousState.
        /// </summary>
        /// <param name="statesToRestore"></param>
        public void RestoreCollapsedStateForScanVectors(List<Tuple<int, bool>> statesToRestore)
        {
            _rowVectorMapper.RestoreCollapsedStateForScanVectors(statesToRestore);
        }

        /// <summary>
        /// Gets the number of scans in the scan vector at the specified vector index.
        /// </summary>
        public int GetVectorScanCount(int vectorIndex)
        {
            return _rowVectorMapper.GetVectorScanCount(vectorIndex);
        }

        /// <summary>
        /// Indicates whether the vector at the specified index is a scan vector.
        /// </summary>
        public bool IsScanVector(int vectorIndex)
        {
            return _rowVectorMapper.IsScanVector(vectorIndex);
        }

        /// <summary>
        /// Indicates whether the vector at the specified index is a collapsed scan vector.
        /// </summary>
        public bool IsScanVectorCollapsed(int vectorIndex)
        {
            return _rowVectorMapper.IsScanVectorCollapsed(vectorIndex);
        }

        /// <summary>
        /// Gets an enumerable of pin indices representing pins of the specified type.
        /// </summary>
        /// <param name="pinType"></param>
        /// <returns></returns>
        public IEnumerable<int> GetPinIndicesOfType(PinType pinType)
        {
            // This iterator reads _pinTypes as it runs, so type changes made during enumeration
            // show up in the results.
            for (int pinIndex = 0; pinIndex < _pinTypes.Count; pinIndex++)
            {
                if (_pinTypes[pinIndex] == pinType)
                {
                    yield return pinIndex;
                }
            }
        }

        #endregion

        #region Editing

        /// <summary>
        /// Adds a new vector of parallel pin states to the end of the pattern.
        /// </summary>
        /// <param name="displayEdgeMultiplier">Indicates the number of pin states for each parallel pin in the vector. Must be 1 or 2
        /// (if not, an exception will be thrown).</param>
        /// <param name="initialPinState">The initial <see cref="PinState"/> for each parallel pin at the start of the vector.</param>
        /// <param name="baseInitialPinStatesToSetOnPreviousVector">Indicates whether the initial states for the pins should
        /// match the repeatable part (for event-based formats, all of the states up to and including the last non-X state)
        /// of the pin states on the last parallel vector. False means use initialPinState.</param>
        /// <returns>The 0-based vector index of the new vector.</returns>
        public int AppendNewVector(int displayEdgeMultiplier, PinState initialPinState = PinState.X, bool baseInitialPinStatesToSetOnPreviousVector = false)
        {
            // With count 1, the new vector is always the last one.
            InsertNewVectors(VectorCount, 1, displayEdgeMultiplier, initialPinState, baseInitialPinStatesToSetOnPreviousVector);
            return VectorCount - 1;
        }

        /// <summary>
        /// Inserts new vectors of parallel pin states.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index for insertion.</param>
        /// <param name="count">The number of new vectors to insert.</param>
        /// <param name="displayEdgeMultiplier">Indicates the number of pin states for each parallel pin in the vector. Must be 1 or 2
        /// (if not, an exception will be thrown).</param>
        /// <param name="initialPinState">The initial <see cref="PinState"/> for each parallel pin at the start of the vector.</param>
        /// <param name="baseInitialPinStatesToSetOnPreviousVector">Indicates whether the initial states for the pins should
        /// match the repeatable part (for event-based formats, all of the states up to and including the last non-X state)
        /// of the pin states on the previous parallel vector. False means use initialPinState.</param>
        public void InsertNewVectors(int vectorIndex, int count, int displayEdgeMultiplier, PinState initialPinState = PinState.X, bool baseInitialPinStatesToSetOnPreviousVector = false)
        {
            if (displayEdgeMultiplier <= 0 || displayEdgeMultiplier > MaxEdgeX)
            {
                throw new ArgumentOutOfRangeException(nameof(displayEdgeMultiplier));
            }
            if (vectorIndex < 0 || vectorIndex > VectorCount)
            {
                throw new ArgumentOutOfRangeException(nameof(vectorIndex));
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            // Written as a subtraction so the sum of the current size and the new states is never
            // formed; MaxRowCount is int.MaxValue. The check runs before the count == 0 return
            // below, so invalid arguments throw even when nothing is inserted.
            if (MaxRowCount - _rowVectorMapper.PinStateCount < count * displayEdgeMultiplier)
            {
                throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture,
                    ErrorStrings.EditOperationWouldExceedMaxRows, MaxRowCount));
            }
            if (count == 0)
            {
                return;
            }

            int pinStateIndex = GetPinStateIndexForVectorInsertion(vectorIndex);

            for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
            {
                // By default only edge 0 gets initialPinState and the remaining edges are Unused.
                // When based on the previous vector, only the number of used edges is copied from
                // it, capped at displayEdgeMultiplier.
                int effectiveEdgeMultiplierForInsert = 1;
                if (baseInitialPinStatesToSetOnPreviousVector && vectorIndex > 0)
                {
                    effectiveEdgeMultiplierForInsert = Math.Min(GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex - 1, pinIndex), displayEdgeMultiplier);
                }
                for (int i = 0; i < count; i++)
                {
                    for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                    {
                        // New vectors are laid out back to back. At pinStateIndex 40 with
                        // multiplier 2 and count 3, they fill 40 to 45.
                        int insertionIndex = pinStateIndex + i * displayEdgeMultiplier + edgeXIndex;
                        _pinColumnData[pinIndex].Insert(insertionIndex, edgeXIndex < effectiveEdgeMultiplierForInsert ? initialPinState : PinState.Unused);
                    }
                }

                // Update stats
                if (_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveEdgeMultiplierForInsert] == 0)
                {
                    _maxEdgeMultiplierUsedNeedsUpdating = true;
                }
                _numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveEdgeMultiplierForInsert] += count;
            }
            // The mapper is updated last because GetPinStateIndexForVectorInsertion and
            // GetEffectiveEdgeMultiplierAtVectorAndPin above must still see the old layout.
            // Updating it first would shift the indices read for the previous vector.
            _rowVectorMapper.InsertParallelVectors(vectorIndex, displayEdgeMultiplier, count);
        }

        /// <summary>
        /// Inserts a new vector for use during file loading. Use the <see cref="PinStateConverter.ConvertLineStatesTo3DArray"/> method to
        /// create the parameter.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index for insertion.</param>
        /// <param name="displayEdgeMultiplier">Indicates the number of pin states for each parallel pin in the vector. Must be 1 or 2
        /// (if not, an exception will be thrown).</param>
        /// <param name="pinStates">The pin state data to insert (must be sized to allow for a per-pin maximum number of
        /// edgeX's, but can be larger).</param>
        public void InsertNewVectorForFileLoading(int vectorIndex, int displayEdgeMultiplier, PinState[,] pinStates)
        {
            if (displayEdgeMultiplier <= 0 || displayEdgeMultiplier > MaxEdgeX)
            {
                throw new ArgumentOutOfRangeException(nameof(displayEdgeMultiplier));
            }

            // Columns beyond displayEdgeMultiplier are ignored, so the array may be wider than
            // this vector needs.
            int actualMaxEdgeMultiplier = pinStates.GetLength(1);

            Log.Assert(3581322441u, pinStates.GetLength(0) == _pinColumnData.Count, "Wrong number of pins.");
            Log.Assert(0u, actualMaxEdgeMultiplier >= displayEdgeMultiplier, "Wrong number of edgeX pin states.");

            int pinStateIndex = GetPinStateIndexForVectorInsertion(vectorIndex);

            for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
            {
                int effectiveEdgeMultiplierForInsert = 0;
                // The effective multiplier counts only states before the first Unused. [H, Unused]
                // counts 1, and a leading Unused counts 0, which is then stored in stats slot 0.
                bool isFirstUnusedState = false;
                for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                {
                    PinState pinState = pinStates[pinIndex, edgeXIndex];
                    int insertionIndex = pinStateIndex + edgeXIndex;
                    _pinColumnData[pinIndex].Insert(insertionIndex, pinState);
                    if (!isFirstUnusedState)
                    {
                        if (pinState != PinState.Unused)
                        {
                            effectiveEdgeMultiplierForInsert++;
                        }
                        else
                        {
                            isFirstUnusedState = true;
                        }
                    }
                }
                // The postfix increment compares the old count with zero.
                if (_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveEdgeMultiplierForInsert]++ == 0)
                {
                    _maxEdgeMultiplierUsedNeedsUpdating = true;
                }
            }

            // The mapper is updated after the columns, because GetPinStateIndexForVectorInsertion
            // above needs the old layout.
            _rowVectorMapper.InsertParallelVector(vectorIndex, displayEdgeMultiplier);
        }

        /// <summary>
        /// Appends a new scan item to specified vector. The scan item will have value X for all pins, with the
        /// exception of scan pins in the last vector of the pattern, which will have value L or H. (If the specified
        /// vector is not expanded, the last scan item will become visible instead of the template row.)
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index of the vector on which the new scan item will be created.</param>
        public void AppendNewScanItem(int vectorIndex)
        {
            AppendNewScanItems(vectorIndex, 1);
        }

        /// <summary>
        /// Appends new scan items to the specified vector. Each scan item will have value X for all pins, with the
        /// exception of scan pins in the last vector of the pattern, which will have value L or H.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index of the vector on which the new scan items will be created.</param>
        /// <param name="count">The number of new scan items to append.</param>
        /// <remarks>
        /// If the vector is a non-scan vector, the content of the vector's row is copied to become the content of the first
        /// scan items (except for scan pins in the last vector of the pattern, which will all take on their corresponding
        /// default values). Subsequent new scan items will take on the values just described, except for the copied scan
        /// items, which repeat within the inserted scan item block.
        /// </remarks>
        public void AppendNewScanItems(int vectorIndex, int count)
        {
            int scanCount = GetVectorScanCount(vectorIndex);
            InsertNewScanItems(vectorIndex, scanCount, count);
        }

        /// <summary>
        /// Inserts a new scan item to specified vector. The scan item will have value X for all pins, with the
        /// exception of scan pins in the last vector of the pattern, which will have value L or H. (If the specified
        /// vector is not expanded, the last scan item will become visible instead of the template row.)
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index of the vector on which the new scan item will be created.</param>
        /// <param name="scanIndex">The 0-based scan index where the scan item will be inserted.</param>
        public void InsertNewScanItem(int vectorIndex, int scanIndex)
        {
            InsertNewScanItems(vectorIndex, scanIndex, 1);
        }

        /// <summary>
        /// Inserts new scan items to the specified vector. Each scan item will have value X for all pins, with the
        /// exception of scan pins in the last vector of the pattern, which will have value L or H.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index of the vector on which the new scan items will be created.</param>
        /// <param name="scanIndex">The 0-based scan index where the new scan items will be inserted.</param>
        /// <param name="count">The number of new scan items to append.</param>
        /// <remarks>
        /// If the vector is a non-scan vector, the content of the vector's row is copied to become the content of the first
        /// scan items (except for scan pins in the last vector of the pattern, which will all take on their corresponding
        /// default values). Subsequent new scan items will take on the values just described, except for the copied scan
        /// items, which repeat within the inserted scan item block.
        /// </remarks>
        public void InsertNewScanItems(int vectorIndex, int scanIndex, int count)
        {
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            if (count > 0)
            {
                // Every scan row of a vector has the vector's display multiplier, so each new scan
                // item adds that many states per pin.
                int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);

                if (MaxRowCount - _rowVectorMapper.PinStateCount < count * displayEdgeMultiplier)
                {
                    throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture,
                        ErrorStrings.EditOperationWouldExceedMaxRows, MaxRowCount));
                }

                // Scan rows follow the template row, so inserting them never moves this index; it
                // stays valid for the whole loop.
                int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, 0);
                int scanRowPinStateIndex = GetPinStateIndexForScanItemInsertion(vectorIndex, scanIndex);
                int previousScanCount = GetVectorScanCount(vectorIndex);
                // A vector gaining its first scans must already fit scan limits. It throws before
                // any change if any pin uses more than MaxEdgeXForScan edges.
                if (previousScanCount == 0)
                {
                    int effectiveEdgeMultiplierTemplate = GetEffectiveEdgeMultiplierAtVector(vectorIndex);
                    if (effectiveEdgeMultiplierTemplate > MaxEdgeXForScan)
                    {
                        throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture,
                            ErrorStrings.InvalidEdgeMultiplierForScan, effectiveEdgeMultiplierTemplate, MaxEdgeXForScan));
                    }
                }

                for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
                {
                    PinType pinType = GetPinType(pinIndex);
                    if (pinType == PinType.Parallel)
                    {
                        _pinColumnData[pinIndex].InsertRepeatedValue(scanRowPinStateIndex,
                            pinType.GetDefaultPinStateForEffectiveScanRow(), count * displayEdgeMultiplier);
                    }
                    else if (pinType.IsScanPinType())
                    {
                        int effectiveEdgeMultiplierAtVector;
                        if (previousScanCount == 0)
                        {
                            // The first scans take the template row's multiplier, capped at
                            // MaxEdgeXForScan. Later scans copy scan row 0, which the stats
                            // already track.
                            effectiveEdgeMultiplierAtVector = Math.Min(GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(templateRowPinStateIndex, pinIndex, displayEdgeMultiplier), MaxEdgeXForScan);
                        }
                        else
                        {
                            effectiveEdgeMultiplierAtVector = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(templateRowPinStateIndex + displayEdgeMultiplier, pinIndex, displayEdgeMultiplier);
                        }

                        PinState defaultPinState = pinType.GetDefaultPinStateForEffectiveScanRow();
                        int insertionIndex = 0;
                        for (int i = 0; i < count; i++)
                        {
                            for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                            {
                                int pinStateIndex = scanRowPinStateIndex + insertionIndex;
                                _pinColumnData[pinIndex].Insert(pinStateIndex, edgeXIndex < effectiveEdgeMultiplierAtVector ? defaultPinState : PinState.Unused);
                                insertionIndex++;
                            }
                        }
                        // Once a vector becomes a scan vector, its scan pins' template row goes
                        // Unused and their stats move to scan row 0.
                        if (previousScanCount == 0)
                        {
                            SetTemplateRowScanPinStatesToUnused(pinIndex, templateRowPinStateIndex, displayEdgeMultiplier, effectiveEdgeMultiplierAtVector);
                        }
                    }
                    else
                    {
                        Log.Assert(0u, false, "Unexpected pin type.");
                    }
                }
            }
            // The mapper changes last, because GetVectorScanCount and GetPinStateIndex above must
            // see the old scan count.
            _rowVectorMapper.InsertScanItems(vectorIndex, scanIndex, count);
        }

        /// <summary>
        /// Inserts a new scan item during pattern loading. Use the <see cref="PinStateConverter.ConvertScanItemStatesTo4DArray"/>
        /// method to create the <paramref name="scanPinData"/> parameter.
        /// </summary>
        public void SetScanItemPinStatesForFileLoading(int vectorIndex, int scanCount, List<AutoCompressedList<PinState>> scanPinData)
        {
            // File loading adds scans only to a vector without any. Each scanPinData list belongs
            // to one scan pin, in pin order, and must hold displayEdgeMultiplier * scanCount
            // states.
            if (GetVectorScanCount(vectorIndex) != 0)
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }
            int effectiveEdgeMultiplierTemplate = GetEffectiveEdgeMultiplierAtVector(vectorIndex);
            if (effectiveEdgeMultiplierTemplate > MaxEdgeXForScan)
            {
                throw new FormatException(string.Format(CultureInfo.CurrentCulture,
                    ErrorStrings.InvalidEdgeMultiplierForScan, effectiveEdgeMultiplierTemplate, MaxEdgeXForScan));
            }

            int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);
            int numPinStatesPerPin = displayEdgeMultiplier * scanCount;

            if (scanCount <= 0 ||
                scanPinData.Any(x => x.Count != numPinStatesPerPin))
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, 0);
            // Scan data goes directly after the template row.
            int scanPinStatePinStateIndex = templateRowPinStateIndex + displayEdgeMultiplier;
            int scanPinDataIndex = 0;
            for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
            {
                PinType pinType = GetPinType(pinIndex);
                if (pinType == PinType.Parallel)
                {
                    _pinColumnData[pinIndex].InsertRepeatedValue(scanPinStatePinStateIndex, pinType.GetDefaultPinStateForEffectiveScanRow(), numPinStatesPerPin);
                }
                else if (pinType.IsScanPinType())
                {
                    _pinColumnData[pinIndex].InsertRange(scanPinStatePinStateIndex, scanPinData[scanPinDataIndex]);
                    // The multiplier is measured on the first inserted scan row, because that row
                    // is what the stats track for scan pins on scan vectors.
                    int effectiveEdgeMultiplierScanVector = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(scanPinStatePinStateIndex, pinIndex, displayEdgeMultiplier);
                    SetTemplateRowScanPinStatesToUnused(pinIndex, templateRowPinStateIndex, displayEdgeMultiplier, effectiveEdgeMultiplierScanVector);
                    scanPinDataIndex++;
                }
                else
                {
                    Log.Assert(0u, false, "Unexpected pin type.");
                }
            }

            if (scanPinData.Count != scanPinDataIndex)
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }
            _rowVectorMapper.SetVectorScanCount(vectorIndex, scanCount);
            // Vectors loaded with scans start out collapsed.
            _rowVectorMapper.SetScanVectorCollapsedState(vectorIndex, true);
        }

        private void SetTemplateRowScanPinStatesToUnused(int pinIndex, int startingPinStateIndexForVector, int displayEdgeMultiplier, int effectiveScanEdgeMultiplier)
        {
            // The template row's multiplier is read before it is overwritten, because the stats
            // still count it.
            int effectiveEdgeMultiplierTemplateRow = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(startingPinStateIndexForVector, pinIndex, displayEdgeMultiplier);
            // Set template row pin states to Unused.
            for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
            {
                int pinStateIndex = startingPinStateIndexForVector + edgeXIndex;
                _pinColumnData[pinIndex][pinStateIndex] = PinState.Unused;
            }
            // The stats move only when the multiplier changes. This method works on column indices
            // directly, so it can run before the mapper knows about the new scans.
            if (effectiveEdgeMultiplierTemplateRow != effectiveScanEdgeMultiplier)
            {
                // The stats were for the template row before - that has now changed to reflect the first scan row.
                if (--_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveEdgeMultiplierTemplateRow] == 0)
                {
                    _maxEdgeMultiplierUsedNeedsUpdating = true;
                }
                if (_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveScanEdgeMultiplier]++ == 0)
                {
                    _maxEdgeMultiplierUsedNeedsUpdating = true;
                }
            }
        }

        /// <summary>
        /// Deletes the specified vector.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index at which to delete the vector.</param>
        public void DeleteVector(int vectorIndex)
        {
            DeleteVectors(vectorIndex, 1);
        }

        /// <summary>
        /// Deletes the specified vectors.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index at which to delete vectors.</param>
        /// <param name="count">The number of vectors to delete.</param>
        public void DeleteVectors(int vectorIndex, int count)
        {
            if (vectorIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(vectorIndex));
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            if (VectorCount - vectorIndex < count)
            {
                throw new ArgumentException();
            }
            if (count == 0)
            {
                return;
            }

            int index = GetPinStateIndex(vectorIndex, -1, 0);
            int lastVectorIndex = vectorIndex + count - 1;
            // The span runs from the first vector's template row up to the last vector's template
            // row, plus the last vector's full length. For example, a vector at 10 with multiplier
            // 2 and no scans, followed by one at 12 with multiplier 1 and 2 scans, gives (12 - 10)
            // + 1 * (1 + 2) = 5 states.
            int numToRemove = GetPinStateIndex(lastVectorIndex, -1, 0) - index;
            numToRemove += GetVectorDisplayEdgeMultiplier(lastVectorIndex) * (1 + GetVectorScanCount(lastVectorIndex));

            // Update stats
            for (int i = 0; i < count; i++)
            {
                for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
                {
                    int effectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex + i, pinIndex);
                    if (--_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveEdgeMultiplier] == 0)
                    {
                        _maxEdgeMultiplierUsedNeedsUpdating = true;
                    }
                }
            }

            foreach (AutoCompressedList<PinState> pinList in _pinColumnData)
            {
                pinList.RemoveRange(index, numToRemove);
            }

            _rowVectorMapper.RemoveVectors(vectorIndex, count);
        }

        /// <summary>
        /// Gets all scan pin data for the specifed scans of a scan vector for use in an undo/redo transaction.
        /// The key is the pin index and the value is the pin states of the scans.
        /// </summary>
        /// <param name="vectorIndex">The 0-based index of the scan vector to extract scan pin data from.</param>
        /// <param name="scanIndex">The 0-based index of the first scan to extract scan pin data from.</param>
        /// <param name="count">The number of scans to extract scan pin data from.</param>
        /// <returns>A dictionary keyed by pin index mapped to a list of pin states for that pin index.</returns>
        public Dictionary<int, AutoCompressedList<PinState>> GetScanPinDataForTransaction(int vectorIndex, int scanIndex, int count)
        {
            if (scanIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(scanIndex));
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            if (GetVectorScanCount(vectorIndex) - scanIndex < count)
            {
                throw new ArgumentException();
            }
            if (count == 0)
            {
                // An empty range returns null, not an empty dictionary.
                return null;
            }

            Dictionary<int, AutoCompressedList<PinState>> pinIndicesToScanPinStates = new Dictionary<int, AutoCompressedList<PinState>>();

            int pinStateIndex = GetPinStateIndex(vectorIndex, scanIndex, 0);
            int numToCopy = GetVectorDisplayEdgeMultiplier(vectorIndex) * count;

            for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
            {
                // Only scan pins are saved. The other pins hold just Unused in scan rows, and
                // reinsertion refills them that way.
                if (IsScanPin(pinIndex))
                {
                    pinIndicesToScanPinStates.Add(pinIndex, _pinColumnData[pinIndex].GetRange(pinStateIndex, numToCopy));
                }
            }

            return pinIndicesToScanPinStates;
        }

        /// <summary>
        /// Gets all pin data from a vector for use in an undo/redo transaction.
        /// </summary>
        /// <param name="vectorIndex">The 0-based index of the vector to copy.</param>
        /// <returns>The <see cref="VectorPinStateDataForTransaction"/> representing the vector pin states.</returns>
        public VectorPinStateDataForTransaction GetVectorPinStateDataForTransaction(int vectorIndex)
        {
            PinState[,] parallelPinStates = GetVectorPinStatesForTransaction(vectorIndex, -1);
            Dictionary<int, AutoCompressedList<PinState>> pinIndicesToScanPinStates = null;
            int scanCount = GetVectorScanCount(vectorIndex);
            if (scanCount > 0)
            {
                pinIndicesToScanPinStates = GetScanPinDataForTransaction(vectorIndex, 0, scanCount);
            }
            return new VectorPinStateDataForTransaction(parallelPinStates, pinIndicesToScanPinStates);
        }

        /// <summary>
        /// Reinserts a vector that was previously deleted (for use in an undo/redo transaction).
        /// </summary>
        /// <param name="vectorIndex">The vector index where the vector is to be inserted.</param>
        /// <param name="displayEdgeMultiplier">The display edge multiplier.</param>
        /// <param name="scanCount">The scan count.</param>
        /// <param name="deletedVectorData">The pin data that was previously deleted with the vector.</param>
        /// <param name="isScanVectorCollapsed">The collapsed state this vector should have after insertion.</param>
        public void ReinsertDeletedVector(int vectorIndex, int displayEdgeMultiplier, int scanCount, VectorPinStateDataForTransaction deletedVectorData, bool isScanVectorCollapsed)
        {
            if (displayEdgeMultiplier <= 0 || displayEdgeMultiplier > MaxEdgeX)
            {
                throw new ArgumentOutOfRangeException(nameof(displayEdgeMultiplier));
            }

            Log.Assert(0u, deletedVectorData.ParallelPinStates.GetLength(0) == _pinColumnData.Count, "Wrong number of parallel pin state columns.");
            Log.Assert(0u, deletedVectorData.ParallelPinStates.GetLength(1) == displayEdgeMultiplier, "Wrong number of parallel pin state rows.");

            // For example, 3 scans at multiplier 2 gives 6 states per pin.
            int scanRowCount = scanCount * displayEdgeMultiplier;

            if (scanCount > 0)
            {
                Log.AssertIsNotNull(0u, deletedVectorData.PinIndicesToScanPinStates, "Scan pin states cannot be null for scan vector.");
                // Every saved scan list must hold scanCount * displayEdgeMultiplier states.
                Log.Assert(0u, deletedVectorData.PinIndicesToScanPinStates.All(pinIndexToScanDataKvp => pinIndexToScanDataKvp.Value.Count == scanRowCount), "Wrong number of scan pin state rows.");
            }

            int pinStateIndex = GetPinStateIndexForVectorInsertion(vectorIndex);

            for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
            {
                int localPinStateIndex = pinStateIndex;
                int pinStateIndexForStatsUpdate = pinStateIndex;

                for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                {
                    _pinColumnData[pinIndex].Insert(localPinStateIndex + edgeXIndex, deletedVectorData.ParallelPinStates[pinIndex, edgeXIndex]);
                }

                if (scanCount > 0)
                {
                    localPinStateIndex += displayEdgeMultiplier;
                    // For scan pins, the stats are measured on the reinserted scan row 0, the row
                    // they follow on scan vectors.
                    if (IsScanPin(pinIndex))
                    {
                        _pinColumnData[pinIndex].InsertRange(localPinStateIndex, deletedVectorData.PinIndicesToScanPinStates[pinIndex]);
                        pinStateIndexForStatsUpdate += displayEdgeMultiplier;
                    }
                    else
                    {
                        // Non-scan pins get Unused in each scan row.
                        _pinColumnData[pinIndex].InsertRepeatedValue(localPinStateIndex, PinState.Unused, scanRowCount);
                    }
                }

                // Update stats. (Effective edge multiplier equals the one at the inserted position - the edge multiplier for the inserted vector.)
                int effectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(pinStateIndexForStatsUpdate, pinIndex, displayEdgeMultiplier);
                if (_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveEdgeMultiplier]++ == 0)
                {
                    _maxEdgeMultiplierUsedNeedsUpdating = true;
                }
            }
            if (scanCount == 0)
            {
                _rowVectorMapper.InsertParallelVector(vectorIndex, displayEdgeMultiplier);
            }
            else
            {
                // Reinsert all the rows
                _rowVectorMapper.InsertScanVector(vectorIndex, scanCount, displayEdgeMultiplier, isScanVectorCollapsed);
            }
        }

        /// <summary>
        /// Deletes the specified scan items.
        /// </summary>
        /// <param name="vectorIndex">The 0-based index of the vector whose scan items will be deleted.</param>
        /// <param name="scanIndex">The 0-based index of the first scan item to delete.</param>
        /// <param name="count">The number to delete.</param>
        /// <remarks>
        /// If the scan vector will become non-scan after deleting the scan items, the last scan item repeats for scan pins using
        /// the current edge multiplier used by the full vector.
        /// </remarks>
        public void DeleteScanItems(int vectorIndex, int scanIndex, int count)
        {
            if (scanIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(scanIndex));
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            int scanCount = GetVectorScanCount(vectorIndex);
            if (scanCount - scanIndex < count)
            {
                throw new ArgumentException();
            }
            if (count == 0)
            {
                return;
            }

            int pinStateIndex = GetPinStateIndex(vectorIndex, scanIndex, 0);
            int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);

            // count can equal scanCount only when scanIndex is 0, so pinStateIndex is scan row 0
            // here. The stats already count scan row 0's multiplier for scan pins. Writing X up to
            // that same multiplier into the template row leaves the stats correct without a
            // separate update.
            if (scanCount == count)
            {
                // If all scan items will be deleted, we need to repeat the last
                // scan item in to the template row, so that the vector does
                // not go unused.
                int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, 0);
                for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
                {
                    if (IsScanPin(pinIndex))
                    {
                        int effectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(pinStateIndex, pinIndex, displayEdgeMultiplier);
                        for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                        {
                            int templateRowIndex = templateRowPinStateIndex + edgeXIndex;
                            _pinColumnData[pinIndex][templateRowIndex] = edgeXIndex < effectiveEdgeMultiplier ? PinState.X : PinState.Unused;
                        }
                    }
                }
            }

            foreach (AutoCompressedList<PinState> pinList in _pinColumnData)
            {
                pinList.RemoveRange(pinStateIndex, displayEdgeMultiplier * count);
            }

            _rowVectorMapper.RemoveScanItems(vectorIndex, scanIndex, count);
        }

        /// <summary>
        /// Reinserts deleted scan items (for use in an undo/redo transaction).
        /// </summary>
        /// <param name="vectorIndex">The vector index where the scan items are to be inserted.</param>
        /// <param name="scanIndex">The scan index where the scan items are to be inserted.</param>
        /// <param name="count">The number of scan items that were previously deleted.</param>
        /// <param name="deletedScanPinData">The pin data that was previously deleted with the scan items.</param>
        public void ReinsertDeletedScanItems(int vectorIndex, int scanIndex, int count,
            Dictionary<int, AutoCompressedList<PinState>> deletedScanPinData)
        {
            if (count > 0)
            {
                int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);
                int totalNumberOfStates = count * displayEdgeMultiplier;

                // Read before the mapper gains these scans, so it shows whether this insertion
                // turns the vector into a scan vector.
                bool isVectorNotAlreadyScan = !IsScanVector(vectorIndex);

                int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, 0);
                int scanInsertionPinStateIndex = GetPinStateIndexForScanItemInsertion(vectorIndex, scanIndex);

                for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
                {
                    bool isScanPin = IsScanPin(pinIndex);
                    // Both operands are plain bools, so & evaluates them with no side effects.
                    if (isVectorNotAlreadyScan & isScanPin)
                    {
                        // Set all scan pins on the template row to Unused.
                        for (int columnIndex = 0; columnIndex < displayEdgeMultiplier; columnIndex++)
                        {
                            // The scan pins' template row goes Unused when the vector is becoming
                            // a scan vector.
                            _pinColumnData[pinIndex][templateRowPinStateIndex + columnIndex] = PinState.Unused;
                        }
                    }
                    if (isScanPin)
                    {
                        Log.Assert(0u, deletedScanPinData[pinIndex].Count == totalNumberOfStates, "Wrong number of pin states in deletedVectorData.");
                        _pinColumnData[pinIndex].InsertRange(scanInsertionPinStateIndex, deletedScanPinData[pinIndex]);
                    }
                    else
                    {
                        // Non-scan pins get Unused for every reinserted scan row.
                        _pinColumnData[pinIndex].InsertRepeatedValue(scanInsertionPinStateIndex, PinState.Unused, totalNumberOfStates);
                    }
                }
                // The mapper gains the scans only after the column edits, because the template and
                // insertion indices above came from the old layout.
                _rowVectorMapper.InsertScanItems(vectorIndex, scanIndex, count);
            }
        }

        /// <summary>
        /// Deletes inserted scan items (for use in undo/redo of imported files).
        /// </summary>
        /// <param name="vectorIndex">The vector index where the scan items are to be deleted.</param>
        /// <param name="scanIndex">The first scan index where the scan items are to be deleted.</param>
        /// <param name="count">The number of scan items that were inserted.</param>
        /// <param name="previousTemplatePinStates">The template row pin states before this set of scan items is inserted.</param>
        public void DeleteInsertedScanItems(int vectorIndex, int scanIndex, int count,
            PinState[,] previousTemplatePinStates)
        {
            // If every scan is removed, DeleteScanItems leaves X in the scan pins' template row.
            // Any scans that existed before the import keep the vector a scan vector, and then the
            // template row is left alone.
            DeleteScanItems(vectorIndex, scanIndex, count);
            if (count > 0 && !IsScanVector(vectorIndex))
            {
                int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);
                int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, 0);

                for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
                {
                    if (IsScanPin(pinIndex))
                    {
                        // This is the multiplier left by DeleteScanItems, which the stats
                        // currently count.
                        int previousEffectiveEdgeMultiplierTemplate = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(templateRowPinStateIndex, pinIndex, displayEdgeMultiplier);
                        for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                        {
                            int pinStateIndex = templateRowPinStateIndex + edgeXIndex;
                            // previousTemplatePinStates is indexed [pin, edgeX] and must cover
                            // every pin and displayEdgeMultiplier edges.
                            _pinColumnData[pinIndex][pinStateIndex] = previousTemplatePinStates[pinIndex, edgeXIndex];
                        }
                        int effectiveEdgeMultiplierTemplate = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(templateRowPinStateIndex, pinIndex, displayEdgeMultiplier);
                        if (effectiveEdgeMultiplierTemplate != previousEffectiveEdgeMultiplierTemplate)
                        {
                            // Update stats.
                            if (--_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][previousEffectiveEdgeMultiplierTemplate] == 0)
                            {
                                _maxEdgeMultiplierUsedNeedsUpdating = true;
                            }
                            if (_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveEdgeMultiplierTemplate]++ == 0)
                            {
                                _maxEdgeMultiplierUsedNeedsUpdating = true;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Pin/PinItem Data

        /// <summary>
        /// Gets the sequence of <see cref="PinItem"/>s that represent the pins in the pattern. A <see cref="PinItem"/> is a pin or
        /// a pin group. For each pin item, all of its pin names and pin indices are contiguous,
        /// and the PinItem.StartIndex is the pin index of the first pin in the group.
        /// </summary>
        public IReadOnlyList<PinItem> PinItems => _pinItems;
        
        /// <summary>
        /// Gets the total number of pins.
        /// </summary>
        public ushort PinCount => (ushort)_pinNames.Count;

        /// <summary>
        /// Gets the index of the pin item that contains the pin with the specified pin index, or -1 if no pin items contain the specified pin name.
        /// </summary>
        /// <param name="pinIndex"></param>
        public int GetContainingPinItemIndexOfPin(int pinIndex)
        {
            if (pinIndex < 0 || pinIndex >= PinCount)
            {
                return -1;
            }

            PinItem pinToFind = new PinItem(new PinItem(string.Empty, PinGroupFormat.Binary, PinType.Parallel), (ushort)pinIndex);
            // _pinItems is kept sorted by StartIndex, and the comparer looks only at StartIndex. A
            // miss returns the complement of the insertion point, and the item before that point
            // contains the pin. With items starting at 0, 3 and 5, pin 4 gives ~2, which becomes
            // item 1.
            int startIndex = _pinItems.BinarySearch(pinToFind, new PinItemStartIndexComparer());
            if (startIndex < 0)
            {
                return ~startIndex - 1;
            }
            return startIndex;
        }

        private class PinItemStartIndexComparer : IComparer<PinItem>
        {
            public int Compare(PinItem x, PinItem y)
            {
                // Start indices are set from ushort values, so this subtraction cannot overflow an
                // int.
                return x.StartIndex - y.StartIndex;
            }
        }

        /// <summary>
        /// Adds the specified pin item for use by file loading.
        /// </summary>
        /// <param name="name">The name of the pin item.</param>
        /// <param name="format">Indicates the format enum for the pin.</param>
        /// <param name="pinGroupPinItems">Pins within a pin group. If non-null, the pin item added 
        /// will be a pin group.</param>
        /// <param name="pinTypes">The pin types for each pin.
        /// If specified and the pin item is not a pin group, the list must
        /// include only one pin type.
        /// If the pin item is a pin group, the list must either be null or contain the same number of pin
        /// types as the <paramref name="pinGroupPinItems"/> parameter.
        /// If null, all pin types will become parallel pins.</param>
        /// <returns>The information for the new pin item.</returns>
        public PinItemData AppendNewPinItem(string name, PinGroupFormat format, IEnumerable<string> pinGroupPinItems = null, IEnumerable<PinType> pinTypes = null)
        {
            return InsertNewPinItem(name, _pinItems.Count, format, pinGroupPinItems, pinTypes);
        }

        /// <summary>
        /// Adds the specified pin item for use by file loading.
        /// </summary>
        /// <param name="name">The name of the pin item.</param>
        /// <param name="pinItemIndex">The pin item index for the pin item to insert.</param>
        /// <param name="format">Indicates the format enum for the pin.</param>
        /// <param name="pinGroupPinItems">Pins within a pin group. If non-null, the pin item added 
        /// will be a pin group.</param>
        /// <param name="pinTypes">The pin types for each pin.
        /// If specified and the pin item is not a pin group, the list must
        /// include only one pin type.
        /// If the pin item is a pin group, the list must either be null or contain the same number of pin
        /// types as the <paramref name="pinGroupPinItems"/> parameter.
        /// If null, all pin types will become parallel pins.</param>
        /// <returns>The information for the new pin item.</returns>
        public PinItemData InsertNewPinItem(string name, int pinItemIndex, PinGroupFormat format = PinGroupFormat.Binary,
            IEnumerable<string> pinGroupPinItems = null, IEnumerable<PinType> pinTypes = null)
        {
            PinItem pinItem = new PinItem(name, format, pinGroupPinItems, pinTypes);

            List<AutoCompressedList<PinState>> pinColumns = new List<AutoCompressedList<PinState>>();
            List<long[]> numVectorsOfEachEdgeMultiplierPerPin = new List<long[]>();
            foreach (PinType pinType in pinItem.PinTypes)
            {
                PinState templateRowDefaultPinState = pinType.GetDefaultPinStateForTemplateRow();
                PinState scanRowDefaultPinState = pinType.GetDefaultPinStateForEffectiveScanRow();
                AutoCompressedList<PinState> pinStates = new AutoCompressedList<PinState>();
                // A new pin follows the current layout. Each template row holds the type's
                // template default at edge 0, and each scan row holds its scan-row default at edge
                // 0, with later edges Unused.
                for (int vectorIndex = 0; vectorIndex < VectorCount; vectorIndex++)
                {
                    pinStates.Add(templateRowDefaultPinState);
                    int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);
                    for (int edgeXIndex = 1; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                    {
                        pinStates.Add(PinState.Unused);
                    }

                    int scanCount = GetVectorScanCount(vectorIndex);
                    for (int scanIndex = 0; scanIndex < scanCount; scanIndex++)
                    {
                        pinStates.Add(scanRowDefaultPinState);
                        for (int edgeXIndex = 1; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                        {
                            pinStates.Add(PinState.Unused);
                        }
                    }
                }
                pinColumns.Add(pinStates);
                numVectorsOfEachEdgeMultiplierPerPin.Add(new long[MaxEdgeX + 1]);
                // Every vector is counted at multiplier 1, matching the single used edge written
                // above.
                numVectorsOfEachEdgeMultiplierPerPin[numVectorsOfEachEdgeMultiplierPerPin.Count - 1][1] = VectorCount;
            }
            InsertPinItem(pinItem, pinColumns, numVectorsOfEachEdgeMultiplierPerPin, pinItemIndex);
            return new PinItemData(pinItem, pinColumns, numVectorsOfEachEdgeMultiplierPerPin);
        }

        /// <summary>
        /// Adds the pre-existing specified pin item to the end of the pin items for this <see cref="VectorPinData"/>.
        /// </summary>
        /// <param name="pinItem">The new pin item.</param>
        /// <param name="pinColumns">The pin data for the new pin item, where there should be one <see cref="AutoCompressedList{PinState}"/> per pin.</param>
        /// <param name="numVectorsOfEachEdgeMultiplierPerPin">The edge multiplier usage data for the new pin item.</param>
        public void AppendPinItem(PinItem pinItem, List<AutoCompressedList<PinState>> pinColumns,
            List<long[]> numVectorsOfEachEdgeMultiplierPerPin)
        {
            InsertPinItem(pinItem, pinColumns, numVectorsOfEachEdgeMultiplierPerPin, _pinItems.Count);
        }

        /// <summary>
        /// Updates the start index of each pin item, starting with the specified pin item index and working through the end of the list.
        /// </summary>
        /// <param name="startingAtPinItemIndex">The pin item index at which to start updating the list.</param>
        private void UpdatePinItemStartIndices(int startingAtPinItemIndex)
        {
            for (int pinItemIndex = startingAtPinItemIndex; pinItemIndex < _pinItems.Count; pinItemIndex++)
            {
                // The first item always starts at pin 0.
                if (pinItemIndex == 0)
                {
                    SetPinItemStartIndex(pinItemIndex, 0);
                }
                else
                {
                    PinItem previous = _pinItems[pinItemIndex - 1];
                    // Each item starts where the previous one ends. Items of 1, 4 and 2 pins start
                    // at 0, 1 and 5.
                    SetPinItemStartIndex(pinItemIndex, (ushort)(previous.StartIndex + previous.GetTotalPinCount()));
                }
            }
        }

        /// <summary>
        /// Inserts the specified pin item as a new row of pins.
        /// </summary>
        public void InsertPinItem(PinItem pinItem, List<AutoCompressedList<PinState>> pinColumns,
            List<long[]> numVectorsOfEachEdgeMultiplierPerPin, int pinItemIndex)
        {
            // Every column must be as long as the mapper's total state count, or the per-index
            // layout breaks.
            Log.Assert(2169045611u, pinColumns.All(pinColumn => pinColumn.Count == _rowVectorMapper.PinStateCount), "Pin columns are the wrong size.");

            // All name checks run before anything is inserted, so a name clash throws with the
            // pattern unchanged.
            if (UsingPinOrPinGroup(pinItem.Name))
            {
                throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture,
                    ErrorStrings.PinOrPinGroupNameAlreadyInUse, pinItem.Name, pinItem.Name));
            }

            string[] pinItemAllNames = pinItem.GetAllPinNames();

            if (pinItem.IsPinGroup)
            {
                foreach (string nameOfPinInGroup in pinItemAllNames)
                {
                    if (UsingPinOrPinGroup(nameOfPinInGroup))
                    {
                        throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture,
                            ErrorStrings.PinOrPinGroupNameAlreadyInUse, pinItem.Name,
                            nameOfPinInGroup));
                    }
                }
            }

            // Add pin item.
            _pinItems.Insert(pinItemIndex, pinItem);

            UpdatePinItemStartIndices(pinItemIndex);
            // PinItem entries are replaced when their start index is set, so the local copy is
            // stale until it is read back.
            pinItem = _pinItems[pinItemIndex]; // Need to get an instance of pin item that included the updated start index.

            // Add pins.
            ushort totalNumberOfPins = pinItem.GetTotalPinCount();
            // Every per-pin list is indexed by pin index, so all of them must receive the new pins
            // at the same StartIndex. Otherwise pin names, types, columns and stats would drift
            // apart.
            _pinColumnData.InsertRange(pinItem.StartIndex, pinColumns);
            // This uses the re-fetched item, whose StartIndex has been updated.
            _pinNameToIndex.AddRange(pinItemAllNames.Select((x, i) => new KeyValuePair<string, int>(x, pinItem.StartIndex + i)));
            _pinItemNameToIndex.Add(pinItem.Name, pinItemIndex);
            _pinNames.InsertRange(pinItem.StartIndex, pinItemAllNames);
            _pinTypes.InsertRange(pinItem.StartIndex, pinItem.PinTypes);
            _perPinData.InsertRange(pinItem.StartIndex, pinItemAllNames.Select(x => new PerPinData(x)));
            _numVectorsOfEachEdgeMultiplierPerPin.InsertRange(pinItem.StartIndex, numVectorsOfEachEdgeMultiplierPerPin);
            _maxEdgeMultiplierUsedNeedsUpdating = true;

            // Update pin indices.
            for (int pinIndex = pinItem.StartIndex + totalNumberOfPins; pinIndex < _pinNames.Count; pinIndex++)
            {
                _pinNameToIndex[_pinNames[pinIndex]] = pinIndex;
            }

            // Update pin item indices.
            for (int itemIndex = pinItemIndex + 1; itemIndex < _pinItems.Count; itemIndex++)
            {
                _pinItemNameToIndex[_pinItems[itemIndex].Name] = itemIndex;
            }
        }

        /// <summary>
        /// Gets a pin item and removes it from the pattern.
        /// </summary>
        /// <param name="pinItemIndex">The index of the pin item to remove.</param>
        /// <returns>Suitable data for use with <see cref="InsertPinItem"/> to restore
        /// the deleted pin item (used by Undo).</returns>
        public PinItemData GetAndRemovePinItem(int pinItemIndex)
        {
            // The item is captured before removal because its StartIndex still gives the old
            // position of its pins, which the slices below need.
            PinItem pinItem = _pinItems[pinItemIndex];

            // Remove pin item.
            _pinItems.RemoveAt(pinItemIndex);

            UpdatePinItemStartIndices(pinItemIndex);

            // Remove pins.
            ushort totalNumberOfPins = pinItem.GetTotalPinCount();
            string[] pinItemAllNames = pinItem.GetAllPinNames();
            // List.GetRange copies the list but not its elements. The same column and stats
            // objects are handed back, so InsertPinItem can restore them unchanged.
            List<AutoCompressedList<PinState>> pinColumns = _pinColumnData.GetRange(pinItem.StartIndex, totalNumberOfPins);
            _pinColumnData.RemoveRange(pinItem.StartIndex, totalNumberOfPins);
            List<long[]> numVectorsOfEachEdgeMultiplierPerPin = _numVectorsOfEachEdgeMultiplierPerPin.GetRange(pinItem.StartIndex, totalNumberOfPins);
            foreach (string pinName in pinItemAllNames)
            {
                _pinNameToIndex.Remove(pinName);
            }
            _pinItemNameToIndex.Remove(pinItem.Name);
            _pinNames.RemoveRange(pinItem.StartIndex, totalNumberOfPins);
            _pinTypes.RemoveRange(pinItem.StartIndex, totalNumberOfPins);
            _perPinData.RemoveRange(pinItem.StartIndex, totalNumberOfPins);
            _numVectorsOfEachEdgeMultiplierPerPin.RemoveRange(pinItem.StartIndex, totalNumberOfPins);
            _maxEdgeMultiplierUsedNeedsUpdating = true;

            // Update pin indices.
            for (int pinIndex = pinItem.StartIndex; pinIndex < _pinNames.Count; pinIndex++)
            {
                _pinNameToIndex[_pinNames[pinIndex]] = pinIndex;
            }

            // Update pin item indices.
            for (int itemIndex = pinItemIndex; itemIndex < _pinItems.Count; itemIndex++)
            {
                _pinItemNameToIndex[_pinItems[itemIndex].Name] = itemIndex;
            }

            return new PinItemData(pinItem, pinColumns, numVectorsOfEachEdgeMultiplierPerPin);
        }

        /// <summary>
        /// Moves the specified pin items by the specified offset. Updates all required collections
        /// and data. If pin items are not contiguous, ordering will be changed. Faster
        /// to use with pin groups instead of pins because pins in pin groups are
        /// contiguous.
        /// </summary>
        /// <param name="pinItemIndices">The pin item indices of the pin items to move.</param>
        /// <param name="offset">The number of positions to move the pin items.</param>
        public void MovePinItems(int[] pinItemIndices, int offset)
        {
            if (offset != 0)
            {
                // With a positive offset the highest indices go first, and with a negative offset
                // the lowest go first. Each remove-and-insert then leaves the indices of items not
                // yet moved unchanged. The target index counts positions after the item's own
                // removal; for example, moving item 0 of A B C D by 2 gives B C A D.
                IEnumerable<int> indicesToProcess = offset > 0 ? pinItemIndices.OrderByDescending(x => x) : pinItemIndices.OrderBy(x => x);
                foreach (int pinItemIndex in indicesToProcess)
                {
                    PinItemData pinItemData = GetAndRemovePinItem(pinItemIndex);
                    InsertPinItem(pinItemData.PinItem, pinItemData.PinColumnData, pinItemData.NumVectorsOfEachEdgeMultiplierPerPin,
                        pinItemIndex + offset);
                }
            }
        }

        /// <summary>
        /// Returns a new pin data with the updated per-pin data referenced by <see cref="PerPinData.PinName"/>. Pins/pin groups with no changes will
        /// not be modified from this pin data.
        /// </summary>
        /// <param name="updatedPinGroups">Changed pin/grouping data.</param>
        /// <param name="updatedPinItems">The names of pin items that were changed by adding, deleting, or renaming pins.</param>
        /// <returns>New pin data after pin group changes.</returns>
        public VectorPinData UpdatePinGroupPins(Dictionary<string, string[]> updatedPinGroups, out List<string> updatedPinItems)
        {
            updatedPinItems = new List<string>();
            VectorPinData pinData = new VectorPinData();
            // The new object shares this object's mapper. It must be assigned before any
            // AppendPinItem, whose size check compares columns against the mapper's PinStateCount.
            pinData._rowVectorMapper = _rowVectorMapper;

            // Check if pins are included in multiple groups.
            HashSet<string> uniqueNames = new HashSet<string>();

            // Changed pin groups cannot contain the same pin.
            foreach (PinItem pinGroupItem in _pinItems.Where(x => x.IsPinGroup))
            {
                string[] pinGroupNames;
                if (!updatedPinGroups.TryGetValue(pinGroupItem.Name, out pinGroupNames))
                {
                    pinGroupNames = pinGroupItem.GetAllPinNames();
                }

                foreach (string pinInGroupName in pinGroupNames)
                {
                    if (!uniqueNames.Add(pinInGroupName))
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                            ErrorStrings.MultiplePinGroupsReferenceSamePinWhenUpdatingPinGroupPinsFromPinMap,
                            pinInGroupName));
                    }
                }
            }

            foreach (PinItem pinItem in _pinItems)
            {
                if (pinItem.IsPinGroup)
                {
                    string[] newPinGroupPins;
                    if (updatedPinGroups.TryGetValue(pinItem.Name, out newPinGroupPins))
                    {
                        for (int pinIndexInPinItem = 0; pinIndexInPinItem < pinItem.GetTotalPinCount(); pinIndexInPinItem++)
                        {
                            string pinName = pinItem.PinGroupPinNames[pinIndexInPinItem];
                            // A pin dropped from a changed group, and not in any group afterwards,
                            // becomes a stand-alone pin item placed just before its former group.
                            if (!uniqueNames.Contains(pinName))
                            {
                                int pinIndex = _pinNameToIndex[pinName];
                                // Columns and stats arrays are passed by reference, so the
                                // returned object and this one share pin data for every pin
                                // carried over.
                                pinData.AppendPinItem(new PinItem(pinName, PinGroupFormat.Binary, pinItem.PinTypes[pinIndexInPinItem]), new List<AutoCompressedList<PinState>> { _pinColumnData[pinIndex] }, new List<long[]> { _numVectorsOfEachEdgeMultiplierPerPin[pinIndex] });
                                updatedPinItems.Add(pinName);
                            }
                        }

                        // A changed group with no pins is left out of the returned data.
                        if (newPinGroupPins.Any())
                        {
                            List<AutoCompressedList<PinState>> pinColumnDatas = new List<AutoCompressedList<PinState>>();
                            List<long[]> numVectorsOfEachEdgeMultiplierPerPin = new List<long[]>();
                            List<PinType> pinTypes = new List<PinType>();
                            foreach (string pinName in newPinGroupPins)
                            {
                                AutoCompressedList<PinState> pinColumnData;
                                int pinIndex;
                                PinType pinType;
                                if (_pinNameToIndex.TryGetValue(pinName, out pinIndex))
                                {
                                    pinColumnData = _pinColumnData[pinIndex];
                                    numVectorsOfEachEdgeMultiplierPerPin.Add(_numVectorsOfEachEdgeMultiplierPerPin[pinIndex]);
                                    pinType = _pinTypes[pinIndex];
                                }
                                else
                                {
                                    // Need to create new pin column.
                                    pinType = PinType.Parallel;
                                    PinState templateRowDefaultPinState = pinType.GetDefaultPinStateForTemplateRow();
                                    PinState scanRowDefaultPinState = pinType.GetDefaultPinStateForEffectiveScanRow();
                                    pinColumnData = new AutoCompressedList<PinState>();
                                    for (int vectorIndex = 0; vectorIndex < VectorCount; vectorIndex++)
                                    {
                                        int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);
                                        for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                                        {
                                            pinColumnData.Add(edgeXIndex == 0 ? templateRowDefaultPinState : PinState.Unused);
                                        }

                                        int scanCount = GetVectorScanCount(vectorIndex);
                                        for (int scanIndex = 0; scanIndex < scanCount; scanIndex++)
                                        {
                                            for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                                            {
                                                pinColumnData.Add(edgeXIndex == 0 ? scanRowDefaultPinState : PinState.Unused);
                                            }
                                        }
                                    }
                                    numVectorsOfEachEdgeMultiplierPerPin.Add(new long[MaxEdgeX + 1]);
                                    numVectorsOfEachEdgeMultiplierPerPin[numVectorsOfEachEdgeMultiplierPerPin.Count - 1][1] = VectorCount;
                                }
                                pinColumnDatas.Add(pinColumnData);
                                pinTypes.Add(pinType);
                            }

                            pinData.AppendPinItem(new PinItem(pinItem.Name, pinItem.Format, newPinGroupPins, pinTypes), pinColumnDatas, numVectorsOfEachEdgeMultiplierPerPin);

                            updatedPinItems.Add(pinItem.Name);
                        }
                    }
                    else
                    {
                        ushort totalNumberOfPins = pinItem.GetTotalPinCount();
                        pinData.AppendPinItem(pinItem, _pinColumnData.GetRange(pinItem.StartIndex, totalNumberOfPins), _numVectorsOfEachEdgeMultiplierPerPin.GetRange(pinItem.StartIndex, totalNumberOfPins));
                    }
                }
                else
                {
                    // A stand-alone pin that now belongs to a group is dropped, because it appears
                    // inside that group instead.
                    if (!uniqueNames.Contains(pinItem.Name))
                    {
                        pinData.AppendPinItem(pinItem, _pinColumnData.GetRange(pinItem.StartIndex, 1), _numVectorsOfEachEdgeMultiplierPerPin.GetRange(pinItem.StartIndex, 1));
                    }
                }
            }

            return pinData;
        }

        /// <summary>
        /// Gets the name of the specific pin.
        /// </summary>
        public string GetPinName(int pinIndex)
        {
            return _pinNames[pinIndex];
        }

        /// <summary>
        /// Gets the names of the pins belonging to a pin item.
        /// </summary>
        /// <param name="pinItemIndex">The pin item index of the pin item in question.</param>
        public string[] GetPinItemPinNames(int pinItemIndex)
        {
            // A pin item's pins occupy consecutive pin indices from StartIndex.
            int pinIndex = PinItems[pinItemIndex].StartIndex;
            int count = PinItems[pinItemIndex].GetTotalPinCount();

            string[] pinNames = new string[count];
            for (int i = 0; i < count; i++)
            {
                pinNames[i] = _pinNames[i + pinIndex];
            }
            return pinNames;
        }

        /// <summary>
        /// Enumerates the names of all the pins.
        /// </summary>
        public IReadOnlyList<string> AllPinNames => _pinNames;

        /// <summary>
        /// Gets the per-pin data for the specified pin.
        /// </summary>
        public PerPinData GetPerPinData(int pinIndex)
        {
            return _perPinData[pinIndex];
        }

        /// <summary>
        /// Gets the per-pin data for the specified pin.
        /// </summary>
        public PerPinData GetPerPinData(string pinName)
        {
            return _perPinData[_pinNameToIndex[pinName]];
        }

        /// <summary>
        /// Indicates whether the specified name is being used by a pin or pin group in this pattern.
        /// </summary>
        public bool UsingPinOrPinGroup(string pinOrPinGroupName)
        {
            return _pinNameToIndex.ContainsKey(pinOrPinGroupName) || _pinItemNameToIndex.ContainsKey(pinOrPinGroupName);
        }

        /// <summary>
        /// Gets the pin index of the pin with the specified pin name.
        /// </summary>
        /// <param name="pinName">The name of the pin.</param>
        /// <param name="pinIndex">Set to the found index, or -1 if the pin was not found.</param>
        public bool TryGetPinIndexFromPinName(string pinName, out int pinIndex)
        {
            return _pinNameToIndex.TryGetValue(pinName, out pinIndex);
        }

        /// <summary>
        /// Gets the <see cref="PinType"/> of the specified pin.
        /// </summary>
        public PinType GetPinType(int pinIndex)
        {
            return _pinTypes[pinIndex];
        }

        /// <summary>
        /// Indicates whether the specified pin index represents a scan pin (one of the three scan pin types).
        /// </summary>
        public bool IsScanPin(int pinIndex)
        {
            return _pinTypes[pinIndex].IsScanPinType();
        }

        /// <summary>
        /// Indicates whether the specified pin index represents a parallel pin (<see cref="PinType.Parallel"/>).
        /// </summary>
        public bool IsParallelPin(int pinIndex)
        {
            return _pinTypes[pinIndex] == PinType.Parallel;
        }

        private static PinState ConvertScanPinStateToNewType(PinState oldPinState, PinType newPinType)
        {
            // High states map to _1 or H and low states to _0 or L, depending on the target type.
            // Every other state, and every other target type, falls through to the target's
            // scan-row default.
            switch (oldPinState)
            {
                case PinState._1:
                case PinState.H:
                    switch (newPinType)
                    {
                        case PinType.ScanInput:
                            return PinState._1;
                        case PinType.ScanOutput:
                            return PinState.H;
                    }
                    break;
                case PinState._0:
                case PinState.L:
                    switch (newPinType)
                    {
                        case PinType.ScanInput:
                            return PinState._0;
                        case PinType.ScanOutput:
                            return PinState.L;
                    }
                    break;
            }
            return newPinType.GetDefaultPinStateForEffectiveScanRow();
        }

        /// <summary>
        /// Converts the pin information (as represented by <paramref name="pinIndicesAndTypes"/>) to the new pin types.
        /// For scan pins, currently only single-edge pins are supported.
        /// </summary>
        /// <param name="pinIndicesAndTypes">The pin indices and new <see cref="PinType"/> for each pin.
        /// Each item contains: (1) the 0-based pin index, and (2) the new <see cref="PinType"/>.</param>
        /// <param name="saveDataForUndo">Indicates whether pin states that are destroyed need to be saved.
        /// If false, null will be returned.
        /// If true, the information needed to undo the change (item1 pin index, item2 old pin state, item3 old pin states) will be returned.
        /// False if no destructive edits will be made.</param>
        public List<Tuple<int, PinType, AutoCompressedList<PinState>>> ConvertPinsToType(List<Tuple<int, PinType>> pinIndicesAndTypes, bool saveDataForUndo)
        {
            List<Tuple<int, PinType, AutoCompressedList<PinState>>> dataForUndo = null;

            // Get data needed for undo.
            if (saveDataForUndo)
            {
                dataForUndo = new List<Tuple<int, PinType, AutoCompressedList<PinState>>>();
                foreach (Tuple<int, PinType> pinIndexAndType in pinIndicesAndTypes)
                {
                    int pin = pinIndexAndType.Item1;
                    PinType oldPinType = _pinTypes[pin];
                    dataForUndo.Add(Tuple.Create(pin, oldPinType, new AutoCompressedList<PinState>()));
                }
            }

            // Only scan vectors are touched. On other vectors every pin has just the template row,
            // so a type change does not alter their states.
            foreach (int vectorIndex in _rowVectorMapper.GetAllScanVectorIndices())
            {
                int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, 0);
                int displayEdgeMultiplier = _rowVectorMapper.GetVectorDisplayEdgeMultiplier(vectorIndex);
                int scanRowPinStateIndex = templateRowPinStateIndex + displayEdgeMultiplier;
                int scanCount = _rowVectorMapper.GetVectorScanCount(vectorIndex);
                for (int i = 0; i < pinIndicesAndTypes.Count; i++)
                {
                    int pinIndex = pinIndicesAndTypes[i].Item1;
                    PinType newPinType = pinIndicesAndTypes[i].Item2;
                    // This is measured with the pin's current (old) type. For a scan pin on a scan
                    // vector that means scan row 0; otherwise it means the template row.
                    int effectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex);
                    if (saveDataForUndo)
                    {
                        // This vector's template row plus all its scan rows, for example 2 * (3 +
                        // 1) = 8 states for multiplier 2 with 3 scans. It is appended to the pin's
                        // undo list in scan-vector order.
                        int length = displayEdgeMultiplier * (scanCount + 1);
                        dataForUndo[i].Item3.AddRange(_pinColumnData[pinIndex], templateRowPinStateIndex, length);
                    }
                    switch (newPinType)
                    {
                        case PinType.Parallel:
                            // A scan pin leaving scan mode has its template row rebuilt as X up to
                            // the multiplier it had on scan row 0. The stats, which counted scan
                            // row 0, therefore stay valid once the multiplier is measured on the
                            // template row.
                            if (IsScanPin(pinIndex))
                            {
                                for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                                {
                                    int pinStateIndex = templateRowPinStateIndex + edgeXIndex;
                                    _pinColumnData[pinIndex][pinStateIndex] = edgeXIndex < effectiveEdgeMultiplier ? PinState.X : PinState.Unused;
                                }
                            }
                            _pinColumnData[pinIndex].SetRepeatedValue(scanRowPinStateIndex, PinState.Unused, scanCount * displayEdgeMultiplier);
                            break;
                        case PinType.ScanInput:
                        case PinType.ScanOutput:
                            // Scan rows allow at most MaxEdgeXForScan edges, so the multiplier is
                            // forced down to 1 and the stats move with it.
                            if (effectiveEdgeMultiplier > 1)
                            {
                                // Update stats.
                                if (--_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveEdgeMultiplier] == 0)
                                {
                                    _maxEdgeMultiplierUsedNeedsUpdating = true;
                                }
                                effectiveEdgeMultiplier = 1;
                                if (_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][effectiveEdgeMultiplier]++ == 0)
                                {
                                    _maxEdgeMultiplierUsedNeedsUpdating = true;
                                }
                            }
                            // A parallel pin becoming a scan pin gets an all-Unused template row,
                            // because its states now live in the scan rows.
                            if (IsParallelPin(pinIndex))
                            {
                                _pinColumnData[pinIndex].SetRepeatedValue(templateRowPinStateIndex,
                                    PinState.Unused, displayEdgeMultiplier);
                            }
                            for (int scanIndex = 0; scanIndex < scanCount; scanIndex++)
                            {
                                int scanStartPinStateIndex = scanRowPinStateIndex + displayEdgeMultiplier * scanIndex;
                                for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                                {
                                    PinState newPinState = ConvertScanPinStateToNewType(
                                        _pinColumnData[pinIndex][scanStartPinStateIndex + edgeXIndex], newPinType);
                                    // Edges from effectiveEdgeMultiplier onward become Unused. The
                                    // others keep their high or low level under the new type's
                                    // letters, and anything else becomes the type's default.
                                    _pinColumnData[pinIndex][scanStartPinStateIndex + edgeXIndex] = edgeXIndex < effectiveEdgeMultiplier ? newPinState : PinState.Unused;
                                }
                            }
                            break;
                        default:
                            // Earlier entries and vectors have already been converted when this
                            // throws.
                            throw new ArgumentOutOfRangeException(nameof(pinIndicesAndTypes));
                    }
                }
            }

            foreach (Tuple<int, PinType> pinIndexAndType in pinIndicesAndTypes)
            {
                // Update stand-alone pins.
                int pinIndex = pinIndexAndType.Item1;
                PinType newPinType = pinIndexAndType.Item2;
                // Pin types change only after every scan vector is processed. IsScanPin,
                // IsParallelPin and the effective multiplier lookups in the loop above must see
                // the old type to read the correct row.
                _pinTypes[pinIndex] = newPinType;

                // Update pin items.
                int pinItemIndex = GetContainingPinItemIndexOfPin(pinIndex);
                PinItem pinItem = _pinItems[pinItemIndex];
                // PinItem entries are replaced rather than changed in place, so the item is
                // rebuilt with its slice of the updated types.
                _pinItems[pinItemIndex] = new PinItem(pinItem,
                    _pinTypes.GetRange(pinItem.StartIndex, pinItem.GetTotalPinCount()));
            }
            return dataForUndo;
        }

        /// <summary>
        /// This method restores the pin states to match the old pin states used before <see cref="ConvertPinsToType"/> was called.
        /// </summary>
        /// <param name="dataForUndo">This parameter should be a modified copy of the <see cref="List{T}"/> that was returned by the previous
        /// call to <see cref="ConvertPinsToType"/>.</param>
        public void UndoConvertPinsToType(List<Tuple<int, PinType, AutoCompressedList<PinState>>> dataForUndo)
        {
            // Track the number of states that have already been reset for each the saved pinTypeDifference list.
            var rangesAlreadyReset = new int[dataForUndo.Count];

            // Each undo list holds, for every scan vector in the same order ConvertPinsToType
            // visited them, that vector's template row and scan rows back to back.
            // rangesAlreadyReset[i] is the running offset into list i. For example, a vector with
            // display multiplier 1 and 2 scans, followed by one with multiplier 2 and 1 scan,
            // gives slices of 3 then 4, at offsets 0 and 3.
            foreach (int vectorIndex in _rowVectorMapper.GetAllScanVectorIndices())
            {
                int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, 0);
                int displayEdgeMultiplier = _rowVectorMapper.GetVectorDisplayEdgeMultiplier(vectorIndex);
                int scanCount = _rowVectorMapper.GetVectorScanCount(vectorIndex);
                int templateAndScanRowTotalLength = displayEdgeMultiplier * (scanCount + 1);

                for (int i = 0; i < dataForUndo.Count; i++)
                {
                    // Undo the data.
                    int pinIndex = dataForUndo[i].Item1;
                    PinType pinType = dataForUndo[i].Item2;
                    AutoCompressedList<PinState> oldPinStates = dataForUndo[i].Item3;

                    // This is read before the restore, while _pinTypes still holds the converted
                    // type. The restored type is only written back after this loop.
                    int oldEffectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex);
                    _pinColumnData[pinIndex].SetRange(templateRowPinStateIndex, oldPinStates, rangesAlreadyReset[i],
                                                      templateAndScanRowTotalLength);
                    // The old type decides where the restored multiplier is measured: scan row 0
                    // for scan pins, the template row for others. This matches what
                    // GetEffectiveEdgeMultiplierAtVectorAndPin will use once the type is restored.
                    int pinStateIndexForFirstScanRow =
                        pinType.IsScanPinType()
                        ? templateRowPinStateIndex + displayEdgeMultiplier
                        : templateRowPinStateIndex;
                    int newEffectiveEdgeMultiplier =
                        GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(pinStateIndexForFirstScanRow, pinIndex, displayEdgeMultiplier);

                    // Only time this changes is for scan vectors with only one scan.
                    if (oldEffectiveEdgeMultiplier != newEffectiveEdgeMultiplier)
                    {   // Update stats.
                        if (--_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][oldEffectiveEdgeMultiplier] == 0)
                        {
                            _maxEdgeMultiplierUsedNeedsUpdating = true;
                        }
                        if (_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][newEffectiveEdgeMultiplier]++ == 0)
                        {
                            _maxEdgeMultiplierUsedNeedsUpdating = true;
                        }
                    }
                    rangesAlreadyReset[i] += templateAndScanRowTotalLength;
                }
            }

            foreach (Tuple<int, PinType, AutoCompressedList<PinState>> pinTypeDifference in dataForUndo)
            {
                int pinIndex = pinTypeDifference.Item1;
                PinType newPinType = pinTypeDifference.Item2;
                _pinTypes[pinIndex] = newPinType;

                int pinItemIndex = GetContainingPinItemIndexOfPin(pinIndex);
                PinItem pinItem = _pinItems[pinItemIndex];
                _pinItems[pinItemIndex] = new PinItem(pinItem, _pinTypes.GetRange(pinItem.StartIndex, pinItem.GetTotalPinCount()));
            }
        }

        /// <summary>
        /// Sets the <see cref="PinGroupFormat"/> of the specified pin item (as used by the pin item editor).
        /// </summary>
        public void SetPinItemPinGroupFormat(int pinItemIndex, PinGroupFormat format)
        {
            _pinItems[pinItemIndex] = new PinItem(_pinItems[pinItemIndex], format);
        }

        /// <summary>
        /// Sets the start index of the specified pin item.
        /// </summary>
        public void SetPinItemStartIndex(int pinItemIndex, ushort startIndex)
        {
            // PinItem entries are replaced rather than changed in place, so updates rebuild the
            // item.
            _pinItems[pinItemIndex] = new PinItem(_pinItems[pinItemIndex], startIndex);
        }

        /// <summary>
        /// Gets the current pin states corresponding to the specified row index. Data is retrieved for all pins.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="scanIndex">The 0-based scan index to get. -1 means template index.</param>
        /// <param name="edgeXIndex">The 0-based EdgeX index in the row.</param>
        /// <param name="pinStates">The pin states at the specified row index (must be sized to include all pins).</param>
        public void GetVectorPinStates(int vectorIndex, int scanIndex, int edgeXIndex, PinState[] pinStates)
        {
            int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, edgeXIndex);
            int scanRowPinStateIndex = scanIndex == -1 ? templateRowPinStateIndex : GetPinStateIndex(vectorIndex, scanIndex, edgeXIndex);
            for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
            {
                // Only scan pins read the scan row. All other pins report their template row, and
                // a scanIndex of -1 gives the template row for every pin.
                int pinStateIndex = IsScanPin(pinIndex) ? scanRowPinStateIndex : templateRowPinStateIndex;
                pinStates[pinIndex] = _pinColumnData[pinIndex][pinStateIndex];
            }
        }

        /// <summary>
        /// Gets the pin states for the specified vector.
        /// </summary>
        public PinState[] GetVectorPinStates(int vectorIndex, int scanIndex, int edgeXIndex)
        {
            PinState[] pinStates = new PinState[_pinColumnData.Count];
            GetVectorPinStates(vectorIndex, scanIndex, edgeXIndex, pinStates);
            return pinStates;
        }

        /// <summary>
        /// Gets the pin states for the specified vector for use with undo/redo transaction data. (Includes Unused
        /// states, something that <see cref="GetVectorPinStates(int,int,int)"/> does not include.)
        /// </summary>
        public PinState[,] GetVectorPinStatesForTransaction(int vectorIndex, int scanIndex)
        {
            int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);
            // Indexed [pin, edgeX], covering displayEdgeMultiplier edges including Unused ones.
            PinState[,] pinStates = new PinState[_pinColumnData.Count, displayEdgeMultiplier];
            int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, 0);
            int scanRowPinStateIndex = scanIndex == -1 ? templateRowPinStateIndex : GetPinStateIndex(vectorIndex, scanIndex, 0);
            for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
            {
                int pinStateIndex = IsScanPin(pinIndex) ? scanRowPinStateIndex : templateRowPinStateIndex;
                AutoCompressedList<PinState> pinData = _pinColumnData[pinIndex];
                for (int j = 0; j < displayEdgeMultiplier; j++)
                {
                    pinStates[pinIndex, j] = pinData[pinStateIndex + j];
                }
            }
            return pinStates;
        }

        /// <summary>
        /// Gets the current pin states in the specified row corresponding to the specified <see cref="PinItem"/>.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="scanIndex">The 0-based scan index in the pattern. -1 means template index.</param>
        /// <param name="pinItemIndex">The 0-based index of the desired pin item.</param>
        /// <param name="edgeXIndex">The 0-based EdgeX index in the row.</param>
        /// <returns>The pin states for the <see cref="PinItem"/> in the specified row, or null if the pin item index is out of range.</returns>
        public PinState[] GetPinItemPinStates(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
        {
            int startPinIndex = PinItems[pinItemIndex].StartIndex;
            int totalPinCount = PinItems[pinItemIndex].GetTotalPinCount();
            PinState[] pinStates = new PinState[totalPinCount];
            int templateRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, edgeXIndex);
            int scanRowPinStateIndex = scanIndex == -1 ? templateRowPinStateIndex : GetPinStateIndex(vectorIndex, scanIndex, edgeXIndex);
            for (int pinIndex = 0; pinIndex < totalPinCount; pinIndex++)
            {
                int associatedPin = pinIndex + startPinIndex;
                int pinStateIndex = IsScanPin(associatedPin) ? scanRowPinStateIndex : templateRowPinStateIndex;
                pinStates[pinIndex] = _pinColumnData[associatedPin][pinStateIndex];
            }
            return pinStates;
        }

        /// <summary>
        /// Sets the current pin states in the specified row corresponding to the specified <see cref="PinItem"/>.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="scanIndex">The 0-based scan index in the pattern. -1 means template index.</param>
        /// <param name="pinItemIndex">The 0-based index of the desired pin item.</param>
        /// <param name="edgeXIndex">The 0-based EdgeX index in the row.</param>
        /// <param name="pinStates">The pin states for the pin item in the specified row (must be sized to include all pins).</param>
        public void SetPinItemPinStates(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, IList<PinState> pinStates)
        {
            int startPinIndex = PinItems[pinItemIndex].StartIndex;
            int totalPinCount = PinItems[pinItemIndex].GetTotalPinCount();

            Log.Assert(2972751962u, totalPinCount == pinStates.Count, "Wrong number of pin states.");

            for (int pinIndex = 0; pinIndex < totalPinCount; pinIndex++)
            {
                bool isSame;
                // Every state is validated before any is written, so an invalid state throws with
                // the row unchanged.
                ValidatePinStateForSet(pinStates[pinIndex], new PinStateLocation(vectorIndex, scanIndex, edgeXIndex, pinIndex+startPinIndex), out isSame); 
            }
            for (int pinIndex = 0; pinIndex < totalPinCount; pinIndex++)
            {
                SetPinState(new PinStateLocation(vectorIndex, scanIndex, edgeXIndex, pinIndex + startPinIndex), pinStates[pinIndex]);
            }
        }

        /// <summary>
        /// Sets the scan pin states at the location corresponding to the specified vector and pin indices for use while compiling (also advances the scan and edgeX indices).
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="scanIndex">The 0-based scan index to set. Must be valid (will be updated as necessary).</param>
        /// <param name="edgeXIndex">The 0-based index of the EdgeX in the row (will be updated as necessary).</param>
        /// <param name="pinIndex">The 0-based pin index to set. Must be scan pin type.</param>
        /// <param name="effectiveEdgeMultiplierForPin">Indicates the per-pin edge multiplier. The
        ///     last EdgeX index used will be effectiveEdgeMultiplierForPin-1.</param>
        /// <param name="pinStates">The pin states to set, beginning at the specified pin and template position. Pin states are "left-to-right" in the
        /// order they appear in the edgeXIndex (not used to index into the pin states unlike the other parameters, but
        /// used to increment the other parameters as they are used up). Length must
        /// be a multiple of effectiveEdgeMultiplierForPin. Length must not exceed the number of edgeX's remaining
        /// (effectiveEdgeMultiplierForPin - edgeXIndex for the template row, effectiveEdgeMultiplierForPin for scan rows). Pin states are not
        /// compared to existing pin states; all data is overwritten.
        /// </param>
        public void SetScanPinStatesForCompiling(int vectorIndex, ref int scanIndex, ref int edgeXIndex, int pinIndex, int effectiveEdgeMultiplierForPin, string pinStates)
        {
            if (!IsScanPin(pinIndex))
            {
                throw new InvalidOperationException();
            }
            if (scanIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(scanIndex));
            }
            // Each character goes through SetPinState validation. After
            // effectiveEdgeMultiplierForPin edges, the position wraps to edge 0 of the next scan.
            // With multiplier 1, "0101" starting at scan 2 fills scans 2 to 5 and leaves scanIndex
            // at 6.
            foreach (PinState pinState in pinStates.Select(PinStateConverter.CharToPinState))
            {
                SetPinState(new PinStateLocation(vectorIndex, scanIndex, edgeXIndex, pinIndex), pinState);
                if (++edgeXIndex >= effectiveEdgeMultiplierForPin)
                {
                    scanIndex++;
                    edgeXIndex = 0;
                }
            }
        }

        /// <summary>
        /// Gets the pin states at the specified pin state location.
        /// </summary>
        public PinState GetPinState(PinStateLocation pinStateLocation)
        {
            bool noOpCaseForNonScanVectors = false;
            // A non-scan pin has one state per vector. Any valid scan index reads its template
            // row; an out-of-range one throws.
            if (pinStateLocation.ScanIndex != -1 && !IsScanPin(pinStateLocation.PinIndex))
            {
                if (pinStateLocation.ScanIndex < 0 || pinStateLocation.ScanIndex >= GetVectorScanCount(pinStateLocation.VectorIndex))
                {
                    throw new ArgumentOutOfRangeException(nameof(pinStateLocation));
                }
                noOpCaseForNonScanVectors = true;
            }
            int pinStateIndex = GetPinStateIndex(pinStateLocation.VectorIndex,
                noOpCaseForNonScanVectors ? -1 : pinStateLocation.ScanIndex, pinStateLocation.EdgeXIndex);
            return _pinColumnData[pinStateLocation.PinIndex][pinStateIndex];
        }

        /// <summary>
        /// Gets the pin state from the specified pin state index and pin.
        /// </summary>
        /// <param name="pinStateIndex">Pin state index *without* the pin offset.</param>
        /// <param name="pinIndex">The 0-based pin index.</param>
        /// <returns></returns>
        public PinState GetPinStateUsingPinStateIndex(int pinStateIndex, int pinIndex)
        {
            return _pinColumnData[pinIndex][pinStateIndex];
        }

        /// <summary>
        /// Sets the pin state at the specified pin state location.
        /// </summary>
        public void SetPinState(PinStateLocation pinStateLocation, PinState pinState)
        {
            bool isSame;
            // Writing the same value is accepted and skipped, even where a different value would
            // be rejected.
            ValidatePinStateForSet(pinState, pinStateLocation, out isSame); 
            if (isSame)
            {
                return;
            }

            int pinStateIndex = GetPinStateIndex(pinStateLocation.VectorIndex,
                pinStateLocation.ScanIndex, pinStateLocation.EdgeXIndex);

            AutoCompressedList<PinState> pinList = _pinColumnData[pinStateLocation.PinIndex];
            // changingUnused is true when the old and new states are both Unused or both not
            // Unused. Only the other case, a toggle to or from Unused, can change the effective
            // edge multiplier, so only that case touches the stats. For example, H to Unused takes
            // the stats path, while H to L is a plain write.
            bool changingUnused = !((pinList[pinStateIndex] == PinState.Unused) ^ (pinState == PinState.Unused));
            if (!changingUnused)
            {
                int oldEffectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtVectorAndPin(pinStateLocation.VectorIndex, pinStateLocation.PinIndex);
                pinList[pinStateIndex] = pinState;
                int newEffectiveEdgeMultiplier = -1;
                #region Brute-force update stats for now
                if (IsScanPin(pinStateLocation.PinIndex))
                {
                    int scanCount = GetVectorScanCount(pinStateLocation.VectorIndex);
                    if (scanCount > 1)
                    {
                        int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(pinStateLocation.VectorIndex);
                        // This is the start of the scan row being edited. Validation rejects
                        // writes to a scan pin's template row on a scan vector, so ScanIndex is at
                        // least 0 here.
                        int pinStateIndexForFirstScanRow = pinStateIndex - pinStateLocation.EdgeXIndex;
                        newEffectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(pinStateIndexForFirstScanRow, pinStateLocation.PinIndex, displayEdgeMultiplier);
                        if (oldEffectiveEdgeMultiplier != newEffectiveEdgeMultiplier)
                        {
                            // If the edit changed the multiplier, every other scan row gets the
                            // same edgeX state so that all scan rows share one multiplier. For
                            // example, with 3 scans, setting edge 1 of scan 2 also fills edge 1 of
                            // scans 0 and 1. An Unused edit spreads as Unused; any other edit
                            // spreads as the type's scan-row default.
                            PinState pinStateForFillIn = pinState == PinState.Unused
                                ? PinState.Unused
                                : GetPinType(pinStateLocation.PinIndex).GetDefaultPinStateForEffectiveScanRow();
                            int allScanRowStartPinStateIndex = GetPinStateIndex(pinStateLocation.VectorIndex, 0,
                                pinStateLocation.EdgeXIndex);
                            for (; scanCount > 0; scanCount--)
                            {
                                if (allScanRowStartPinStateIndex != pinStateIndex)
                                {
                                    pinList[allScanRowStartPinStateIndex] = pinStateForFillIn;
                                }
                                allScanRowStartPinStateIndex += displayEdgeMultiplier;
                            }
                        }
                    }
                }
                // On this path only scan row 0 or the template row decides the multiplier, so it
                // is re-read after the write.
                if (newEffectiveEdgeMultiplier == -1)
                {
                    newEffectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtVectorAndPin(pinStateLocation.VectorIndex, pinStateLocation.PinIndex);
                }
                // Update stats.
                if (--_numVectorsOfEachEdgeMultiplierPerPin[pinStateLocation.PinIndex][oldEffectiveEdgeMultiplier] == 0)
                {
                    _maxEdgeMultiplierUsedNeedsUpdating = true;
                }
                if (_numVectorsOfEachEdgeMultiplierPerPin[pinStateLocation.PinIndex][newEffectiveEdgeMultiplier]++ == 0)
                {
                    _maxEdgeMultiplierUsedNeedsUpdating = true;
                }
                #endregion
            }
            else
            {
                pinList[pinStateIndex] = pinState;
            }
        }

        private void ValidatePinStateForSet(PinState pinState, PinStateLocation pinStateLocation, out bool isNoop)
        {
            ModelInputValidationException error = GetErrorIfInvalidPinStateForSet(pinState, pinStateLocation, out isNoop);
            if (error != null)
            {
                throw error;
            }
        }

        private bool IsValidPinStateForSet(PinState pinState, PinStateLocation pinStateLocation)
        {
            bool isNoOp;
            return GetErrorIfInvalidPinStateForSet(pinState, pinStateLocation, out isNoOp) == null;
        }

        /// <summary>
        /// Sees if a new pin state can be set at a point in the vector data. If not, gets the error explaining why.
        /// </summary>
        /// <returns>
        /// An exception describing the error with the specified pin state, or null if there is no error.
        /// </returns>
        private ModelInputValidationException GetErrorIfInvalidPinStateForSet(PinState pinState, PinStateLocation pinStateLocation, out bool isNoop)
        {
            isNoop = false;
            // The no-op test comes first, so an unchanged state is accepted before any location
            // rule is checked. GetPinState can throw here for an out-of-range scan index.
            if (GetPinState(pinStateLocation) == pinState)
            {
                isNoop = true;
                return null;
            }

            PinType pinType = GetPinType(pinStateLocation.PinIndex);

            bool isScanPin = pinType.IsScanPinType();
            bool isScanRow = pinStateLocation.ScanIndex > -1;
            if (isScanRow && !isScanPin)
            {
                return new ModelInputValidationException(ErrorStrings.CannotSetScanDataForNonScanPins);
            }

            bool isScanVector = IsScanVector(pinStateLocation.VectorIndex);
            if (isScanVector && pinStateLocation.ScanIndex == -1 && isScanPin)
            {
                return new ModelInputValidationException(ErrorStrings.CannotSetTemplateRowForScanPins);
            }

            // Edge 0 can never be Unused, so every row has a multiplier of at least 1 after any
            // edit made through this path.
            if (pinStateLocation.EdgeXIndex == 0 && pinState == PinState.Unused)
            {
                return new ModelInputValidationException(ErrorStrings.FirstPinStateCannotBeUnused);
            }

            // On scan vectors, edges from MaxEdgeXForScan onward accept only Unused.
            if (isScanVector && pinStateLocation.EdgeXIndex >= MaxEdgeXForScan && pinState != PinState.Unused)
            {
                return new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture,
                    ErrorStrings.InvalidEdgeMultiplierForScan, pinStateLocation.EdgeXIndex + 1, MaxEdgeXForScan));
            }

            if (isScanRow && !IsScanPinStateValidForScanRow(pinState, pinType, pinStateLocation.EdgeXIndex))
            {
                return new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture,
                    pinType == PinType.ScanInput ? ErrorStrings.InvalidPinStateForInputScanPinInScanRow : ErrorStrings.InvalidPinStateForOutputScanPinInScanRow,
                    PinStateConverter.PinStateToString(pinState, true)));
            }

            return null;
        }

        /// <summary>
        /// Indicates whether the specified pin state is valid for a pin for the scan row, taking into account that
        /// scan pin states on non-first scan rows for a vector with an effective edge multiplier of just 1 come out as unused.
        /// </summary>
        public static bool IsScanPinStateValidForScanRow(PinState pinState, PinType pinType, int edgeXIndex)
        {
            // Only edge 0 of a scan row must hold a state valid for the type; later edges may be
            // Unused.
            return IsPinStateValidForPinTypeInEffectiveScanRow(pinState, pinType) || (edgeXIndex > 0 && pinState == PinState.Unused);
        }

        /// <summary>
        /// Indicates whether the specified pin state is valid for a pin, once the based scan row has a pin state that matches the effective edge multiplier
        /// of what the pin state location (before considering that edges after a certain point may be unused). This method can be used
        /// to determine whether a paste operation is going to be meaningful for pin states of scan pins in a scan row.
        /// </summary>
        public static bool IsPinStateValidForPinTypeInEffectiveScanRow(PinState pinState, PinType pinType)
        {
            switch (pinType)
            {
                case PinType.ScanInput:
                    return pinState == PinState._0 || pinState == PinState._1;
                case PinType.ScanOutput:
                    return pinState == PinState.L || pinState == PinState.H || pinState == PinState.X;
                default:
                    // Parallel and other pin types have no scan data, so only Unused fits a scan
                    // row.
                    return pinState == PinState.Unused;
            }
        }

        /// <summary>
        /// Modifies the specified pin states at the specified locations, using the specified conversion method.
        /// </summary>
        /// <param name="pinStateLocations">Locations where pin state conversion will be attempted.</param>
        /// <param name="pinStateConversion">Method that accepts a pin state as input and outputs a converted pin state.</param>
        /// <param name="oldPinStates">Optional output parameter - relevant when this function is being used to do an Undo/Redo. 
        /// If null, oldPinStates in not used.
        /// If non-null, oldPinStates indicates that the user wants old pin states returned.
        /// The old pin state is recorded as <see cref="PinState.Unknown"/>
        /// - if the pinStateLocation is invalid for a pin.
        /// - if the new pin state is not valid to set for a pin.
        /// </param>
        public void ConvertPinStates(AutoCompressedList<PinStateLocation> pinStateLocations, Func<PinState, PinState> pinStateConversion, AutoCompressedList<PinState> oldPinStates)
        {
            foreach (PinStateLocation pinStateLocation in pinStateLocations)
            {

                PinState pinState = GetPinState(pinStateLocation);
                PinState pinStateConverted = pinStateConversion.Invoke(pinState);

                bool pinIsScanPin = IsScanPin(pinStateLocation.PinIndex);
                // Locations that cannot take the converted state are skipped. They are recorded as
                // Unknown so oldPinStates stays aligned one-to-one with pinStateLocations.
                bool scanRowAndPinNotAScanPin = !pinIsScanPin && pinStateLocation.ScanIndex >= 0;
                // Trying to apply state at the template row of a scan vector for a scan pin.
                bool scanPinOnTemplateRowOfScanVector = pinIsScanPin && pinStateLocation.ScanIndex == -1 && IsScanVector(pinStateLocation.VectorIndex);

                if (!scanRowAndPinNotAScanPin && !scanPinOnTemplateRowOfScanVector && IsValidPinStateForSet(pinStateConverted, pinStateLocation))
                {
                    SetPinState(pinStateLocation, pinStateConverted);
                    // this state pinState will be stored as the old state.
                    if (oldPinStates != null)
                    {
                        oldPinStates.Add(pinState);
                    }
                }
                else
                {
                    if (oldPinStates != null)
                    {
                        oldPinStates.Add(PinState.Unknown);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the pin states at the specified pin state locations to the specified saved pin states.
        /// </summary>
        /// <param name="pinStateLocations">A set of pin state locations to apply saved pin states.</param>
        /// <param name="savedPinStates">A set of pin states that will be applied to the specified pin state locations.</param>
        public void RestoreSavedPinStates(AutoCompressedList<PinStateLocation> pinStateLocations, AutoCompressedList<PinState> savedPinStates)
        {
            Log.Assert(0u, pinStateLocations.Count == savedPinStates.Count, "Lists must be the same size.");
            for (int i = 0; i < pinStateLocations.Count; i++)
            {
                PinState pinState = savedPinStates[i];
                // Unknown marks locations ConvertPinStates skipped, so they are not restored.
                if (pinState != PinState.Unknown)
                {
                    PinStateLocation pinStateLocation = pinStateLocations[i];
                    SetPinState(pinStateLocation, pinState);
                }
            }
        }

        /// <summary>
        /// Gets the specified pin state value.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="scanIndex">The scan index to set. -1 means template index. </param>
        /// <param name="pinName">The name of the pin.</param>
        /// <param name="edgeXIndex">The 0-based EdgeX index in the row.</param>
        public PinState GetPinStateByName(int vectorIndex, int scanIndex, string pinName, int edgeXIndex)
        {
            PinStateLocation location = new PinStateLocation(vectorIndex, scanIndex, edgeXIndex,
                _pinNameToIndex[pinName]);
            return GetPinState(location);
        }

        /// <summary>
        /// Sets the specified pin state value.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="scanIndex">The scan index to set. -1 means template index. </param>
        /// <param name="pinName">The name of the pin.</param>
        /// <param name="edgeXIndex">The 0-based EdgeX index in the row.</param>
        /// <param name="pinState">The pin state to set.</param>
        public void SetPinStateByName(int vectorIndex, int scanIndex, string pinName, int edgeXIndex, PinState pinState)
        {
            PinStateLocation pinStateLocation = new PinStateLocation(vectorIndex, scanIndex, edgeXIndex,
                _pinNameToIndex[pinName]);
            SetPinState(pinStateLocation, pinState);
        }

        /// <summary>
        /// Gets the current pin states corresponding to the specified rowIndex and <see cref="PinItem"/> (converted to a
        /// string).
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="scanIndex">The 0-based scan index in the pattern. -1 means template index.</param>
        /// <param name="pinItemIndex">The 0-based index of the pin item.</param>
        /// <param name="edgeXIndex">The 0-based EdgeX index in the row.</param>
        public string GetPinItemPinStatesAsString(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
        {
            PinState[] pinStates = GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
            bool usedInvalidStateCharacters;
            return PinStateConverter.PinStatesToString(PinItems[pinItemIndex].Format, pinStates, out usedInvalidStateCharacters, true);
        }

        /// <summary>
        /// Gets the current pin states corresponding to the specified rowIndex and <see cref="PinItem"/> (converted to a
        /// string). Returns a string that can be used for reverse compiling (allows specifiers or prefixes that are required to reverse compile correctly).
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="scanIndex">The 0-based scan index in the pattern. -1 means template index.</param>
        /// <param name="pinItemIndex">The 0-based index of the pin item.</param>
        /// <param name="edgeXIndex">The 0-based EdgeX index in the row.</param>
        public string GetPinItemPinStatesForReverseCompiling(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex)
        {
            bool templateRowOfPartiallyScanVectorWithScanPins = false;
            if (scanIndex == -1 && IsScanVector(vectorIndex))
            {
                PinItem pinItem = _pinItems[pinItemIndex];
                int maxPinIndex = pinItem.StartIndex + pinItem.GetTotalPinCount();
                for (int pinIndex = pinItem.StartIndex; pinIndex < maxPinIndex; pinIndex++)
                {
                    if (IsScanPin(pinIndex))
                    {
                        // Edge 0 always counts. A later edge counts only while it is within that
                        // scan pin's multiplier.
                        if (edgeXIndex == 0 || edgeXIndex < GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex))
                        {
                            templateRowOfPartiallyScanVectorWithScanPins = true;
                            break;
                        }
                    }
                }
            }

            PinState[] pinStates = GetPinItemPinStates(vectorIndex, scanIndex, pinItemIndex, edgeXIndex);
            bool usedInvalidStateCharacters;
            return PinStateConverter.PinStatesToString(PinItems[pinItemIndex].Format, pinStates, 
                out usedInvalidStateCharacters, !templateRowOfPartiallyScanVectorWithScanPins);
        }
        
        /// <summary>
        /// Gets the scan pin states for the specified scan pin at the specified vector data location for a range of scan items. Returns a string that can 
        /// be used for reverse compiling (allows specifiers or prefixes that are required to reverse compile correctly).
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="scanIndex">The 0-based scan index in the pattern. Must be valid.</param>
        /// <param name="pinName">The name of a scan pin.</param>
        /// <param name="count">The number of scan items to retrieve pin state data from. Cannot be greater than the number of scan items for the vector containing the specified scan index.</param>
        public string GetScanPinStatesForScanItemsForReverseCompiling(int vectorIndex, int scanIndex, string pinName, int count)
        {
            int pinIndex = _pinNameToIndex[pinName];
            if (!IsScanPin(pinIndex))
            {
                throw new InvalidOperationException();
            }
            if (scanIndex < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(scanIndex));
            }
            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }
            if (GetVectorScanCount(vectorIndex) - scanIndex < count)
            {
                throw new ArgumentException();
            }

            int effectiveEdgeMultiplier = GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex);
            int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);
            // Only used edges are collected. With multiplier 2, effective multiplier 1 and 3
            // scans, 3 states are read from s, s + 2 and s + 4, where s is the first scan's start.
            PinState[] pinStates = new PinState[count * effectiveEdgeMultiplier];
            int pinStatesIdx = 0;
            int startingPinStateIndex = GetPinStateIndex(vectorIndex, scanIndex, 0);
            for (int i = 0; i < count; i++)
            {
                for (int edgeXIndex = 0; edgeXIndex < displayEdgeMultiplier; edgeXIndex++)
                {
                    if (edgeXIndex < effectiveEdgeMultiplier)
                    {
                        pinStates[pinStatesIdx++] = _pinColumnData[pinIndex][startingPinStateIndex++];
                    }
                    else
                    {
                        startingPinStateIndex++;
                    }
                }
            }

            return PinStateConverter.PinStatesToString(PinGroupFormat.Binary, pinStates, true);
        }

        /// <summary>
        /// Gets the pin state corresponding to the specified location as a character.
        /// </summary>
        public string GetPinStateAsString(PinStateLocation pinStateLocation)
        {
            return PinStateConverter.PinStateToString(GetPinState(pinStateLocation), true);
        }

        /// <summary>
        /// Returns the largest expected value-full (i.e. Not Unused, Ignore, or Unknown) PinItem length
        /// </summary>
        /// <param name="pinItemIndex">The pin item index.</param>
        /// <returns>Largest PinItem value length</returns>
        public int GetLargestVectorFormattedPinItemLength(int pinItemIndex)
        {
            ushort pinCount = PinItems[pinItemIndex].GetTotalPinCount();
            int pinItemLength;
            if (PinItems[pinItemIndex].Format == PinGroupFormat.Hexadecimal)
            {
                // Hexadecimal needs one digit per 4 pins, rounded up, plus 2. For example, 10 pins
                // gives 3 + 2 = 5.
                pinItemLength = pinCount / 4;
                if (pinCount % 4 != 0)
                {
                    pinItemLength++;
                }
                pinItemLength += 2;
            }
            else if (PinItems[pinItemIndex].Format == PinGroupFormat.UnsignedDecimal)
            {
                // The digit count of 2^pinCount - 1, plus 2. BigInteger keeps this exact for pin
                // counts beyond 64. For example, 8 pins gives 255, so 3 + 2 = 5.
                pinItemLength = (int) BigInteger.Log10((new BigInteger(1) << pinCount) - 1) + 1;
                pinItemLength += 2;
            }
            else
            {
                // Binary uses one character per pin.
                pinItemLength = pinCount;
            }

            return pinItemLength;
        }

        /// <summary>
        /// Gets the effective edge multipliers of the pins of a pin item, replacing the passed array only if they differ.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index in the pattern.</param>
        /// <param name="pinItemIndex">The 0-based index of the pin item.</param>
        /// <param name="pinItemEdgeX">Array which may be replaced.</param>
        /// <param name="isDifferent">True if array has been updated, False otherwise</param>
        public void GetEdgeX(int vectorIndex, int pinItemIndex, ref int[] pinItemEdgeX, out bool isDifferent)
        {
            int startPinIndex = PinItems[pinItemIndex].StartIndex;
            int totalPinCount = PinItems[pinItemIndex].GetTotalPinCount();
            int[] edgeMultipliers = new int[totalPinCount];
            for (int pinIndex = 0; pinIndex < totalPinCount; pinIndex++)
            {
                int associatedPin = pinIndex + startPinIndex;
                edgeMultipliers[pinIndex] = GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, associatedPin);
            }

            // A new array is assigned only when a value differs, so callers can also spot a change
            // by reference.
            isDifferent = !pinItemEdgeX.SequenceEqual(edgeMultipliers);

            if (isDifferent)
            {
                pinItemEdgeX = edgeMultipliers;
            }
        }

        /// <summary>
        /// Returns the maximum edge multiplier used by any pin in the pattern.
        /// </summary>
        public int MaxEdgeMultiplierUsed
        {
            get
            {
                // Update the max edge multiplier used, if we need to.
                if (_maxEdgeMultiplierUsedNeedsUpdating)
                {
                    // Slots 0 and 1 are never examined, so the result is at least 1 even with no
                    // pins. Each pin tests only multipliers above the current best.
                    _maxEdgeMultiplierUsed = 1;
                    for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
                    {
                        for (int edgeMultiplier = MaxEdgeX; edgeMultiplier > _maxEdgeMultiplierUsed; edgeMultiplier--)
                        {
                            if (_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][edgeMultiplier] != 0)
                            {
                                _maxEdgeMultiplierUsed = edgeMultiplier;
                            }
                        }
                    }
                    _maxEdgeMultiplierUsedNeedsUpdating = false;
                }
                return _maxEdgeMultiplierUsed;
            }
        }

        #endregion

        /// <summary>
        /// Returns the pin state index of a location specified by vector, scan (-1 for the template row) and edgeX
        /// indices.
        /// </summary>
        public int GetPinStateIndex(int vectorIndex, int scanIndex, int edgeXIndex)
        {
            return _rowVectorMapper.GetPinStateIndex(vectorIndex, scanIndex, edgeXIndex);
        }

        /// <summary>
        /// Returns the vector item index (a vector or a scan) of a location specified by vector and scan
        /// indices (use -1 to get the index corresponding to the vector).
        /// </summary>
        public int GetVectorItemIndex(int vectorIndex, int scanIndex)
        {
            return _rowVectorMapper.GetVectorItemIndex(vectorIndex, scanIndex);
        }

        /// <summary>
        /// Gets the pin state index value for vector insertion only. Do not call for higher order
        /// functions that are not inserting vectors.
        /// </summary>
        private int GetPinStateIndexForVectorInsertion(int vectorIndexForInsertion)
        {
            // Appending past the last vector has no vector to look up, so the current column
            // length is the insertion point.
            if (vectorIndexForInsertion == VectorCount)
            {
                return _rowVectorMapper.PinStateCount;
            }
            else
            {
                return GetPinStateIndex(vectorIndexForInsertion, -1, 0);
            }
        }

        /// <summary>
        /// Gets the pin state index value for scan item insertion. Do not call for higher order
        /// functions that are not inserting scan items.
        /// </summary>
        private int GetPinStateIndexForScanItemInsertion(int vectorIndex, int scanIndexForInsertion)
        {
            if (scanIndexForInsertion < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(scanIndexForInsertion));
            }
            int previousScanCount = GetVectorScanCount(vectorIndex);
            if (scanIndexForInsertion == previousScanCount)
            {
                // Special case of appending beyond end of last scan item (so vector matches range).
                return GetPinStateIndex(vectorIndex, previousScanCount - 1, 0)
                    + GetVectorDisplayEdgeMultiplier(vectorIndex);
            }
            return GetPinStateIndex(vectorIndex, scanIndexForInsertion, 0);
        }

        /// <summary>
        /// Gets the effective edge multiplier for the specified pin at the vector corresponding to the
        /// <paramref name="vectorIndex"/> parameter. The effective edge multiplier may differ from the display
        /// edge multiplier. For example, for a pin whose effective edge multiplier is 1 on a vector whose
        /// display edge multiplier is 2, there will be useless cells for the rows corresponding
        /// to edgeXIndex's 1 and beyond.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index for the vector in question.</param>
        /// <param name="pinIndex">The 0-based pin index for the pin in question.</param>
        /// <returns>The effective edge multiplier.</returns>
        public int GetEffectiveEdgeMultiplierAtVectorAndPin(int vectorIndex, int pinIndex)
        {
            // A scan pin on a scan vector has an all-Unused template row. Its multiplier is
            // therefore measured on scan row 0, which is why the stats for such pins always follow
            // scan row 0.
            int pinStateIndex = GetPinStateIndex(vectorIndex, 
                IsScanPin(pinIndex) && IsScanVector(vectorIndex) ? 0 : -1, 0);
            int displayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);
            return GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(pinStateIndex, pinIndex, displayEdgeMultiplier);
        }

        /// <summary>
        /// Gets the effective edge multiplier for the specified vector.
        /// The effective edge multiplier may differ from the display
        /// edge multiplier. For example, for a vector with a
        /// display edge multiplier is 2, all pins may have an effective edge multiplier of 1,
        /// so the effective edge multiplier would be 1.
        /// </summary>
        /// <param name="vectorIndex">The 0-based vector index for the vector in question.</param>
        /// <returns>The effective edge multiplier.</returns>
        public int GetEffectiveEdgeMultiplierAtVector(int vectorIndex)
        {
            // Starts at 1, so a pattern with no pins reports 1.
            int higherEffectiveEdgeMultiplier = 1;
            for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
            {
                higherEffectiveEdgeMultiplier = Math.Max(higherEffectiveEdgeMultiplier, GetEffectiveEdgeMultiplierAtVectorAndPin(vectorIndex, pinIndex));
            }
            return higherEffectiveEdgeMultiplier;
        }

        /// <summary>
        /// Gets the effective edge multiplier for the specified pin a pin state index corresponding
        /// to the row for the pin in question. The effective edge multiplier may differ from the display
        /// edge multiplier. For example, for a pin whose effective edge multiplier is 1 on a vector whose
        /// display edge multiplier is 2, there will be useless cells for the rows corresponding
        /// to edgeXIndex's 1 and beyond.
        /// </summary>
        /// <param name="pinStateIndex">The 0-based pin state index corresponding to the row for the pin in question (the template
        /// row for parallel and scan table vectors, the 0th scan row for scan vectors).</param>
        /// <param name="pinIndex">The 0-based pin index for the pin in question.</param>
        /// <param name="displayEdgeMultiplier">The display edge multiplier to use to compute the effective edge multiplier.</param>
        /// <returns>The effective edge multiplier.</returns>
        public int GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(int pinStateIndex, int pinIndex, int displayEdgeMultiplier)
        {
            return GetEffectiveEdgeMultiplierAtPinStateIndex(_pinColumnData[pinIndex], pinStateIndex, displayEdgeMultiplier);
        }

        /// <summary>
        /// Gets the effective edge multiplier at the specified pin state index - the number of consecutive non-Unused states in a row.
        /// </summary>
        /// <param name="currentPinList">The pin states for the pin whose edge multiplier is being queried.</param>
        /// <param name="pinStateIndex">The 0-based pin state index corresponding to the row for the pin in question (the template row for parallel and
        /// scan table vectors, the 0th scan row for scan vectors).</param>
        /// <param name="displayEdgeMultiplier">The display edge multiplier to use to compute the effective edge multiplier.</param>
        /// <returns>The effective edge multiplier.</returns>
        private static int GetEffectiveEdgeMultiplierAtPinStateIndex(
            AutoCompressedList<PinState> currentPinList, int pinStateIndex, int displayEdgeMultiplier)
        {
            int effectiveEdgeMultipler = 0;

            // This counts only leading non-Unused states, stopping at the first Unused or after
            // displayEdgeMultiplier states. [H, Unused] gives 1, and [Unused, H] gives 0.
            for (int edgeIndex = pinStateIndex;
                 edgeIndex < pinStateIndex + displayEdgeMultiplier && 
                 currentPinList[edgeIndex] != PinState.Unused;
                 edgeIndex++)
            {
                effectiveEdgeMultipler++;
            }

            return effectiveEdgeMultipler;
        }

        /// <summary>
        /// Changes the vector display edge multiplier.
        /// </summary>
        /// <param name="vectorIndex">The vector index where the vector display edge multiplier changed.</param>
        /// <param name="newDisplayEdgeMultiplier">The new display edge multiplier.</param>
        /// <param name="previouslyTruncatedPinStatesToRestore">The pin states for the vector previously truncated. This field must be non-null if <paramref name="newDisplayEdgeMultiplier"/>
        /// is greater than the vector's edge multiplier. This field must be null if <paramref name="newDisplayEdgeMultiplier"/>
        /// is less than the vector's edge multiplier.</param>
        /// <param name="getTruncatedData">
        /// Indicates whether the method should return the pin state data that was truncated, for use in an Undo operation, when the operation
        /// truncates pin states.
        /// </param>
        /// <returns>The pin state data that was truncated, for use in an Undo operation. This data is only returned when <paramref name="newDisplayEdgeMultiplier"/> is
        /// less than the vector's edge multiplier.</returns>
        public VectorPinStateDataForTransaction ChangeVectorDisplayEdgeMultiplier(int vectorIndex, int newDisplayEdgeMultiplier,
            VectorPinStateDataForTransaction previouslyTruncatedPinStatesToRestore, bool getTruncatedData)
        {
            if (newDisplayEdgeMultiplier < 1 || newDisplayEdgeMultiplier > MaxEdgeX)
            {
                throw new ArgumentOutOfRangeException(nameof(newDisplayEdgeMultiplier));
            }
            int oldDisplayEdgeMultiplier = GetVectorDisplayEdgeMultiplier(vectorIndex);
            if (newDisplayEdgeMultiplier == oldDisplayEdgeMultiplier)
            {
                // An unchanged multiplier returns null and touches nothing.
                return null;
            }
            VectorPinStateDataForTransaction deletedPinStates = null;
            int scanCount = GetVectorScanCount(vectorIndex);
            int firstRowPinStateIndex = GetPinStateIndex(vectorIndex, -1, 0);
            if (newDisplayEdgeMultiplier > oldDisplayEdgeMultiplier)
            {
                // The growth adds (new - old) states for the template row and for each scan row.
                // For example, going from 1 to 2 on a vector with 3 scans adds 4 states to every
                // pin column.
                if (MaxRowCount - _rowVectorMapper.PinStateCount < ((newDisplayEdgeMultiplier - oldDisplayEdgeMultiplier) * (scanCount + 1)))
                {
                    // The growth is checked against the row limit before any column changes.
                    throw new ModelInputValidationException(string.Format(CultureInfo.CurrentCulture,
                        ErrorStrings.EditOperationWouldExceedMaxRows, MaxRowCount));
                }

                // Insert to grow.
                if (previouslyTruncatedPinStatesToRestore != null)
                {
                    // We're doing Undo on a shrink.
                    bool isScanVectorCollapsed = IsScanVectorCollapsed(vectorIndex);
                    // Undoing a shrink replaces the whole vector with the saved states at the
                    // larger multiplier. The collapsed state is read first because deleting the
                    // vector discards it.
                    DeleteVector(vectorIndex);
                    ReinsertDeletedVector(vectorIndex, newDisplayEdgeMultiplier, scanCount, previouslyTruncatedPinStatesToRestore, isScanVectorCollapsed);
                }
                else
                {
                    for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
                    {
                        for (int scanIndex = -1; scanIndex < scanCount; scanIndex++)
                        {
                            // Rows before this one have already grown, so each row's start uses
                            // the new multiplier, and Unused cells go after the old edges. For
                            // example, going from 1 to 2 at index 10 with 2 scans inserts at 11,
                            // 13 and 15. Trailing Unused cells do not change any leading count, so
                            // growing needs no stats update.
                            int rowOffset = firstRowPinStateIndex + (scanIndex + 1) * newDisplayEdgeMultiplier;
                            for (int offsetWithinNewRow = oldDisplayEdgeMultiplier; offsetWithinNewRow < newDisplayEdgeMultiplier; offsetWithinNewRow++)
                            {
                                _pinColumnData[pinIndex].Insert(rowOffset + offsetWithinNewRow, PinState.Unused);
                            }
                        }
                    }
                }
            }
            else
            {
                // Delete to shrink.
                int numToDeleteEachTime = oldDisplayEdgeMultiplier - newDisplayEdgeMultiplier;

                if (getTruncatedData)
                {
                    // The truncated states are captured before any removal, at the old multiplier.
                    deletedPinStates = GetVectorPinStateDataForTransaction(vectorIndex);
                }

                for (int pinIndex = 0; pinIndex < _pinColumnData.Count; pinIndex++)
                {
                    bool isScanPin = IsScanPin(pinIndex);
                    // The old multiplier must be removed from the stats before the states are cut,
                    // because the removal can change the leading non-Unused count. For scan pins
                    // on a scan vector it is measured on scan row 0, which starts
                    // oldDisplayEdgeMultiplier states after the template row.
                    int pinStateIndexForStat = scanCount > 0 & isScanPin ? firstRowPinStateIndex + oldDisplayEdgeMultiplier : firstRowPinStateIndex;
                    int edgeMultiplier = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(pinStateIndexForStat, pinIndex, oldDisplayEdgeMultiplier);
                    if (--_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][edgeMultiplier] == 0)
                    {
                        _maxEdgeMultiplierUsedNeedsUpdating = true;
                    }
                    for (int scanIndex = -1; scanIndex < scanCount; scanIndex++)
                    {
                        // Rows before this one have already shrunk, so each row's start uses the
                        // new multiplier and the cut starts right after the kept edges. For
                        // example, going from 2 to 1 at index 10 with 1 scan removes index 11,
                        // then index 12, which was 13 before the first removal.
                        int rowOffset = firstRowPinStateIndex + (scanIndex + 1) * newDisplayEdgeMultiplier;
                        _pinColumnData[pinIndex].RemoveRange(rowOffset + newDisplayEdgeMultiplier, numToDeleteEachTime);
                    }

                    // New edge multiplier will change only if there is only one row to check.
                    pinStateIndexForStat = scanCount > 0 & isScanPin ? firstRowPinStateIndex + newDisplayEdgeMultiplier : firstRowPinStateIndex;
                    // The effective multiplier can only drop, and only if the cut removed a used
                    // edge.
                    edgeMultiplier = GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(pinStateIndexForStat, pinIndex, newDisplayEdgeMultiplier);
                    if (_numVectorsOfEachEdgeMultiplierPerPin[pinIndex][edgeMultiplier]++ == 0)
                    {
                        _maxEdgeMultiplierUsedNeedsUpdating = true;
                    }
                }
            }
            // The mapper learns the new multiplier only after the column edits, because
            // GetPinStateIndex above relied on the old layout. On the undo path it already holds
            // this value from ReinsertDeletedVector.
            _rowVectorMapper.SetVectorDisplayEdgeMultiplier(vectorIndex, newDisplayEdgeMultiplier);
            return deletedPinStates;
        }

        /// <summary>
        /// Gets the display edge multiplier for the specified vector.
        /// </summary>
        public int GetVectorDisplayEdgeMultiplier(int vectorIndex)
        {
            return _rowVectorMapper.GetVectorDisplayEdgeMultiplier(vectorIndex);
        }
    }
}
