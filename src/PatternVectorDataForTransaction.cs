using System.Collections.Generic;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Everything about one vector of a pattern, saved so that an undone deletion can put the vector back.
    /// </summary>
    internal sealed class PatternVectorDataForTransaction
    {
        /// <summary>
        /// Gets or sets the key that identifies the vector.
        /// </summary>
        public long VectorKey { get; set; }

        /// <summary>
        /// Gets or sets the comments of the vector, one per edge.
        /// </summary>
        public IList<string> Comment { get; set; }

        /// <summary>
        /// Gets or sets the time set of the vector.
        /// </summary>
        public string TimeSet { get; set; }

        /// <summary>
        /// Gets or sets the label of the vector.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the opcode of the vector.
        /// </summary>
        public IOpcode Command { get; set; }

        /// <summary>
        /// Gets or sets the pin states of the vector.
        /// </summary>
        public VectorPinStateDataForTransaction PinData { get; set; }

        /// <summary>
        /// Gets or sets the display edge multiplier of the vector.
        /// </summary>
        public int DisplayEdgeMultiplier { get; set; }

        /// <summary>
        /// Gets or sets the number of scan items of the vector.
        /// </summary>
        public int ScanCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the scan vector was shown collapsed.
        /// </summary>
        public bool IsScanVectorCollapsed { get; set; }
    }
}
