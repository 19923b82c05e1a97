/*
 * Maps vector indices to and from three derived index spaces: display rows, vector items and pin
 * states. A vector is either parallel or has a scan count, and each vector also has an edge
 * multiplier and a collapsed flag. Vectors sit in one shared compressed list cut into consecutive
 * blocks; blocks hold global start indices and their vectors hold block-relative ones. A lookup
 * binary-searches the blocks, then the vectors, then uses arithmetic within the vector. Each
 * change refreshes the later vectors of its block, then the later blocks, through the index
 * accessors. Blocks split when they pass the maximum size and are merged or removed when they fall
 * below an eighth of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using NationalInstruments.Core;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// This class provides mappings between vectors, rows, scan vector data pin states and vector item indices.
    /// </summary>
    internal class RowVectorMapper
    {
        #region Fields

        // Set from the constructor and will not be changed
        private readonly int _maxBlockSizeInVectors;

        // These values are derived from maximum block size
        private readonly int _minBlockSizeInVectors;
        /// <summary>
        /// The minimum block size is the maximum divided by this value. With the default maximum of
        /// 10000, a block under 1250 vectors is merged with its successor. The constructor rejects
        /// maximums below this value so that the minimum is at least 1.
        /// </summary>
        private const int MinItemsPerBlockFraction = 8;

        /// <summary>
        /// Every block-level accessor below is handed this list, and UpdateStartIndices, AddBlock
        /// and SplitBlockIfNeeded iterate it so that all four kinds of block start index are
        /// refreshed together. Static field initializers run in textual order, so this list has to
        /// stay declared above the accessors that receive it.
        /// </summary>
        private static readonly List<RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper>> IndexAccessors =
            new List<RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper>>();
        /// <summary>
        /// Locates blocks by their first global vector index. The setter returns the item so that
        /// the same delegate shape also serves the BlockVector struct accessors, where a modified
        /// copy must be handed back. The flag is false because collapsing or expanding never
        /// changes vector counts.
        /// </summary>
        private static readonly RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper> VectorIndexAccessor =
            new RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper>(
                block => block.VectorStartIndex,
                (block, startIndex) =>
                {
                    block.VectorStartIndex = startIndex;
                    return block;
                },
                block => block.BlockVectorCount,
                parent => parent.VectorCount,
                false,
                IndexAccessors);

        /// <summary>
        /// Vector items are one per parallel or collapsed vector and one per scan for an expanded
        /// scan vector, so collapsing changes the count and the flag is true.
        /// </summary>
        private static readonly RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper> VectorItemIndexAccessor =
            new RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper>(
                block => block.VectorItemStartIndex,
                (block, startIndex) =>
                {
                    block.VectorItemStartIndex = startIndex;
                    return block;
                },
                block => block.BlockVectorItemCount,
                parent => parent.VectorItemCount,
                true,
                IndexAccessors);

        /// <summary>
        /// Display rows take the flag true, since a collapsed scan vector shows only
        /// DisplayEdgeMultiplier rows instead of (ScanCount + 1) times that many.
        /// </summary>
        private static readonly RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper> RowIndexAccessor =
            new RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper>(
                block => block.RowStartIndex,
                (block, startIndex) =>
                {
                    block.RowStartIndex = startIndex;
                    return block;
                },
                block => block.BlockRowCount,
                parent => parent.RowCount,
                true,
                IndexAccessors);

        /// <summary>
        /// Pin states are always (ScanCount + 1) * DisplayEdgeMultiplier per vector, collapsed or
        /// not, hence false.
        /// </summary>
        private static readonly RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper> PinStateIndexAccessor =
            new RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper>(
                block => block.PinStateStartIndex,
                (block, startIndex) =>
                {
                    block.PinStateStartIndex = startIndex;
                    return block;
                },
                block => block.BlockPinStateCount,
                parent => parent.PinStateCount,
                false,
                IndexAccessors);

        #endregion

        #region Block class definition

        /// <summary>
        /// A window onto a consecutive run of the shared BlockVector list. Its vector start is the
        /// slice's own start, while its row, vector item and pin state starts are global offsets
        /// written by the mapper's accessors. The vectors inside store starts relative to the
        /// block, so a global index is the block start plus the vector's block-relative start plus
        /// the position within the vector.
        /// </summary>
        private class RowVectorMapperBlock
        {
            #region Static fields

            /// <summary>
            /// The same pattern one level down: these refresh the block-relative starts stored in
            /// each BlockVector. No vector accessor is needed here because a vector's position in
            /// the slice already is its block-relative vector index.
            /// </summary>
            private static readonly List<RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock>> BlockIndexAccessors
                = new List<RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock>>();

            private static readonly RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock> BlockVectorItemIndexAccessor =
                new RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock>(
                    blockVector => blockVector.BlockVectorItemStartIndex,
                    (blockVector, startIndex) =>
                    {
                        blockVector.BlockVectorItemStartIndex = startIndex;
                        return blockVector;
                    },
                    blockVector => blockVector.BlockVectorVectorItemCount,
                    parent => parent.BlockVectorItemCount,
                    true,
                    BlockIndexAccessors);

            private static readonly RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock> BlockRowIndexAccessor =
                new RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock>(
                    blockVector => blockVector.BlockRowStartIndex,
                    (blockVector, startIndex) =>
                    {
                        blockVector.BlockRowStartIndex = startIndex;
                        return blockVector;
                    },
                    blockVector => blockVector.BlockVectorRowCount,
                    parent => parent.BlockRowCount,
                    true,
                    BlockIndexAccessors);

            private static readonly RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock> BlockPinStateIndexAccessor =
                new RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock>(
                    blockVector => blockVector.BlockPinStateStartIndex,
                    (blockVector, startIndex) =>
                    {
                        blockVector.BlockPinStateStartIndex = startIndex;
                        return blockVector;
                    },
                    blockVector => blockVector.BlockVectorPinStateCount,
                    parent => parent.BlockPinStateCount,
                    false,
                    BlockIndexAccessors);

            #endregion

            #region Fields


            /// <summary>
            /// Because a block's vector start is the start of this slice, refreshing the vector
            /// accessor for later blocks after an insert or removal is also what moves their
            /// windows over the shared list.
            /// </summary>
            private readonly AutoCompressedListSlice<BlockVector> _blockVectors;

            #endregion

            #region Constructors

            /// <summary>
            /// Builds a slice over no list; within this file every block is created with the shared
            /// list instead.
            /// </summary>
            public RowVectorMapperBlock()
                : this(null)
            {
            }

            public RowVectorMapperBlock(AutoCompressedList<BlockVector> allBlockVectors)
            {
                // A new block covers zero vectors at position 0; AddBlock or Split then moves the
                // window into place.
                _blockVectors = new AutoCompressedListSlice<BlockVector>(allBlockVectors, 0, 0);
            }

            #endregion

            #region Read-only properties

            /// <summary>
            /// The total of one index kind within the block is the next start after the last
            /// vector, which equals the sum of all vector counts because block-relative starts
            /// begin at 0. An empty block yields 0.
            /// </summary>
            private int GetSpecificIndexCount(RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock> indexAccessor)
            {
                return _blockVectors.Count > 0 ? indexAccessor.GetNextStartIndex(_blockVectors[_blockVectors.Count - 1]) : 0;
            }

            #endregion

            #region Writable properties

            /// <summary>
            /// Setting the vector start moves the slice's window over the shared list without
            /// changing its count.
            /// </summary>
            public int VectorStartIndex
            {
                get { return _blockVectors.StartIndex; }
                set { _blockVectors.AdjustSlice(startIndex: value); }
            }

            /// <summary>
            /// Global start of this block's first vector item, written by the mapper's accessors
            /// together with the row and pin state starts below.
            /// </summary>
            public int VectorItemStartIndex { get; set; }

            public int RowStartIndex { get; set; }

            public int PinStateStartIndex { get; set; }

            #endregion

            #region Available only when outside of block adjust mode

            public int BlockVectorCount => _blockVectors.Count;

            /// <summary>
            /// Cached totals recomputed by UpdateBlockCounts; every method that changes a vector
            /// ends by refreshing them.
            /// </summary>
            public int BlockVectorItemCount { get; private set; }

            public int BlockRowCount { get; private set; }

            public int BlockPinStateCount { get; private set; }

            #endregion

            #region Private methods

            /// <summary>
            /// Finds the vector in this block that contains a block-relative index of the given
            /// kind. Every BlockVector has at least one row, one vector item and one pin state, so
            /// the starts strictly increase. When the search misses, the negative result is the
            /// complement of the insertion point, and one less than that is the last vector
            /// starting before the index. Example with row starts 0, 2, 8 and index 5: the search
            /// gives ~2, so the result is vector 1 with local row 5 - 2 = 3.
            /// </summary>
            private void GetBlockVectorInfoForBlockSpecificIndex(RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock> indexAccessor,
                int blockSpecificIndex, out int blockVectorIndex, out BlockVector blockVector, out int blockVectorSpecificIndex)
            {
                if (blockSpecificIndex < 0 || blockSpecificIndex >= indexAccessor.GetParentCount(this))
                    throw new ArgumentOutOfRangeException(nameof(blockSpecificIndex));

                blockVectorIndex = indexAccessor.BinarySearch(_blockVectors, blockSpecificIndex);
                if (blockVectorIndex < 0)   // not found?
                    blockVectorIndex = ~blockVectorIndex - 1;
                blockVector = _blockVectors[blockVectorIndex];
                blockVectorSpecificIndex = blockSpecificIndex - indexAccessor.GetStartIndex(blockVector);
            }

            #endregion

            #region Methods

            /// <summary>
            /// Converts a row inside the block to a block vector, a scan and an edge: locate the
            /// vector, then split its local row by the edge multiplier.
            /// </summary>
            public void GetBlockVectorBasedIndicesFromBlockRowIndex(int blockRowIndex, out int blockVectorIndex, out int scanIndex, out int edgeXIndex)
            {
                GetBlockVectorInfoForBlockSpecificIndex(BlockRowIndexAccessor, blockRowIndex,
                    out blockVectorIndex, out var blockVector, out var blockVectorRowIndex);

                blockVector.GetScanAndEdgeXIndices(BlockRowIndexAccessor, blockVectorRowIndex, out scanIndex, out edgeXIndex);
            }

            /// <summary>
            /// The vector item variant has no edge index, because each vector item stands for a
            /// whole scan or a whole vector.
            /// </summary>
            public void GetBlockVectorBasedIndicesFromBlockVectorItemIndex(int blockVectorItemIndex, out int blockVectorIndex, out int scanIndex)
            {
                GetBlockVectorInfoForBlockSpecificIndex(BlockVectorItemIndexAccessor, blockVectorItemIndex,
                    out blockVectorIndex, out var blockVector, out var blockVectorVectorItemIndex);

                scanIndex = blockVector.GetScanIndexForBlockVectorVectorItemIndex(blockVectorVectorItemIndex);
            }

            public void GetBlockVectorBasedIndicesFromBlockPinStateIndex(int blockPinStateIndex, out int blockVectorIndex, out int scanIndex, out int edgeXIndex)
            {
                GetBlockVectorInfoForBlockSpecificIndex(BlockPinStateIndexAccessor, blockPinStateIndex,
                    out blockVectorIndex, out var blockVector, out var blockVectorPinStateIndex);

                blockVector.GetScanAndEdgeXIndices(BlockPinStateIndexAccessor, blockVectorPinStateIndex, out scanIndex, out edgeXIndex);
            }

            /// <summary>
            /// Takes the local row within the vector and adds that vector's block-relative row
            /// start; the mapper then offsets the result by the block's RowStartIndex.
            /// </summary>
            public int GetBlockRowIndex(int blockVectorIndex, int scanIndex, int edgeXIndex)
            {
                var blockVector = _blockVectors[blockVectorIndex];
                return blockVector.GetRowOrPinStateIndex(BlockRowIndexAccessor, scanIndex, edgeXIndex) + blockVector.BlockRowStartIndex;
            }

            public int GetBlockPinStateIndex(int blockVectorIndex, int scanIndex, int edgeXIndex)
            {
                var blockVector = _blockVectors[blockVectorIndex];
                return blockVector.GetRowOrPinStateIndex(BlockPinStateIndexAccessor, scanIndex, edgeXIndex) + blockVector.BlockPinStateStartIndex;
            }

            public int GetBlockVectorItemIndex(int blockVectorIndex, int scanIndex)
            {
                var blockVector = _blockVectors[blockVectorIndex];
                return blockVector.GetBlockVectorVectorItemIndexForScanIndex(scanIndex) + blockVector.BlockVectorItemStartIndex;
            }

            public int GetVectorDisplayEdgeMultiplier(int blockVectorIndex)
            {
                return _blockVectors[blockVectorIndex].DisplayEdgeMultiplier;
            }

            /// <summary>
            /// The stored struct is replaced by an updated copy. This vector's own starts do not
            /// move, so only the starts of the following vectors and the block totals are
            /// recomputed. Values above 255 throw from the checked byte conversion in BlockVector.
            /// </summary>
            public void SetVectorDisplayEdgeMultiplier(int blockVectorIndex, int displayEdgeMultiplier)
            {
                if (displayEdgeMultiplier < 1)
                    throw new ArgumentOutOfRangeException(nameof(displayEdgeMultiplier));

                var blockVector = _blockVectors[blockVectorIndex];
                if (blockVector.DisplayEdgeMultiplier != displayEdgeMultiplier)
                {
                    _blockVectors[blockVectorIndex] = blockVector.NewWithUpdatedDisplayEdgeMultiplier(displayEdgeMultiplier);
                    UpdateBlockVectorStartIndices(blockVectorIndex + 1);
                }
            }

            public int GetVectorScanCount(int blockVectorIndex)
            {
                return _blockVectors[blockVectorIndex].ScanCount;
            }

            /// <summary>
            /// A scan count of 0 turns the vector into a parallel vector, and
            /// NewWithUpdatedScanCount then also clears its collapsed flag. The mapper adjusts
            /// ScanVectorCount for such transitions.
            /// </summary>
            public void SetVectorScanCount(int blockVectorIndex, int scanCount)
            {
                if (scanCount < 0)
                    throw new ArgumentOutOfRangeException(nameof(scanCount));
                var blockVector = _blockVectors[blockVectorIndex];
                if (blockVector.ScanCount != scanCount)
                {
                    _blockVectors[blockVectorIndex] = blockVector.NewWithUpdatedScanCount(scanCount);
                    UpdateBlockVectorStartIndices(blockVectorIndex + 1);
                }
            }

            /// <summary>
            /// All count vectors are identical copies of one BlockVector whose start indices are
            /// -1. Refreshing from the insert position, not from the vector after it, fills those
            /// placeholders and shifts the vectors behind them. A count of 1 uses a single Insert;
            /// larger counts use a repeated InsertRange.
            /// </summary>
            public void InsertBlockVectors(int blockVectorIndex, int scanCount, int displayEdgeMultiplier,
                                           int count, bool isScanVectorCollapsed)
            {
                if (blockVectorIndex < 0 || blockVectorIndex > BlockVectorCount)
                    throw new ArgumentOutOfRangeException(nameof(blockVectorIndex));

                if (scanCount < 0)
                    throw new ArgumentOutOfRangeException(nameof(scanCount));
                if (displayEdgeMultiplier < 1)
                    throw new ArgumentOutOfRangeException(nameof(displayEdgeMultiplier));
                if (count < 0)
                    throw new ArgumentOutOfRangeException(nameof(count));

                if (count > 0)
                {
                    if (count == 1)
                    {
                        _blockVectors.Insert(blockVectorIndex, new BlockVector(scanCount, displayEdgeMultiplier, isScanVectorCollapsed));
                    }
                    else
                    {
                        _blockVectors.InsertRange(blockVectorIndex,
                            Enumerable.Repeat(new BlockVector(scanCount, displayEdgeMultiplier, isScanVectorCollapsed), count), count);
                    }
                    UpdateBlockVectorStartIndices(blockVectorIndex);
                }
            }

            /// <summary>
            /// Only the scan count changes. scanIndex is checked against the range 0 to ScanCount
            /// but is otherwise ignored, because the mapping records how many scans a vector has,
            /// not which ones. Inserting into a parallel vector makes it an expanded scan vector,
            /// since a parallel vector is never collapsed.
            /// </summary>
            public void InsertScanItems(int blockVectorIndex, int scanIndex, int count)
            {
                var blockVector = _blockVectors[blockVectorIndex];
                if (scanIndex < 0 || scanIndex > blockVector.ScanCount)
                    throw new ArgumentOutOfRangeException(nameof(scanIndex));
                if (count < 0)
                    throw new ArgumentOutOfRangeException(nameof(count));

                if (count > 0)
                {
                    _blockVectors[blockVectorIndex] = blockVector.NewWithUpdatedScanCount(blockVector.ScanCount + count);
                    UpdateBlockVectorStartIndices(blockVectorIndex + 1);
                }
            }

            /// <summary>
            /// Removal shifts the later vectors down to blockVectorIndex, so the refresh starts
            /// there. Asking for more vectors than remain from blockVectorIndex on throws
            /// ArgumentException.
            /// </summary>
            public void RemoveVectors(int blockVectorIndex, int count)
            {
                if (blockVectorIndex < 0)
                    throw new ArgumentOutOfRangeException(nameof(blockVectorIndex));

                if (count < 0)
                    throw new ArgumentOutOfRangeException(nameof(count));
                if (BlockVectorCount - blockVectorIndex < count)
                    throw new ArgumentException();

                if (count == 0)
                    return;

                _blockVectors.RemoveRange(blockVectorIndex, count);
                UpdateBlockVectorStartIndices(blockVectorIndex);
            }

            /// <summary>
            /// As with inserting, only the count is recorded. Removing every scan turns the vector
            /// into an uncollapsed parallel vector.
            /// </summary>
            public void RemoveScanItems(int blockVectorIndex, int scanIndex, int count)
            {
                var blockVector = _blockVectors[blockVectorIndex];
                if (scanIndex < 0)
                    throw new ArgumentOutOfRangeException(nameof(scanIndex));
                if (count < 0)
                    throw new ArgumentOutOfRangeException(nameof(count));
                if (blockVector.ScanCount - scanIndex < count)
                    throw new ArgumentException();

                if (count > 0)
                {
                    var scanCount = blockVector.ScanCount - count;
                    _blockVectors[blockVectorIndex] = blockVector.NewWithUpdatedScanCount(scanCount);
                    UpdateBlockVectorStartIndices(blockVectorIndex + 1);
                }
            }

            /// <summary>
            /// Moves the upper half of the vectors into a new block placed right after this one;
            /// with 10001 vectors this block keeps 5000 and the new one gets 5001. This block's
            /// vectors are a prefix, so they keep their relative starts and only the totals are
            /// refreshed. The new block's vectors are renumbered from 0. Its global row, item and
            /// pin state starts are left for the caller to set.
            /// </summary>
            public RowVectorMapperBlock Split(AutoCompressedList<BlockVector> allBlockVectors)
            {
                int splitStartIndex = BlockVectorCount / 2;
                int blockVectorCountForNewBlock = BlockVectorCount - splitStartIndex;

                var newBlock = new RowVectorMapperBlock(allBlockVectors);

                // Shrink this block first, so the new window can begin right after this block's
                // last remaining vector.
                _blockVectors.AdjustSlice(count: BlockVectorCount - blockVectorCountForNewBlock);
                UpdateBlockCounts();

                newBlock._blockVectors.AdjustSlice(startIndex: VectorStartIndex + BlockVectorCount, count: blockVectorCountForNewBlock);
                newBlock.UpdateBlockVectorStartIndices(0);

                return newBlock;
            }

            /// <summary>
            /// Absorbs the next block by widening this slice over its vectors, which already follow
            /// this block's vectors in the shared list. The next block is emptied and its totals
            /// are set to 0 so that RemoveBlock's assertion holds. The absorbed vectors still carry
            /// starts relative to the old block, so they are renumbered from their first position.
            /// </summary>
            public void Merge(RowVectorMapperBlock nextBlock)
            {
                int updateStartIndex = BlockVectorCount;
                _blockVectors.AdjustSlice(count: BlockVectorCount + nextBlock.BlockVectorCount);
                nextBlock._blockVectors.AdjustSlice(count: 0);
                nextBlock.UpdateBlockCounts();
                UpdateBlockVectorStartIndices(updateStartIndex);
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public bool IsScanVector(int blockVectorIndex)
            {
                return _blockVectors[blockVectorIndex].IsScanVector;
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public bool IsScanVectorCollapsed(int blockVectorIndex)
            {
                return _blockVectors[blockVectorIndex].IsScanVectorCollapsed;
            }

            /// <summary>
            /// Returns whether the flag changed, so that callers refresh later blocks only when
            /// needed. Throws for a parallel vector, which has no scans to collapse.
            /// </summary>
            public bool SetScanVectorCollapsedState(int blockVectorIndex, bool isScanVectorCollapsed)
            {
                var blockVector = _blockVectors[blockVectorIndex];
                if (!blockVector.IsScanVector)
                    throw new InvalidOperationException();

                if (isScanVectorCollapsed != blockVector.IsScanVectorCollapsed)
                {
                    _blockVectors[blockVectorIndex] = blockVector.NewWithUpdatedCollapsedState(isScanVectorCollapsed);
                    UpdateBlockVectorStartIndices(blockVectorIndex + 1, forScanCollapseOrExpand: true);
                    return true;
                }

                return false;
            }

            private void UpdateBlockCounts()
            {
                BlockVectorItemCount = GetSpecificIndexCount(BlockVectorItemIndexAccessor);
                BlockRowCount = GetSpecificIndexCount(BlockRowIndexAccessor);
                BlockPinStateCount = GetSpecificIndexCount(BlockPinStateIndexAccessor);
            }

            /// <summary>
            /// Refreshes every block-relative start kind from blockVectorIndex to the end of the
            /// block, then the totals that depend on the last vector. forScanCollapseOrExpand is
            /// passed on to each accessor.
            /// </summary>
            private void UpdateBlockVectorStartIndices(int blockVectorIndex, bool forScanCollapseOrExpand = false)
            {
                foreach (var blockIndexAccessor in BlockIndexAccessors)
                    blockIndexAccessor.UpdateStartIndices(_blockVectors, blockVectorIndex, forScanCollapseOrExpand);

                UpdateBlockCounts();
            }

            #endregion
        }

        /// <summary>
        /// One vector in compact form: scan count, edge multiplier in a byte, collapsed flag, and
        /// starts relative to its block. A scan count of 0 means a parallel vector. As a struct
        /// held in a compressed list, it is changed by building a copy and writing that copy back
        /// into the slice.
        /// </summary>
        private struct BlockVector
        {
            #region Fields

            public int BlockRowStartIndex { get; set; }
            public int BlockVectorItemStartIndex { get; set; }
            public int BlockPinStateStartIndex { get; set; }

            #endregion

            #region Condensed fields

            public int ScanCount { get; private set; }

            private byte _displayEdgeMultiplier;
            /// <summary>
            /// Stored as a byte; assigning a value above 255 throws OverflowException from the
            /// checked conversion.
            /// </summary>
            public int DisplayEdgeMultiplier
            {
                get { return _displayEdgeMultiplier; }
                private set { _displayEdgeMultiplier = checked((byte)value); }
            }

            public bool IsScanVectorCollapsed { get; private set; }

            #endregion

            #region Properties

            /// <summary>
            /// A vector has one group of DisplayEdgeMultiplier rows for itself and one group per
            /// scan, or only the first group when collapsed. Example: ScanCount 3 with multiplier 2
            /// gives 8 rows expanded and 2 collapsed, and a parallel vector with multiplier 2 has 2
            /// rows.
            /// </summary>
            public int BlockVectorRowCount => IsScanVectorCollapsed ? DisplayEdgeMultiplier : (ScanCount + 1) * DisplayEdgeMultiplier;

            /// <summary>
            /// An expanded scan vector has one item per scan; any other vector has a single item
            /// for the whole vector.
            /// </summary>
            public int BlockVectorVectorItemCount => (!IsScanVector || IsScanVectorCollapsed) ? 1 : ScanCount;

            /// <summary>
            /// Item i is scan i for an expanded scan vector. For any other vector, the only item,
            /// 0, maps to scan index -1, which stands for the vector's own first row group.
            /// </summary>
            public int GetScanIndexForBlockVectorVectorItemIndex(int blockVectorVectorItemIndex)
            {
                if (IsScanVector && !IsScanVectorCollapsed)
                {
                    if (blockVectorVectorItemIndex < 0 || blockVectorVectorItemIndex >= ScanCount)
                        throw new ArgumentOutOfRangeException(nameof(blockVectorVectorItemIndex));

                    return blockVectorVectorItemIndex;
                }

                if (blockVectorVectorItemIndex != 0)
                    throw new ArgumentOutOfRangeException(nameof(blockVectorVectorItemIndex));

                return -1;
            }

            /// <summary>
            /// Pin states ignore collapsing, so a collapsed vector still owns all (ScanCount + 1) *
            /// DisplayEdgeMultiplier of them.
            /// </summary>
            public int BlockVectorPinStateCount => (ScanCount + 1) * DisplayEdgeMultiplier;

            public bool IsScanVector => ScanCount > 0;

            #endregion

            #region Constructors

            /// <summary>
            /// Rejects negative scan counts, multipliers below 1, and a collapsed flag on a vector
            /// with no scans, so a parallel vector is never collapsed.
            /// </summary>
            public BlockVector(int scanCount, int displayEdgeMultiplier, bool isScanVectorCollapsed)
            {
                if (scanCount < 0)
                    throw new ArgumentOutOfRangeException(nameof(scanCount));
                if (displayEdgeMultiplier <= 0)
                    throw new ArgumentOutOfRangeException(nameof(displayEdgeMultiplier));
                if (scanCount == 0 & isScanVectorCollapsed)
                    throw new ArgumentOutOfRangeException(nameof(isScanVectorCollapsed));

                ScanCount = scanCount;
                _displayEdgeMultiplier = checked((byte)displayEdgeMultiplier);
                IsScanVectorCollapsed = isScanVectorCollapsed;

                // Set to something invalid, because we want to ensure that no new block vector goes uninitialized
                BlockRowStartIndex = -1;
                BlockVectorItemStartIndex = -1;
                BlockPinStateStartIndex = -1;
            }

            #endregion

            #region Methods to get updated copies

            /// <summary>
            /// Returns a modified copy. Dropping to 0 scans also clears the collapsed flag, keeping
            /// the copy in a state the constructor would accept.
            /// </summary>
            public BlockVector NewWithUpdatedScanCount(int scanCount)
            {
                if (scanCount < 0)
                    throw new ArgumentOutOfRangeException(nameof(scanCount));

                var newBlockVector = this;
                newBlockVector.ScanCount = scanCount;
                if (scanCount == 0)
                    newBlockVector.IsScanVectorCollapsed = false;

                return newBlockVector;
            }

            public BlockVector NewWithUpdatedDisplayEdgeMultiplier(int displayEdgeMultiplier)
            {
                if (displayEdgeMultiplier <= 0)
                    throw new ArgumentOutOfRangeException(nameof(displayEdgeMultiplier));

                var newBlockVector = this;
                newBlockVector.DisplayEdgeMultiplier = displayEdgeMultiplier;
                return newBlockVector;
            }

            public BlockVector NewWithUpdatedCollapsedState(bool isScanVectorCollapsed)
            {
                if (ScanCount == 0 & isScanVectorCollapsed)
                    throw new ArgumentOutOfRangeException(nameof(isScanVectorCollapsed));

                var newBlockVector = this;
                newBlockVector.IsScanVectorCollapsed = isScanVectorCollapsed;
                return newBlockVector;
            }

            #endregion

            #region Methods relevant for both rows and pin states

            /// <summary>
            /// Computes the local row or pin state index for a scan and an edge. Scan -1 addresses
            /// the vector's first group and scan s the group after that. Example with multiplier 2:
            /// scan 1, edge 1 gives 1 + 2 * 2 = 5. For rows, a collapsed vector only has the first
            /// group, so only scan -1 is accepted; pin states accept every scan.
            /// </summary>
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public int GetRowOrPinStateIndex(RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock> indexAccessor,
                                             int scanIndex, int edgeXIndex)
            {
                if (indexAccessor.AffectedByScanCollapsedState)
                {
                    if (IsScanVectorCollapsed && scanIndex != -1)
                        throw new ArgumentOutOfRangeException(nameof(scanIndex));
                }
                if (scanIndex < -1 || scanIndex >= ScanCount)
                    throw new ArgumentOutOfRangeException(nameof(scanIndex));

                if (edgeXIndex < 0 || edgeXIndex >= DisplayEdgeMultiplier)
                    throw new ArgumentOutOfRangeException(nameof(edgeXIndex));

                return edgeXIndex + (scanIndex + 1) * DisplayEdgeMultiplier;
            }

            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            public void GetScanAndEdgeXIndices(RowVectorMapperIndexAccessor<BlockVector, RowVectorMapperBlock> indexAccessor,
                                               int blockVectorRowOrPinStateIndex, out int scanIndex, out int edgeXIndex)
            {
                // Inverse of GetRowOrPinStateIndex. With multiplier 2, index 5 gives scan 5 / 2 -
                // 1 = 1 and edge 5 % 2 = 1, while indices 0 and 1 give scan -1. The bound uses the
                // accessor's count, so for rows a collapsed vector only yields scan -1.
                if (blockVectorRowOrPinStateIndex < 0 || blockVectorRowOrPinStateIndex >= indexAccessor.GetCount(this))
                    throw new ArgumentOutOfRangeException(nameof(blockVectorRowOrPinStateIndex));

                scanIndex = blockVectorRowOrPinStateIndex / DisplayEdgeMultiplier - 1;

                edgeXIndex = blockVectorRowOrPinStateIndex % DisplayEdgeMultiplier;
            }

            #endregion

            #region Methods relevant for vector data pin states only

            /// <summary>
            /// Inverse of GetScanIndexForBlockVectorVectorItemIndex: scan s of an expanded scan
            /// vector is item s, and scan -1 of any other vector is item 0.
            /// </summary>
            public int GetBlockVectorVectorItemIndexForScanIndex(int scanIndex)
            {
                if (IsScanVector && !IsScanVectorCollapsed)
                {
                    if (scanIndex < 0 || scanIndex >= ScanCount)
                        throw new ArgumentOutOfRangeException(nameof(scanIndex));

                    return scanIndex;
                }

                if (scanIndex != -1)
                    throw new ArgumentOutOfRangeException(nameof(scanIndex));

                return 0;
            }

            #endregion
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each total is the next start after the last block, or 0 when there are no blocks.
        /// </summary>
        public int VectorCount => GetSpecificIndexCount(VectorIndexAccessor);

        public int VectorItemCount => GetSpecificIndexCount(VectorItemIndexAccessor);

        public int RowCount => GetSpecificIndexCount(RowIndexAccessor);

        public int PinStateCount => GetSpecificIndexCount(PinStateIndexAccessor);

        /// <summary>
        /// The number of vectors with at least one scan, updated by each insert, removal and scan
        /// count change instead of being counted on demand.
        /// </summary>
        public int ScanVectorCount { get; private set; }

        #endregion

        #region Private fields and methods

        /// <summary>
        /// The blocks are consecutive windows over _allBlockVectors in vector order.
        /// </summary>
        private readonly List<RowVectorMapperBlock> _blocks = new List<RowVectorMapperBlock>();
        private readonly AutoCompressedList<BlockVector> _allBlockVectors = new AutoCompressedList<BlockVector>();

        /// <summary>
        /// The block used by the latest lookup or append, or -1. It is only a hint:
        /// GetBlockInfoForSpecificIndex checks that the index lies in that block before using it.
        /// </summary>
        private int _lastUsedBlockIndex = -1;

        private int GetSpecificIndexCount(RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper> indexAccessor)
        {
            return _blocks.Count > 0 ? indexAccessor.GetNextStartIndex(_blocks[_blocks.Count - 1]) : 0;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The default maximum of 10000 vectors per block gives a minimum of 1250.
        /// </summary>
        public RowVectorMapper() : this(10000) { }

        public RowVectorMapper(int maximumBlockSizeInVectors)
        {
            // A maximum below 8 would make the integer minimum 0, so such values are rejected.
            if (maximumBlockSizeInVectors < MinItemsPerBlockFraction)
                throw new ArgumentOutOfRangeException(nameof(maximumBlockSizeInVectors));

            _maxBlockSizeInVectors = maximumBlockSizeInVectors;
            _minBlockSizeInVectors = _maxBlockSizeInVectors / MinItemsPerBlockFraction;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Drops all blocks and vectors and resets the lookup hint, giving the same state as a new
        /// instance.
        /// </summary>
        public void Clear()
        {
            ScanVectorCount = 0;
            _blocks.Clear();
            _allBlockVectors.Clear();
            _lastUsedBlockIndex = -1;
        }

        /// <summary>
        /// Finds the block holding the row, resolves the vector, scan and edge inside it, then adds
        /// the block's vector start to make the vector index global.
        /// </summary>
        public void GetVectorBasedIndices(int rowIndex, out int vectorIndex, out int scanIndex, out int edgeXIndex)
        {
            GetBlockInfoForSpecificIndex(RowIndexAccessor,
                rowIndex, out var blockIndex, out var block, out var blockRowIndex);

            block.GetBlockVectorBasedIndicesFromBlockRowIndex(blockRowIndex,
                out var blockVectorIndex, out scanIndex, out edgeXIndex);
            vectorIndex = block.VectorStartIndex + blockVectorIndex;
        }

        public void GetVectorBasedIndicesForVectorItemIndex(int vectorItemIndex, out int vectorIndex, out int scanIndex)
        {
            GetBlockInfoForSpecificIndex(VectorItemIndexAccessor,
                vectorItemIndex, out var blockIndex, out var block, out var blockVectorItemIndex);

            block.GetBlockVectorBasedIndicesFromBlockVectorItemIndex(blockVectorItemIndex, out var blockVectorIndex, out scanIndex);
            vectorIndex = block.VectorStartIndex + blockVectorIndex;
        }

        public void GetVectorBasedIndicesForPinStateIndex(int pinStateIndex, out int vectorIndex, out int scanIndex, out int edgeXIndex)
        {
            GetBlockInfoForSpecificIndex(PinStateIndexAccessor,
                pinStateIndex, out var blockIndex, out var block, out var blockPinStateIndex);

            block.GetBlockVectorBasedIndicesFromBlockPinStateIndex(blockPinStateIndex,
                out var blockVectorIndex, out scanIndex, out edgeXIndex);
            vectorIndex = block.VectorStartIndex + blockVectorIndex;
        }

        /// <summary>
        /// Finds the block holding the vector, takes the vector's block-relative row for this scan
        /// and edge, and adds the block's row start.
        /// </summary>
        public int GetRowIndex(int vectorIndex, int scanIndex, int edgeXIndex)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            return block.RowStartIndex + block.GetBlockRowIndex(blockVectorIndex, scanIndex, edgeXIndex);
        }

        public int GetPinStateIndex(int vectorIndex, int scanIndex, int edgeXIndex)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            return block.PinStateStartIndex + block.GetBlockPinStateIndex(blockVectorIndex, scanIndex, edgeXIndex);
        }

        public int GetVectorItemIndex(int vectorIndex, int scanIndex)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            return block.VectorItemStartIndex + block.GetBlockVectorItemIndex(blockVectorIndex, scanIndex);
        }

        /// <summary>
        /// Returns the row of a vector item's first edge. For the item of a parallel or collapsed
        /// vector the scan index is -1, so this is the vector's first row.
        /// </summary>
        public int GetRowIndexForVectorItemIndex(int vectorItemIndex)
        {
            GetVectorBasedIndicesForVectorItemIndex(vectorItemIndex, out var vectorIndex, out var scanIndex);
            return GetRowIndex(vectorIndex, scanIndex, 0);
        }

        public int GetVectorDisplayEdgeMultiplier(int vectorIndex)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            return block.GetVectorDisplayEdgeMultiplier(blockVectorIndex);
        }

        /// <summary>
        /// The block refreshes its own later vectors; the mapper then shifts all later blocks. That
        /// second step is skipped when the value did not change.
        /// </summary>
        public void SetVectorDisplayEdgeMultiplier(int vectorIndex, int displayEdgeMultiplier)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            var oldDisplayEdgeMultiplier = block.GetVectorDisplayEdgeMultiplier(blockVectorIndex);
            block.SetVectorDisplayEdgeMultiplier(blockVectorIndex, displayEdgeMultiplier);

            if (oldDisplayEdgeMultiplier != displayEdgeMultiplier)
                UpdateStartIndices(blockIndex + 1);
        }

        public int GetVectorScanCount(int vectorIndex)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            return block.GetVectorScanCount(blockVectorIndex);
        }

        /// <summary>
        /// ScanVectorCount changes only on a transition between 0 and a positive count; going from
        /// 3 to 5 scans leaves it alone.
        /// </summary>
        public void SetVectorScanCount(int vectorIndex, int scanCount)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            var oldScanCount = block.GetVectorScanCount(blockVectorIndex);
            block.SetVectorScanCount(blockVectorIndex, scanCount);

            if (oldScanCount != scanCount)
            {
                UpdateStartIndices(blockIndex + 1);

                if (oldScanCount == 0)
                    ScanVectorCount++;
                if (scanCount == 0)
                    ScanVectorCount--;
            }
        }

        public void AppendParallelVector(int displayEdgeMultiplier)
        {
            InsertParallelVector(VectorCount, displayEdgeMultiplier);
        }

        public void AppendScanVector(int scanCount, int displayEdgeMultiplier, bool isScanVectorCollapsed)
        {
            InsertScanVector(VectorCount, scanCount, displayEdgeMultiplier, isScanVectorCollapsed);
        }

        /// <summary>
        /// Inserts at position ScanCount, after the last scan.
        /// </summary>
        public void AppendScanItem(int vectorIndex)
        {
            InsertScanItem(vectorIndex, GetVectorScanCount(vectorIndex));
        }

        public void InsertParallelVector(int vectorIndex, int displayEdgeMultiplier)
        {
            InsertParallelVectors(vectorIndex, displayEdgeMultiplier, 1);
        }

        public void InsertParallelVectors(int vectorIndex, int displayEdgeMultiplier, int count)
        {
            InsertVectors(vectorIndex, 0, displayEdgeMultiplier, count, isScanVectorCollapsed: false);
        }

        public void InsertScanVector(int vectorIndex, int scanCount, int displayEdgeMultiplier, bool isScanVectorCollapsed)
        {
            InsertScanVectors(vectorIndex, scanCount, displayEdgeMultiplier, 1, isScanVectorCollapsed);
        }

        /// <summary>
        /// Scan vectors need at least one scan, since a count of 0 would create a parallel vector.
        /// </summary>
        public void InsertScanVectors(int vectorIndex, int scanCount, int displayEdgeMultiplier, int count, bool isScanVectorCollapsed)
        {
            if (scanCount < 1)
                throw new ArgumentOutOfRangeException(nameof(scanCount));
            InsertVectors(vectorIndex, scanCount, displayEdgeMultiplier, count, isScanVectorCollapsed);
        }

        public void InsertScanItem(int vectorIndex, int scanIndex)
        {
            InsertScanItems(vectorIndex, scanIndex, 1);
        }

        /// <summary>
        /// oldScanCount is read before the insert so that a parallel vector which gains scans is
        /// counted as a new scan vector.
        /// </summary>
        public void InsertScanItems(int vectorIndex, int scanIndex, int count)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            var oldScanCount = block.GetVectorScanCount(blockVectorIndex);
            block.InsertScanItems(blockVectorIndex, scanIndex, count);

            if (count > 0)
            {
                UpdateStartIndices(blockIndex + 1);
                if (oldScanCount == 0)
                    ScanVectorCount++;
            }
        }

        public void RemoveVector(int vectorIndex)
        {
            RemoveVectors(vectorIndex, 1);
        }

        /// <summary>
        /// Removes across block boundaries, one block per round. The same vectorIndex is looked up
        /// each round because the vectors after a removed run shift down into it. Scan vectors are
        /// counted before their removal. After each removal the block may be deleted or merged,
        /// which is another reason the block is looked up afresh every round.
        /// </summary>
        public void RemoveVectors(int vectorIndex, int count)
        {
            if (vectorIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(vectorIndex));

            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count));

            if (VectorCount - vectorIndex < count)
                throw new ArgumentException();

            if (count == 0)
                return;

            int remainingCountToRemove = count;
            while (remainingCountToRemove > 0)
            {
                GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                    vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

                // Example: a block of 100 vectors, with removal starting at its vector 80 and a
                // count of 50. This round removes 20, and the next round removes 30 from the
                // following block.
                var vectorCountToRemove = Math.Min(block.BlockVectorCount - blockVectorIndex, remainingCountToRemove);
                for (int i = 0; i < vectorCountToRemove; i++)
                {
                    if (block.IsScanVector(blockVectorIndex + i))
                        ScanVectorCount--;
                }

                block.RemoveVectors(blockVectorIndex, vectorCountToRemove);
                UpdateStartIndices(blockIndex + 1);

                CleanupBlockIfTooSmallOrEmpty(blockIndex);

                remainingCountToRemove -= vectorCountToRemove;
            }
        }

        public void RemoveScanItem(int vectorIndex, int scanIndex)
        {
            RemoveScanItems(vectorIndex, scanIndex, 1);
        }

        /// <summary>
        /// The block throws before anything changes if the range is invalid. When count is above 0
        /// and the remaining scan count is 0, the vector had scans before, so ScanVectorCount drops
        /// by one.
        /// </summary>
        public void RemoveScanItems(int vectorIndex, int scanIndex, int count)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            block.RemoveScanItems(blockVectorIndex, scanIndex, count);
            if (count > 0)
            {
                UpdateStartIndices(blockIndex + 1);
                if (block.GetVectorScanCount(blockVectorIndex) == 0)
                    ScanVectorCount--;
            }
        }

        public bool IsScanVector(int vectorIndex)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            return block.IsScanVector(blockVectorIndex);
        }

        public bool IsScanVectorCollapsed(int vectorIndex)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            return block.IsScanVectorCollapsed(blockVectorIndex);
        }

        /// <summary>
        /// Later blocks are refreshed only when the block reports a real change.
        /// </summary>
        public void SetScanVectorCollapsedState(int vectorIndex, bool isScanVectorCollapsed)
        {
            GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

            if (block.SetScanVectorCollapsedState(blockVectorIndex, isScanVectorCollapsed))
                UpdateStartIndices(blockIndex + 1, forScanCollapseOrExpand: true);
        }

        #endregion

        #region Private index resolving methods

        /// <summary>
        /// Resolves a global index of one kind to the block that holds it and to the index within
        /// that block. With no blocks, every index fails the range check. The last used block is
        /// tried first. Otherwise the blocks are binary-searched by start index, a miss is turned
        /// into the preceding block as in the per-block search, and the result becomes the new
        /// hint.
        /// </summary>
        private void GetBlockInfoForSpecificIndex(RowVectorMapperIndexAccessor<RowVectorMapperBlock, RowVectorMapper> indexAccessor,
                                                  int specificIndex,
                                                  out int blockIndex, out RowVectorMapperBlock block, out int blockSpecificIndex)
        {
            if (specificIndex < 0 || specificIndex >= indexAccessor.GetParentCount(this))
                throw new ArgumentOutOfRangeException(nameof(specificIndex));

            if (_lastUsedBlockIndex >= 0)
            {
                // cache hit?
                var lastUsedBlock = _blocks[_lastUsedBlockIndex];
                var lastUsedBlockSpecificIndex = specificIndex - indexAccessor.GetStartIndex(lastUsedBlock);
                if (lastUsedBlockSpecificIndex >= 0 && lastUsedBlockSpecificIndex < indexAccessor.GetCount(lastUsedBlock))
                {
                    blockIndex = _lastUsedBlockIndex;
                    block = lastUsedBlock;
                    blockSpecificIndex = lastUsedBlockSpecificIndex;
                    return;
                }
            }

            blockIndex = indexAccessor.BinarySearch(_blocks, specificIndex);
            if (blockIndex < 0)   // not found?
                blockIndex = ~blockIndex - 1;
            block = _blocks[blockIndex];
            blockSpecificIndex = specificIndex - indexAccessor.GetStartIndex(block);
            _lastUsedBlockIndex = blockIndex;
        }

        #endregion

        #region Private block size update methods

        /// <summary>
        /// Only empty blocks may be removed, as the assertion states. The hint moves down when an
        /// earlier block disappears, and is pulled back to the new last block if the hinted last
        /// block was removed. In other cases it may point at a neighbour, which the hint check
        /// tolerates.
        /// </summary>
        private void RemoveBlock(int blockIndex)
        {
            Log.Assert(0, _blocks[blockIndex].BlockVectorCount == 0,
                "AutoCompressedListSlice<BlockVector> relies on all items being removed from a block before the block is removed.");

            _blocks.RemoveAt(blockIndex);
            if (blockIndex < _lastUsedBlockIndex)
            {
                _lastUsedBlockIndex--;
            }
            else if (blockIndex == _lastUsedBlockIndex && _lastUsedBlockIndex >= _blocks.Count)
            {
                _lastUsedBlockIndex = _blocks.Count - 1;
            }
        }

        /// <summary>
        /// An empty block is removed. A block below the minimum absorbs its successor, and the
        /// merged block is split again if it now exceeds the maximum. The last block is never
        /// merged because it has no successor. Merging keeps the totals, so the starts of later
        /// blocks do not change.
        /// </summary>
        private void CleanupBlockIfTooSmallOrEmpty(int blockIndex)
        {
            var block = _blocks[blockIndex];

            if (block.BlockVectorCount == 0)
            {
                RemoveBlock(blockIndex);
            }
            else if (block.BlockVectorCount < _minBlockSizeInVectors && blockIndex + 1 < _blocks.Count)
            {
                //Try to merge block with next one
                var nextBlock = _blocks[blockIndex + 1];

                block.Merge(nextBlock);
                RemoveBlock(blockIndex + 1);
                SplitBlockIfNeeded(blockIndex);
            }
        }

        /// <summary>
        /// Splitting keeps the totals, so only the new block's global starts need setting, taken
        /// from the block before it.
        /// </summary>
        private void SplitBlockIfNeeded(int blockIndex)
        {
            var block = _blocks[blockIndex];

            if (block.BlockVectorCount > _maxBlockSizeInVectors)
            {
                _blocks.Insert(blockIndex + 1, block.Split(_allBlockVectors));
                foreach (var blockIndexAccessor in IndexAccessors)
                    blockIndexAccessor.UpdateStartIndexFromPrevious(_blocks, blockIndex + 1);
            }
        }

        /// <summary>
        /// Recomputes the global starts of every kind from blockIndex to the last block, including
        /// each block's vector start and therefore its slice position.
        /// </summary>
        private void UpdateStartIndices(int blockIndex, bool forScanCollapseOrExpand = false)
        {
            foreach (var blockIndexAccessor in IndexAccessors)
                blockIndexAccessor.UpdateStartIndices(_blocks, blockIndex, forScanCollapseOrExpand);
        }

        #endregion

        #region Private vector insertion implementation method

        /// <summary>
        /// Appending fills the last block up to the maximum and opens new blocks as needed, so no
        /// later blocks need refreshing. Inserting elsewhere goes into the block holding
        /// vectorIndex in chunks of at most the maximum. That block then holds at most twice the
        /// maximum, and one split halves it back within the limit. Each chunk lands at the same
        /// vectorIndex, in front of the previous one, which does not matter since all inserted
        /// vectors are identical.
        /// </summary>
        private void InsertVectors(int vectorIndex, int scanCount, int displayEdgeMultiplier, int count, bool isScanVectorCollapsed)
        {
            if (vectorIndex < 0 || vectorIndex > VectorCount)
                throw new ArgumentOutOfRangeException(nameof(vectorIndex));
            if (scanCount < 0)
                throw new ArgumentOutOfRangeException(nameof(scanCount));
            if (displayEdgeMultiplier < 1)
                throw new ArgumentOutOfRangeException(nameof(displayEdgeMultiplier));
            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count));

            if (count > 0)
            {
                // The first insert creates the first block, so the lookups below always find one.
                if (_blocks.Count == 0)
                    AddBlock();

                if (vectorIndex == VectorCount)
                {
                    int remainingInsertCount = count;
                    while (remainingInsertCount > 0)
                    {
                        var lastBlock = GetLastBlockForAppending();
                        // GetLastBlockForAppending returns a block below the maximum, so
                        // insertCount is at least 1. Example: with a maximum of 10000 and a last
                        // block of 9990 vectors, appending 25 puts 10 there and 15 in a new block.
                        var insertCount =
                            Math.Min(remainingInsertCount, _maxBlockSizeInVectors - lastBlock.BlockVectorCount);
                        lastBlock.InsertBlockVectors(lastBlock.BlockVectorCount, scanCount, displayEdgeMultiplier,
                            insertCount, isScanVectorCollapsed);
                        remainingInsertCount -= insertCount;
                    }
                }
                else
                {
                    int remainingInsertCount = count;
                    while (remainingInsertCount > 0)
                    {
                        GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                            vectorIndex, out var blockIndex, out var block, out var blockVectorIndex);

                        var insertCount = Math.Min(_maxBlockSizeInVectors, remainingInsertCount);

                        block.InsertBlockVectors(blockVectorIndex, scanCount, displayEdgeMultiplier, insertCount,
                            isScanVectorCollapsed);
                        UpdateStartIndices(blockIndex + 1);
                        // A block pushed past the maximum is halved, and the new half takes its
                        // global starts from this block.
                        SplitBlockIfNeeded(blockIndex);

                        remainingInsertCount -= insertCount;
                    }
                }

                // All inserted vectors share scanCount, so either every one of them is a scan
                // vector or none is.
                if (scanCount > 0)
                    ScanVectorCount += count;
            }
        }
        #endregion

        #region Pattern data modification support

        /// <summary>
        /// Yields the global indices of scan vectors in ascending order, computed lazily while the
        /// sequence is enumerated.
        /// </summary>
        public IEnumerable<int> GetAllScanVectorIndices()
        {
            foreach (var block in _blocks)
            {
                var blockVectorIndex = 0;
                while (blockVectorIndex < block.BlockVectorCount)
                {
                    if (block.IsScanVector(blockVectorIndex))
                        yield return block.VectorStartIndex + blockVectorIndex;
                    ++blockVectorIndex;
                }
            }
        }

        /// <summary>
        /// Sets every scan vector to the given collapsed state. Each block refreshes its own
        /// vectors as it goes, while global block starts are refreshed once at the end, from the
        /// block after the first change. Recorded indices use block.VectorStartIndex, which
        /// collapsing never changes. Only changed vectors are recorded, so their previous state is
        /// always !collapsed, and the list stays empty when returnPreviousState is false.
        /// </summary>
        public List<Tuple<int, bool>> SetCollapsedStateForScanVectorsAndReturnPreviousState(bool collapsed, bool returnPreviousState)
        {
            var statesToRestore = new List<Tuple<int, bool>>();

            // Holds the index of the block after the first change, which is the first block whose
            // global starts have to move.
            var blockIndexOfFirstCollapsedScanVector = -1;

            bool scanVectorCollapseStateChanged;
            for (var blockIndex = 0; blockIndex < _blocks.Count; blockIndex++)
            {
                var block = _blocks[blockIndex];
                for (var blockVectorIndex = 0; blockVectorIndex < block.BlockVectorCount; blockVectorIndex++)
                {
                    if (block.IsScanVector(blockVectorIndex))
                    {
                        scanVectorCollapseStateChanged = block.SetScanVectorCollapsedState(blockVectorIndex, collapsed);
                        if (scanVectorCollapseStateChanged)
                        {
                            if (returnPreviousState)
                                statesToRestore.Add(Tuple.Create(block.VectorStartIndex + blockVectorIndex, !collapsed));

                            if (blockIndexOfFirstCollapsedScanVector < 0)
                                blockIndexOfFirstCollapsedScanVector = blockIndex + 1;
                        }
                    }
                }
            }
            if (blockIndexOfFirstCollapsedScanVector >= 0)
                UpdateStartIndices(blockIndexOfFirstCollapsedScanVector, forScanCollapseOrExpand: true);

            return statesToRestore;
        }

        /// <summary>
        /// Reapplies recorded states. Vectors are found by vector index, which collapsing does not
        /// shift, so lookups stay correct while later blocks' row and item starts are stale. Those
        /// starts are refreshed once afterwards.
        /// </summary>
        public void RestoreCollapsedStateForScanVectors(List<Tuple<int, bool>> statesToRestore)
        {
            var blockIndexOfFirstCollapsedScanVector = -1;
            foreach (var state in statesToRestore)
            {
                GetBlockInfoForSpecificIndex(VectorIndexAccessor,
                    state.Item1, out var blockIndex, out var block, out var blockVectorIndex);

                if (block.SetScanVectorCollapsedState(blockVectorIndex, state.Item2) && blockIndexOfFirstCollapsedScanVector < 0)
                    blockIndexOfFirstCollapsedScanVector = blockIndex + 1;
            }
            if (blockIndexOfFirstCollapsedScanVector >= 0)
                UpdateStartIndices(blockIndexOfFirstCollapsedScanVector, forScanCollapseOrExpand: true);
        }
        #endregion

        #region Block size maintaining methods

        /// <summary>
        /// Appends an empty block and sets each of its global starts from the block before it;
        /// setting the vector start also places its empty slice.
        /// </summary>
        private void AddBlock()
        {
            _blocks.Add(new RowVectorMapperBlock(_allBlockVectors));
            var blockIndex = _blocks.Count - 1;
            foreach (var blockIndexAccessor in IndexAccessors)
                blockIndexAccessor.UpdateStartIndexFromPrevious(_blocks, blockIndex);
        }

        /// <summary>
        /// Returns the last block, opening a new one when the last block is full, and makes it the
        /// lookup hint.
        /// </summary>
        private RowVectorMapperBlock GetLastBlockForAppending()
        {
            var lastBlock = _blocks[_blocks.Count - 1];
            if (lastBlock.BlockVectorCount >= _maxBlockSizeInVectors)
            {
                AddBlock();
                lastBlock = _blocks[_blocks.Count - 1];
            }
            _lastUsedBlockIndex = _blocks.Count - 1;
            return lastBlock;
        }

        #endregion
    }
}
