/*
 * Mirrors the dictionary's label values in a HashSet through the add, remove and clear hooks, so
 * LabelInUse is a set lookup rather than a scan of the values. The assertions flag a label value
 * that is added twice, or a removed value that is missing from the set.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.Core;

namespace NationalInstruments.PatternBasedDigital.Model
{
    internal class PatternLabelDictionary : InstrumentedDictionary<long, string>
    {
        protected override void OnAdded(long key, string value)
        {
            // HashSet.Add returns false when the label is already present.
            bool doesNotAlreadyContainLabel = _labelsInUse.Add(value);
            Log.Assert(463738794, doesNotAlreadyContainLabel,
                "Duplicate labels are not allowed. Somehow we got the same label added twice.");
        }

        protected override void OnRemove(long key, string value)
        {
            bool wasRemoved = _labelsInUse.Remove(value);
            Log.Assert(3604975667, wasRemoved,
                "PatternLabelDictionary somehow got into a bad state.");
        }

        protected override void OnClear()
        {
            _labelsInUse.Clear();
        }

        public bool LabelInUse(string label)
        {
            return _labelsInUse.Contains(label);
        }

        private readonly HashSet<string> _labelsInUse = new HashSet<string>();
    }
}
