namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;

    /// <summary>
    /// Helper class that stores a <see cref="long"/> and <see cref="int"/> basic tuple. Equality and
    /// comparison are inherited from <see cref="Tuple{T1, T2}"/>.
    /// </summary>
    public sealed class VectorKeyAndScanIndex : Tuple<long, int>
    {
        /// <summary>
        /// Gets the Vector Key.
        /// </summary>
        /// <value>The Vector Key.</value>
        public long VectorKey
        {
            get
            {
                // Tuple compares Item1 before Item2, so sorting orders by vector key and breaks
                // ties by scan index. Both items are read-only, so the hash code stays fixed while
                // an instance is used as a key.
                return Item1;
            }
        }

        /// <summary>
        /// Gets the Scan Index.
        /// </summary>
        /// <value>The Scan Index.</value>
        public int ScanIndex
        {
            get
            {
                return Item2;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorKeyAndScanIndex"/> class.
        /// </summary>
        /// <param name="vectorKey">The vector key.</param>
        /// <param name="scanIndex">Index of the scan.</param>
        public VectorKeyAndScanIndex(long vectorKey, int scanIndex)
            : base(vectorKey, scanIndex)
        {
        }
    }

    /// <summary>
    /// Helper class that stores a <see cref="int"/> and <see cref="int"/> basic tuple. Equality and
    /// comparison are inherited from <see cref="Tuple{T1, T2}"/>.
    /// </summary>
    public sealed class VectorIndexAndScanIndex : Tuple<int, int>
    {
        /// <summary>
        /// Gets the Vector Index.
        /// </summary>
        /// <value>The Vector Index.</value>
        public int VectorIndex 
        {
            get
            {
                // The inherited Equals only checks for Tuple<int, int>, not the derived type. A
                // VectorIndexAndScanIndex and a VectorIndexAndEdgeXIndex holding the same two
                // numbers are therefore equal and hash alike, so a collection holding both kinds
                // treats such pairs as one key.
                return Item1;
            }
        }

        /// <summary>
        /// Gets the Scan Index.
        /// </summary>
        /// <value>The Scan Index.</value>
        public int ScanIndex
        {
            get
            {
                return Item2;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorIndexAndScanIndex"/> class.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <param name="scanIndex">Index of the scan.</param>
        public VectorIndexAndScanIndex(int vectorIndex, int scanIndex)
            : base(vectorIndex, scanIndex)
        {
        }
    }

    /// <summary>
    /// Helper class that stores a <see cref="int"/> and <see cref="int"/> basic tuple. Equality and
    /// comparison are inherited from <see cref="Tuple{T1, T2}"/>.
    /// </summary>
    public sealed class VectorIndexAndEdgeXIndex : Tuple<int, int>
    {
        /// <summary>
        /// Gets the Vector Index.
        /// </summary>
        /// <value>The Vector Index.</value>
        public int VectorIndex
        {
            get
            {
                // As with VectorIndexAndScanIndex, ordering is by vector index first, then by
                // EdgeX index.
                return Item1;
            }
        }

        /// <summary>
        /// Gets the EdgeX Index.
        /// </summary>
        /// <value>The EdgeX Index.</value>
        public int EdgeXIndex
        {
            get
            {
                return Item2;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VectorIndexAndEdgeXIndex"/> class.
        /// </summary>
        /// <param name="vectorIndex">The vector index.</param>
        /// <param name="edgeXIndex">Index of the edgeX.</param>
        public VectorIndexAndEdgeXIndex(int vectorIndex, int edgeXIndex)
            : base(vectorIndex, edgeXIndex)
        {
        }
    }
}
