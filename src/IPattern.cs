using System;
using System.Collections.Generic;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A digital pattern as the compiler, the decompiler and the file writers see it: header, pins and pin items, and vectors
    /// with their labels, opcodes, time sets, comments, edge multipliers, pin states and scan data.
    /// </summary>
    public interface IPattern
    {
        /// <summary>
        /// Gets or sets the pattern name.
        /// </summary>
        string PatternName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is a keep alive pattern.
        /// </summary>
        bool IsKeepAlivePattern { get; set; }

        /// <summary>
        /// Gets the file format version of the pattern.
        /// </summary>
        IVersionDeclaration Version { get; }

        /// <summary>
        /// Gets or sets the version at which a downgrade warning is given on save.
        /// </summary>
        uint? DowngradeWarningOnSaveVersion { get; set; }

        /// <summary>
        /// Gets the header comment lines.
        /// </summary>
        IList<string> HeaderComments { get; }

        /// <summary>
        /// Gets the exported labels.
        /// </summary>
        IDeclaration Exports { get; }

        /// <summary>
        /// Gets the last write time of the loaded pattern file.
        /// </summary>
        DateTime LastWriteTimeUtc { get; }

        /// <summary>
        /// Calculates the minimum driver and editor versions that can handle the pattern, and the version at which saving gives a downgrade warning.
        /// </summary>
        void GetMinimumCompatibleVersions(out uint minDriverVersion, out uint minEditorVersion, out uint downgradeWarningOnSaveVersion);

        /// <summary>
        /// Calculates the labels that opcodes refer to but that no vector of the pattern defines.
        /// </summary>
        HashSet<string> CalculateImports();

        /// <summary>
        /// Calculates the labels defined in the pattern that opcodes refer to.
        /// </summary>
        HashSet<string> CalculateReferencedLocalLabels();

        /// <summary>
        /// Gets the names of the time sets the vectors use.
        /// </summary>
        IEnumerable<string> TimeSets { get; }

        /// <summary>
        /// Gets the labels of the vectors.
        /// </summary>
        ICollection<string> VectorLabels { get; }

        /// <summary>
        /// Gets the length of the longest time set name of the vectors.
        /// </summary>
        int GetLargestVectorTimeSetLength();

        /// <summary>
        /// Gets the number of vectors.
        /// </summary>
        int VectorCount { get; }

        /// <summary>
        /// Gets the largest edge multiplier used in the pattern.
        /// </summary>
        int MaxEdgeMultiplierUsed { get; }

        /// <summary>
        /// Gets a value indicating whether the pattern has at least one scan vector.
        /// </summary>
        bool HasScanVector { get; }

        /// <summary>
        /// Gets the pin items (pins and pin groups) in column order.
        /// </summary>
        IReadOnlyList<PinItem> PinItems { get; }

        /// <summary>
        /// Gets the number of pins over all pin items.
        /// </summary>
        ushort PinCount { get; }

        /// <summary>
        /// Gets the name of the pin at the specified pin index.
        /// </summary>
        string GetPinName(int pinIndex);

        /// <summary>
        /// Gets the pin index of the named pin.
        /// </summary>
        int GetPinIndexFromPinName(string pinName);

        /// <summary>
        /// Gets the type of the pin at the specified pin index.
        /// </summary>
        PinType GetPinType(int pinIndex);

        /// <summary>
        /// Gets the indices of the pins of the specified type.
        /// </summary>
        IEnumerable<int> GetPinIndicesOfType(PinType pinType);

        /// <summary>
        /// Gets a value indicating whether the pin at the specified pin index is a scan pin.
        /// </summary>
        bool IsScanPin(int pinIndex);

        /// <summary>
        /// Appends a pin item: a single pin when <paramref name="pinGroupPinItems"/> is null, otherwise a pin group of those pins.
        /// </summary>
        PinItem AppendNewPinItem(string name, PinGroupFormat format, IEnumerable<string> pinGroupPinItems = null, IEnumerable<PinType> pinTypes = null);

        /// <summary>
        /// Gets the length of the longest formatted pin states of the specified pin item over all vectors.
        /// </summary>
        int GetLargestVectorFormattedPinItemLength(int pinItemIndex);

        /// <summary>
        /// Appends a vector while compiling and returns its index.
        /// </summary>
        int AppendNewVectorForCompiling(int displayEdgeMultiplier);

        /// <summary>
        /// Inserts a vector with the specified pin states (pin by edge) while loading a file.
        /// </summary>
        void InsertNewVectorForFileLoading(int vectorIndex, PinState[,] pinStates, int displayEdgeMultiplier);

        /// <summary>
        /// Sets the scan items of a vector while loading a file.
        /// </summary>
        void SetScanItemPinStatesForFileLoading(int vectorIndex, int scanCount, List<AutoCompressedList<PinState>> scanPinData);

        /// <summary>
        /// Sets scan pin states of one pin while compiling, advancing the scan and edge indices.
        /// </summary>
        void SetScanPinStatesForCompiling(int vectorIndex, ref int scanIndex, ref int edgeXIndex, int pinIndex, int effectiveEdgeMultiplierForPin, string pinStates);

        /// <summary>
        /// Gets the number of scan items of a vector.
        /// </summary>
        int GetVectorScanCount(int vectorIndex);

        /// <summary>
        /// Gets a value indicating whether a vector is a scan vector.
        /// </summary>
        bool IsScanVector(int vectorIndex);

        /// <summary>
        /// Gets a value indicating whether a scan vector is shown collapsed.
        /// </summary>
        bool IsScanVectorCollapsed(int vectorIndex);

        /// <summary>
        /// Gets the display edge multiplier of a vector.
        /// </summary>
        int GetVectorDisplayEdgeMultiplier(int vectorIndex);

        /// <summary>
        /// Gets the effective edge multiplier of a pin on a vector.
        /// </summary>
        int GetEffectiveEdgeMultiplierAtVectorAndPin(int vectorIndex, int pinIndex);

        /// <summary>
        /// Gets the effective edge multiplier of a vector.
        /// </summary>
        int GetEffectiveEdgeMultiplierAtVector(int vectorIndex);

        /// <summary>
        /// Gets the effective edge multiplier of a pin at a pin state index.
        /// </summary>
        int GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(int pinStateIndex, int pinIndex, int displayEdgeMultiplier);

        /// <summary>
        /// Gets the effective edge multipliers of the pins of a pin item on a vector, and whether they differ from the previous ones.
        /// </summary>
        void GetEdgeX(int vectorIndex, int pinItemIndex, ref int[] pinItemEdgeX, out bool isDifferent);

        /// <summary>
        /// Gets the pin state index of a vector, scan item and edge.
        /// </summary>
        int GetPinStateIndexForCompiling(int vectorIndex, int scanIndex, int edgeXIndex);

        /// <summary>
        /// Gets the label of a vector.
        /// </summary>
        string GetVectorLabel(int vectorIndex);

        /// <summary>
        /// Sets the label of a vector.
        /// </summary>
        void SetVectorLabel(int vectorIndex, string label, bool forRead = false);

        /// <summary>
        /// Gets the opcode of a vector; never null.
        /// </summary>
        IOpcode GetVectorCommand(int vectorIndex);

        /// <summary>
        /// Gets the opcode of a vector as text.
        /// </summary>
        string GetVectorCommandAsString(int vectorIndex);

        /// <summary>
        /// Sets the opcode of a vector; null sets no opcode.
        /// </summary>
        void SetVectorCommand(int vectorIndex, IOpcode command);

        /// <summary>
        /// Gets the opcode of a vector as instruction bits and target.
        /// </summary>
        uint GetVectorCommandAsBits(int vectorIndex, out string target, out OpcodeTargetReferenceType targetReferenceType);

        /// <summary>
        /// Sets the opcode of a vector from instruction bits and target.
        /// </summary>
        void SetVectorCommandAsBits(int vectorIndex, uint opcodeBits, string target, OpcodeTargetReferenceType targetReferenceType);

        /// <summary>
        /// Gets the time set of a vector.
        /// </summary>
        string GetVectorTimeSet(int vectorIndex);

        /// <summary>
        /// Sets the time set of a vector.
        /// </summary>
        void SetVectorTimeSet(int vectorIndex, string name);

        /// <summary>
        /// Gets the comment on an edge of a vector.
        /// </summary>
        string GetVectorComment(int vectorIndex, int edgeXIndex);

        /// <summary>
        /// Sets the comment on an edge of a vector.
        /// </summary>
        void SetVectorComment(int vectorIndex, int edgeXIndex, string comment);

        /// <summary>
        /// Gets the pin states of a pin item on a vector, scan item and edge.
        /// </summary>
        PinState[] GetPinItemPinStates(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex);

        /// <summary>
        /// Sets the pin states of a pin item on a vector, scan item and edge from text.
        /// </summary>
        void SetPinItemPinStatesFromString(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex, string newValue, bool forCompiling = false);

        /// <summary>
        /// Gets the pin states of a pin item as pattern source text.
        /// </summary>
        string GetPinItemPinStatesForReverseCompiling(int vectorIndex, int scanIndex, int pinItemIndex, int edgeXIndex);

        /// <summary>
        /// Gets the scan pin states of a pin over several scan items as pattern source text.
        /// </summary>
        string GetScanPinStatesForScanItemsForReverseCompiling(int vectorIndex, int scanIndex, string pinName, int count);

        /// <summary>
        /// Gets the pin state of a pin at a pin state index.
        /// </summary>
        PinState GetPinStateUsingPinStateIndex(int pinStateIndex, int pinIndex);

        /// <summary>
        /// Gets a value indicating whether the pin state at the specified location failed.
        /// </summary>
        bool GetHasPinStateFailure(PinStateLocation pinStateLocation);
    }
}
