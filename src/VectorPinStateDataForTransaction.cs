/*
 * Bundles two pin-state stores: a two-dimensional array of parallel pin states and a map from pin
 * index to that pin's compressed scan pin-state list.
 */
using System.Collections.Generic;

namespace NationalInstruments.PatternBasedDigital.Model
{
    public class VectorPinStateDataForTransaction
    {
        public VectorPinStateDataForTransaction(PinState[,] parallelPinStates, Dictionary<int, AutoCompressedList<PinState>> pinIndicesToScanPinStates)
        {
            // The array and dictionary are kept by reference, not copied, so later changes through
            // the caller's references show up here.
            ParallelPinStates = parallelPinStates;
            PinIndicesToScanPinStates = pinIndicesToScanPinStates;
        }

        public PinState[,] ParallelPinStates { get; }

        public Dictionary<int, AutoCompressedList<PinState>> PinIndicesToScanPinStates { get; }
    }
}
