namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Represents an index into an array of pin states.
    /// </summary>
    public struct PinStateLocation
    {
        /// <summary>
        /// Gets the "row" component of the location.
        /// </summary>
        public int VectorIndex { get; }

        /// <summary>
        /// Gets the "row" component of the location.
        /// </summary>
        public int ScanIndex { get; }

        /// <summary>
        /// Gets the "column" component of the location.
        /// </summary>
        public int EdgeXIndex { get; }

        /// <summary>
        /// Gets the "page" component of the location.
        /// </summary>
        public int PinIndex { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PinStateLocation" /> structure.
        /// </summary>
        /// <param name="vectorIndex">Vector index.</param>
        /// <param name="scanIndex">Scan index.</param>
        /// <param name="edgeXIndex">X index.</param>
        /// <param name="pinIndex">Pin index.</param>
        public PinStateLocation(int vectorIndex, int scanIndex, int edgeXIndex, int pinIndex)
        {
            // The constructor does no range checks, so negative or out-of-range indices are stored
            // as given. The argument order is vector, scan, edge, pin.
            VectorIndex = vectorIndex;
            ScanIndex = scanIndex;
            EdgeXIndex = edgeXIndex;
            PinIndex = pinIndex;
        }

        /// <summary>
        /// Creates a copy of this <see cref="PinStateLocation" /> with a different Scan Index.
        /// </summary>
        /// <param name="newScanIndex">The new Scan Index.</param>
        /// <returns>
        /// A copy of this <see cref="PinStateLocation" /> with a different Scan Index.
        /// </returns>
        public PinStateLocation WithNewScanIndex(int newScanIndex)
        {
            // The properties are get-only, so a changed scan component needs a new value. The
            // vector, edge and pin indices carry over unchanged.
            return new PinStateLocation(VectorIndex, newScanIndex, EdgeXIndex, PinIndex);
        }

        /// <summary>
        /// Determines whether the specified object is a <see cref="PinStateLocation"/> and
        ///  equivalent to this <see cref="PinStateLocation"/>.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>
        ///   <c>true</c> if the specified object is equal to this <see cref="PinStateLocation"/>;
        ///   otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Null and boxed values of any other type are never equal. Otherwise all four indices
            // must match.
            return obj is PinStateLocation pinLocation
                    && VectorIndex == pinLocation.VectorIndex
                    && ScanIndex == pinLocation.ScanIndex
                    && EdgeXIndex == pinLocation.EdgeXIndex
                    && PinIndex == pinLocation.PinIndex;
        }

        private static int CombineHashCodes(int h1, int h2)
        {
            // Copied from System.Array.CombineHashCodes.
            return ((h1 << 5) + h1) ^ h2;
        }

        /// <summary>
        /// Returns a hash code for this <see cref="PinStateLocation" />.
        /// </summary>
        /// <returns>A hash code for this <see cref="PinStateLocation" />.</returns>
        public override int GetHashCode()
        {
            // The hash is taken from the same four fields that Equals compares. This keeps equal
            // locations hashing alike, which hash-based collections keyed by location rely on.
            return
                (VectorIndex, ScanIndex, EdgeXIndex, PinIndex)
                .GetHashCode();
        }

        /// <summary>
        /// Determines whether two specified <see cref="PinStateLocation"/> objects have the same value.
        /// </summary>
        /// <param name="left">A <see cref="PinStateLocation" /> object.</param>
        /// <param name="right">A <see cref="PinStateLocation" /> object.</param>
        /// <returns>true if the value of left is the same as the value of right; otherwise, false.</returns>
        public static bool operator ==(PinStateLocation left, PinStateLocation right)
        {
            // Passing the struct to the object overload of Equals boxes it.
            return left.Equals(right);
        }

        /// <summary>
        /// Determines whether two specified <see cref="PinStateLocation"/> objects have different values.
        /// </summary>
        /// <param name="left">A <see cref="PinStateLocation" /> object.</param>
        /// <param name="right">A <see cref="PinStateLocation" /> object.</param>
        /// <returns>true if the value of left is different from the value of right; otherwise, false.</returns>
        public static bool operator !=(PinStateLocation left, PinStateLocation right)
        {
            // This is defined as the negation of == so the two operators cannot disagree.
            return !(left == right);
        }
    }
}
