using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A class representing a pair of a pin item and the column data associated with the pin items.
    /// Added to more easily package up and pass certain headers from functions.
    /// </summary>
    public class PinItemData
    {
        /// <summary>The pin item.</summary>
        public PinItem PinItem;

        /// <summary>A list of auto compressed lists representing pin data for each pin within the pin item (e.g. if B0 then 2 lists, B1[x8] then 16 lists).</summary>
        public List<AutoCompressedList<PinState>> PinColumnData;

        /// <summary>The number of consecutive vectors of each edge multiplier for each pin. The length of the array for each pin equals the maximum edge multiplier for the pin, and element [n] contains how many consecutive vectors the pins edge multiplier was n at that point.</summary>
        public List<long[]> NumVectorsOfEachEdgeMultiplierPerPin;

        /// <summary>Constructors a new PinItemData from a PinItem name and PinColumnData (AutoCompressedList[])</summary>
        /// <param name="pinItem">The pin item that this data pair includes. This pin item will appear in the UI.</param>
        /// <param name="pinColumnData">pinColumnData[i] is a list of data for pinItem.PinNames[i]</param>
        /// <param name="numVectorsOfEachEdgeMultiplierPerPin">The number of consecutive vectors of each edge multiplier for each pin. The length of the array for each pin equals the maximum edge multiplier for the pin, and element [n] contains how many consecutive vectors the pins edge multiplier was n at that point.</param>
        public PinItemData(PinItem pinItem, List<AutoCompressedList<PinState>> pinColumnData, List<long[]> numVectorsOfEachEdgeMultiplierPerPin)
        {
            // All three values are stored by reference, with no copying or null checks. Later
            // changes to the caller's lists appear through these public fields.
            PinItem = pinItem;
            // Nothing here checks that the number of column lists matches
            // pinItem.GetTotalPinCount(). The same holds for the edge multiplier list, so callers
            // must keep them aligned with the pin names by index.
            PinColumnData = pinColumnData;
            NumVectorsOfEachEdgeMultiplierPerPin = numVectorsOfEachEdgeMultiplierPerPin;
        }
    }
}
