/*
 * Writes a compiled pattern to a TDMS file: file-level version properties, then channel groups for
 * header comments, time sets, imports, pin items, the pattern's vectors, and any source or capture
 * waveforms that instructions reference. Generate creates fresh lookup tables and calls the group
 * writers in a fixed order, because later steps read tables that earlier ones fill. Time-set and
 * import indices are needed when instructions are encoded, and the scan pin list built from the
 * pin items feeds the scan blocks. Waveform name lists fill only while instructions are encoded,
 * so their groups are written last. The minimum compatible driver version chooses between a legacy
 * layout with uncompressed pin states and instructions and a newer layout that writes blocks
 * compressed with ZLib.Compress, each with its compressed and decompressed lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NationalInstruments.Tdms;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    /// <summary>
    /// Generation of TDMS file.
    /// </summary>
    public class TdmsGen : CodeGen
    {
        /// <summary>
        /// Driver version returned by GenerateVersionChannels. The pin-item and pattern writers
        /// compare it with version constants to decide which channels and which vector layout to
        /// write, so it must be set before they run.
        /// </summary>
        private UInt32 _minimumCompatibleDriverVersion;

        /// <summary>
        /// Path handed to TdmsFileManager in write mode when Generate runs.
        /// </summary>
        private String _targetPath;

        /// <summary>
        /// Pattern pin indices of scan-type pins, in the order they are met while walking pin
        /// items. It is filled by GeneratePinItemGroup and then sets both the size and the content
        /// of the scan pin-state blocks.
        /// </summary>
        private List<int> _scanPinIndices;

        /// <summary>
        /// Maps each time-set name to its position in the TimeSet channel. That position is shifted
        /// into each vector's instruction word.
        /// </summary>
        private Dictionary<string, int> _timeSetNameIndexDict;
        /// <summary>
        /// Maps a source waveform name to its index in _sourceWaveformNameList. Entries are added
        /// the first time an instruction names the waveform.
        /// </summary>
        private Dictionary<string, int> _sourceWaveformNameToIndex;
        /// <summary>
        /// Source waveform names in index order. They are written as the SourceWaveform Name
        /// channel only after every instruction has been encoded.
        /// </summary>
        private List<string> _sourceWaveformNameList;
        /// <summary>
        /// Maps a capture waveform name to its index in _captureWaveformNameList. Entries are added
        /// the first time an instruction names the waveform.
        /// </summary>
        private Dictionary<string, int> _captureWaveformNameToIndex;
        /// <summary>
        /// Capture waveform names in index order. They are written as the CaptureWaveform Name
        /// channel after instruction encoding.
        /// </summary>
        private List<string> _captureWaveformNameList;
        /// <summary>
        /// Maps local label names to the index used in jump addresses. When the pattern has
        /// vectors, the pattern name takes index 0, and each later label gets the dictionary count
        /// at the time it is added.
        /// </summary>
        private Dictionary<string, int> _localLabelNameIndexDict;
        /// <summary>
        /// Maps import names to their position in the Import channel. It is consulted for jump
        /// targets that are not local labels.
        /// </summary>
        private Dictionary<string, int> _importNameIndexDict;

        /// <summary>
        /// Initializes a new instance of the <see cref="TdmsGen"/> class.
        /// </summary>
        /// <param name="pattern">
        /// The pattern from which to generate code.
        /// </param>
        /// <param name="targetPath">
        /// The path to generate code to.
        /// </param>
        /// <param name="options">
        /// The options to compile with.
        /// </param>
        public TdmsGen(IPattern pattern, String targetPath, Options options) : base(pattern, options)
        {
            // Only stores the path; nothing is opened or written until Generate runs.
            _targetPath = targetPath;
        }

        /// <summary>
        /// Generates the TDMS file.
        /// </summary>
        public override void Generate()
        {
            // All groups are written inside the using block, so the manager is disposed after the
            // last group or when any writer throws.
            using (TdmsFileManager fileManager = new TdmsFileManager(_targetPath, TdmsFileManagerMode.Write))
            {
                // The tables are recreated on every call, so a repeated Generate starts numbering
                // time sets, labels, imports and waveforms from zero again.
                _scanPinIndices = new List<int>();

                _timeSetNameIndexDict = new Dictionary<string, int>();
                _sourceWaveformNameToIndex = new Dictionary<string, int>();
                _sourceWaveformNameList = new List<string>();
                _captureWaveformNameToIndex = new Dictionary<string, int>();
                _captureWaveformNameList = new List<string>();
                _localLabelNameIndexDict = new Dictionary<string, int>();
                _importNameIndexDict = new Dictionary<string, int>();

                TdmsFile tdmsFile = fileManager.TdmsFile;
                tdmsFile.Name = Pattern.PatternName;
                // Must run before GeneratePinItemGroup and GeneratePatternGroup, which read the
                // stored driver version.
                _minimumCompatibleDriverVersion = GenerateVersionChannels(tdmsFile);

                if (Options.GenerateHeaderComments)
                {
                    GenerateHeaderComments(tdmsFile);
                }
                // Time sets and imports come before the pattern group because instruction encoding
                // looks names up in their tables. A time-set name missing from the table makes the
                // lookup throw.
                GenerateTimeSetGroup(tdmsFile);

                GenerateImportGroup(tdmsFile);

                // Pin items must precede the pattern group because this step fills
                // _scanPinIndices, which the scan blocks use.
                GeneratePinItemGroup(tdmsFile);

                GeneratePatternGroup(tdmsFile);

                // The waveform groups come last because their name lists are filled only while
                // GeneratePatternGroup encodes instructions.
                GenerateSourceWaveformGroupIfNeeded(tdmsFile);
                GenerateCaptureWaveformGroupIfNeeded(tdmsFile);
            }
        }

        /// <summary>
        /// Writes the version values as file-level properties and returns the driver version, which
        /// the caller stores.
        /// </summary>
        private UInt32 GenerateVersionChannels(TdmsFile tdmsFile)
        {
            // Records the editor version this code was compiled with, next to the pattern's own
            // major and minor version.
            tdmsFile.AddProperty("CompiledWithVersion", TdmsPropertyDataType.U32, PatternVersionRequirements.CurrentEditorVersion);
            tdmsFile.AddProperty("VersionMajor", TdmsPropertyDataType.U32, Pattern.Version.Major);
            tdmsFile.AddProperty("VersionMinor", TdmsPropertyDataType.U32, Pattern.Version.Minor);

            UInt32 minimumCompatibleDriverVersion, minimumCompatibleEditorVersion, minimumCompatibleSoftFrontPanelRevisionNumber;
            // The third out value is stored under the DowngradeWarningOnSaveVersion property name.
            Pattern.GetMinimumCompatibleVersions(out minimumCompatibleDriverVersion, out minimumCompatibleEditorVersion, out minimumCompatibleSoftFrontPanelRevisionNumber);
            tdmsFile.AddProperty("MinimumCompatibleDriverVersion", TdmsPropertyDataType.U32, minimumCompatibleDriverVersion);
            tdmsFile.AddProperty("MinimumCompatibleEditorVersion", TdmsPropertyDataType.U32, minimumCompatibleEditorVersion);
            tdmsFile.AddProperty("DowngradeWarningOnSaveVersion", TdmsPropertyDataType.U32, minimumCompatibleSoftFrontPanelRevisionNumber);

            return minimumCompatibleDriverVersion;
        }

        /// <summary>
        /// Generates the header comments group in the TDMS file.
        /// </summary>
        /// <param name="tdmsFile">
        /// The tdmsFile object to contain the header comments.
        /// </param>
        protected void GenerateHeaderComments(TdmsFile tdmsFile)
        {
            // The Header group and its Comment channel are created even when there are no
            // comments, so the channel exists but holds no data.
            TdmsChannel commentChannel = tdmsFile.AddChannelGroup("Header").AddChannel("Comment", TdmsDataType.String);

            if (Pattern.HeaderComments.Count > 0)
            {
                // Copies the comments into an array sized from Count before the loop, because
                // AppendData writes arrays or lists.
                string[] headerComments = new string[Pattern.HeaderComments.Count];

                int i = 0;
                foreach (string str in Pattern.HeaderComments)
                {
                    headerComments[i++] = str;
                }

                AppendData(commentChannel, headerComments);
            }
        }

        /// <summary>
        /// Writes the import names and records each name's position, which GetLabelJumpAddressValue
        /// later encodes for imported jump targets.
        /// </summary>
        protected void GenerateImportGroup(TdmsFile tdmsFile)
        {
            TdmsChannel nameChannel = tdmsFile.AddChannelGroup("Import").AddChannel("Name", TdmsDataType.String);

            string[] imports = Pattern.CalculateImports().ToArray();

            for (int i = 0; i < imports.Length; i++)
            {
                // Uses the indexer rather than Add, so a repeated import name does not throw; the
                // name keeps its last position.
                _importNameIndexDict[imports[i]] = i;
            }

            // An empty import list writes no data, because AppendData skips empty arrays, but the
            // channel still exists.
            AppendData(nameChannel, imports);
        }
        
        /// <summary>
        /// Writes the source waveform names gathered during instruction encoding, so it has to run
        /// after GeneratePatternGroup.
        /// </summary>
        protected void GenerateSourceWaveformGroupIfNeeded(TdmsFile tdmsFile)
        {
            // The group is left out entirely when no instruction referenced a source waveform.
            if (_sourceWaveformNameList.Count > 0)
            {
                TdmsChannelGroup sourceWaveformGroup = tdmsFile.AddChannelGroup("SourceWaveform");
                TdmsChannel nameChannel = sourceWaveformGroup.AddChannel("Name", TdmsDataType.String);
                AppendData(nameChannel, _sourceWaveformNameList);
            }
        }
        
        /// <summary>
        /// Writes the capture waveform names gathered during instruction encoding. It has to run
        /// after GeneratePatternGroup.
        /// </summary>
        protected void GenerateCaptureWaveformGroupIfNeeded(TdmsFile tdmsFile)
        {
            // The group is left out entirely when no instruction referenced a capture waveform.
            if (_captureWaveformNameList.Count > 0)
            {
                TdmsChannelGroup captureWaveformGroup = tdmsFile.AddChannelGroup("CaptureWaveform");
                TdmsChannel nameChannel = captureWaveformGroup.AddChannel("Name", TdmsDataType.String);
                AppendData(nameChannel, _captureWaveformNameList);
            }
        }

        /// <summary>
        /// Generates the time sets group in the TDMS file.
        /// </summary>
        /// <param name="tdmsFile">
        /// The tdmsFile object to contain the time sets.
        /// </param>
        protected void GenerateTimeSetGroup(TdmsFile tdmsFile)
        {
            // A time set's row in this Name channel is the index that later goes into instruction
            // words.
            TdmsChannel nameChannel = tdmsFile.AddChannelGroup("TimeSet").AddChannel("Name", TdmsDataType.String);

            string[] timeSetList = Pattern.TimeSets.ToArray();
            for (int i = 0; i < timeSetList.Length; i++)
            {
                // Add throws ArgumentException if the pattern lists the same time-set name twice.
                _timeSetNameIndexDict.Add(timeSetList[i], i);
            }

            AppendData(nameChannel, timeSetList);
        }

        /// <summary>
        /// Generates the pin items group in the TDMS file.
        /// </summary>
        /// <param name="tdmsFile">
        /// The tdmsFile object to contain the PinItem group.
        /// </param>
        protected void GeneratePinItemGroup(TdmsFile tdmsFile)
        {
            // Pin groups are flattened into parallel channels. For items G(A,B) and C, PinGroup is
            // [G], PinName is [A,B,C] and PinNameGroupIndex is [0,0,-1].
            TdmsChannelGroup pinItemGroup = tdmsFile.AddChannelGroup("PinItem");

            // PinGroup and PinGroupFormat have one row per pin group. PinName, PinNameGroupIndex
            // and PinType have one row per pin, with group members expanded.
            TdmsChannel pinGroupChannel = pinItemGroup.AddChannel("PinGroup", TdmsDataType.String);
            TdmsChannel formatChannel = pinItemGroup.AddChannel("PinGroupFormat", TdmsDataType.U16);
            TdmsChannel pinNameChannel = pinItemGroup.AddChannel("PinName", TdmsDataType.String);
            TdmsChannel pinNameGrpIndexChannel = pinItemGroup.AddChannel("PinNameGroupIndex", TdmsDataType.I32);

            List<string> pinNameList = new List<string>();            // Holds pin names
            List<int> pinNameGrpIdxList = new List<int>();            // Holds pin group index
            List<int> pinTypeList = new List<int>();                  // Holds Pin.PinType
            List<string> pinGroupNameList = new List<string>();       // Holds PinGroup
            List<UInt16> pinGroupFormatList = new List<UInt16>();     // Holds PinGroupFormat

            // Counts only pin groups, so each value is a row index into the PinGroup channel.
            int id = 0;
            foreach (PinItem pinItem in Pattern.PinItems)
            {
                if (pinItem.IsPinGroup)
                {
                    pinGroupNameList.Add(pinItem.Name);
                    pinGroupFormatList.Add((UInt16)pinItem.Format);
                    // Every member pin is listed under the group's index. Its pattern pin index is
                    // used to read its type and to record it as a scan pin.
                    string[] pinNames = pinItem.GetAllPinNames();
                    pinNameList.AddRange(pinNames);
                    int pinGroupIndex = id++;
                    foreach (string pinName in pinNames)
                    {
                        int pinIndex = Pattern.GetPinIndexFromPinName(pinName);
                        pinNameGrpIdxList.Add(pinGroupIndex);
                        PinType pinType = Pattern.GetPinType(pinIndex);
                        pinTypeList.Add((int)pinType);
                        // A pin listed under more than one item is added to the scan list each
                        // time it appears.
                        if (pinType.IsScanPinType())
                        {
                            _scanPinIndices.Add(pinIndex);
                        }
                    }
                }
                else
                {
                    int pinIndex = Pattern.GetPinIndexFromPinName(pinItem.Name);
                    // -1 marks a pin that does not belong to any pin group.
                    pinNameGrpIdxList.Add(-1);
                    pinNameList.Add(pinItem.Name);
                    PinType pinType = Pattern.GetPinType(pinIndex);
                    pinTypeList.Add((int)pinType);
                    if (pinType.IsScanPinType())
                    {
                        _scanPinIndices.Add(pinIndex);
                    }
                }
            }

            AppendData(pinGroupChannel, pinGroupNameList);
            AppendData(formatChannel, pinGroupFormatList);
            AppendData(pinNameChannel, pinNameList);
            AppendData(pinNameGrpIndexChannel, pinNameGrpIdxList);
            // The PinType channel is written only when the minimum driver version is at least
            // 19.0, although the type list is always collected.
            if (_minimumCompatibleDriverVersion >= PatternVersionRequirements.Version_19_0)
            {
                TdmsChannel pinTypeChannel = pinItemGroup.AddChannel("PinType", TdmsDataType.I32);
                AppendData(pinTypeChannel, pinTypeList);
            }
        }

        /// <summary>
        /// Generates the pattern group in the TDMS file.
        /// </summary>
        /// <param name="tdmsFile">
        /// The tdmsFile object to contain the pattern group.
        /// </param>
        protected void GeneratePatternGroup(TdmsFile tdmsFile)
        {
            TdmsChannelGroup patternGroup = tdmsFile.AddChannelGroup("Pattern");

            // The Architecture value is fixed at 1.
            patternGroup.AddProperty("Architecture", TdmsPropertyDataType.U16, (ushort)1);

            patternGroup.AddProperty("VectorCount", TdmsPropertyDataType.I32, Pattern.VectorCount);
            patternGroup.AddProperty("IsKeepAlive", TdmsPropertyDataType.Boolean, Pattern.IsKeepAlivePattern);

            // A minimum driver version of 18.0 or later selects the block-compressed layout. The
            // block sizes and pin data width are stored as properties so a reader can split and
            // decode the blocks; older versions get the legacy layout.
            if (_minimumCompatibleDriverVersion >= PatternVersionRequirements.Version_18_0)
            {
                patternGroup.AddProperty("MaxEdgeMultiplierUsed", TdmsPropertyDataType.I32, Pattern.MaxEdgeMultiplierUsed);
                patternGroup.AddProperty("PinDataWidthInBytes", TdmsPropertyDataType.I32, PinDataWidthInBytes);

                patternGroup.AddProperty("MaxVectorsPerPinStateBlock", TdmsPropertyDataType.I32, Options.MaxVectorsPerPinStateBlock);
                patternGroup.AddProperty("MaxVectorsPerInstructionBlock", TdmsPropertyDataType.I32, Options.MaxVectorsPerInstructionBlock);
                patternGroup.AddProperty("MaxVectorsPerCommentBlock", TdmsPropertyDataType.I32, Options.MaxVectorsPerCommentBlock);

                GenerateVectors(patternGroup);
            }
            else
            {
                GenerateLegacyFormatVectors(patternGroup);
            }
        }

        /// <summary>
        /// Writes labels, optional comments and uncompressed pin states in blocks of 10,000
        /// vectors, then the uncompressed instructions.
        /// </summary>
        protected void GenerateLegacyFormatVectors(TdmsChannelGroup group)
        {
            // The comment channel is null when vector comments are off. Every later use of it is
            // guarded by the same option.
            TdmsChannel commentsChannel = (Options.GenerateVectorComments ? group.AddChannel("Comment", TdmsDataType.String) : null);
            TdmsChannel localLabelNameChannel = group.AddChannel("LocalLabelName", TdmsDataType.String);
            TdmsChannel localLabelLocationChannel = group.AddChannel("LocalLabelLocation", TdmsDataType.I32);
            TdmsChannel localLabelReferencedChannel = group.AddChannel("LocalLabelReferenced", TdmsDataType.Boolean);
            TdmsChannel exportLabelNameChannel = group.AddChannel("ExportLabelName", TdmsDataType.String);
            TdmsChannel exportLabelLocationChannel = group.AddChannel("ExportLabelLocation", TdmsDataType.I32);
            TdmsChannel pinStateChannel = group.AddChannel("PinState", TdmsDataType.U8);

            var referencedLocalLabels = Pattern.CalculateReferencedLocalLabels();

            // add pattern name as the local label
            if (Pattern.VectorCount > 0)
            {
                // The pattern name is written before any vector label, so it sits at index 0 both
                // in LocalLabelName and in the label dictionary.
                AppendData(localLabelNameChannel, new[] { Pattern.PatternName });
                AppendData(localLabelLocationChannel, new[] { 0 });
                AppendData(localLabelReferencedChannel, new[] { referencedLocalLabels.Contains(Pattern.PatternName) });
                _localLabelNameIndexDict[Pattern.PatternName] = 0;
                if (Pattern.Exports.Contains(Pattern.PatternName))
                {
                    AppendData(exportLabelNameChannel, new[] { Pattern.PatternName });
                    AppendData(exportLabelLocationChannel, new[] { 0 });
                }
            }

            int vectorCount = Pattern.VectorCount;
            List<String> comments = new List<string>();
            List<String> localLabelNameList = new List<string>();
            List<int> localLabelLocationList = new List<int>();
            List<bool> localLabelReferencedList = new List<bool>();
            List<String> exportLabelNameList = new List<string>();
            List<int> exportLabelLocationList = new List<int>();
            List<byte> pinStateDataList = new List<byte>();

            // pinStateIndex carries across blocks. Each vector advances it by that vector's
            // display edge multiplier.
            int vectorIndex = 0;
            int pinStateIndex = 0;
            while (vectorIndex < vectorCount)
            {
                if (Options.GenerateVectorComments)
                {
                    comments.Clear();
                }

                localLabelNameList.Clear();
                localLabelLocationList.Clear();
                localLabelReferencedList.Clear();
                exportLabelNameList.Clear();
                exportLabelLocationList.Clear();
                pinStateDataList.Clear();

                // The legacy layout ignores the block-size options; for example, 25,000 vectors
                // are written as blocks of 10,000, 10,000 and 5,000.
                int blockSize = Math.Min(10_000, vectorCount - vectorIndex);

                for (int i = vectorIndex; i < vectorIndex + blockSize; i++)
                {
                    if (Options.GenerateVectorComments)
                    {
                        // The legacy format keeps only the first comment of each vector.
                        comments.Add(Pattern.GetVectorComment(i, 0) ?? string.Empty);
                    }

                    // Appends this vector's label and export rows, if it has a label, and
                    // registers the label for jump encoding.
                    GetVectorLabelData(i, referencedLocalLabels, localLabelNameList, localLabelLocationList, localLabelReferencedList, exportLabelNameList, exportLabelLocationList);

                    // Adds one nibble per pin for this vector and moves pinStateIndex past its
                    // edges.
                    GetLegacyFormatVectorPinData(i, ref pinStateIndex, pinStateDataList);
                }

                if (Options.GenerateVectorComments)
                {
                    AppendData(commentsChannel, comments);
                }

                AppendData(localLabelNameChannel, localLabelNameList);
                AppendData(localLabelLocationChannel, localLabelLocationList);
                AppendData(localLabelReferencedChannel, localLabelReferencedList);
                AppendData(exportLabelNameChannel, exportLabelNameList);
                AppendData(exportLabelLocationChannel, exportLabelLocationList);
                // The legacy pin states are written without compression.
                AppendData(pinStateChannel, pinStateDataList.ToArray());

                vectorIndex += blockSize;
            }

            // Instructions are encoded only after every vector's label is registered, so a jump to
            // a later label still resolves.
            GenerateLegacyFormatInstructions(10000, group);
        }

        /// <summary>
        /// Encodes each vector's instruction word and writes the words uncompressed as U32 values,
        /// block by block.
        /// </summary>
        private void GenerateLegacyFormatInstructions(int maxVectorsPerBlock, TdmsChannelGroup group)
        {
            TdmsChannel instructionChannel = group.AddChannel("Instruction", TdmsDataType.U32);

            int vectorCount = Pattern.VectorCount;
            uint[] instructions = null;
            int vectorIndex = 0;
            while (vectorIndex < vectorCount)
            {
                int blockSize = Math.Min(maxVectorsPerBlock, vectorCount - vectorIndex);
                // Reuses the array while the block size stays the same. A shorter final block gets
                // a new array, so exactly blockSize words are written.
                if (instructions == null || instructions.Length != blockSize)
                {
                    instructions = new uint[blockSize];
                }
                for (int i = 0; i < blockSize; i++)
                {
                    instructions[i] = GetVectorInstructionRegisterBits(vectorIndex + i);
                }
                AppendData(instructionChannel, instructions);
                vectorIndex += blockSize;
            }
        }

        /// <summary>
        /// Records every scan vector's index and scan count, and packs the scan pins' states for
        /// all its scan items into fixed-capacity buffers. Each buffer is compressed and written
        /// when it fills, and once more at the end for any remainder.
        /// </summary>
        private void GenerateScanItemPinStateBlocks(TdmsChannelGroup patternGroup, List<int> scanVectorIndices)
        {
            // No scan channels are added at all when the pattern has no scan vectors.
            if (scanVectorIndices.Count == 0) // there are no scan vectors
            {
                return;
            }

            TdmsChannel scanVectorIndicesChannel = patternGroup.AddChannel("ScanVectorIndices", TdmsDataType.I32);
            TdmsChannel scanLengthsChannel = patternGroup.AddChannel("ScanLengths", TdmsDataType.I32);
            TdmsChannel pinStateChannel = patternGroup.AddChannel("ScanPinState", TdmsDataType.U8);
            TdmsChannel compressedLengthsChannel = patternGroup.AddChannel("ScanCompressedLengths", TdmsDataType.I32);
            TdmsChannel decompressedLengthsChannel = patternGroup.AddChannel("ScanDecompressedLengths", TdmsDataType.I32);

            int scanPinStateDataOffsetToFill = 0;
            // Each scan item takes PinDataWidthInBytes bytes per scan pin, so one buffer holds
            // MaxVectorsPerPinStateBlock items. For example, a width of 2, 3 scan pins and a block
            // size of 1,000 give 6,000 bytes, used 6 bytes per item.
            byte[] scanPinData = new byte[PinDataWidthInBytes * _scanPinIndices.Count * Options.MaxVectorsPerPinStateBlock];

            foreach (int scanVectorIndex in scanVectorIndices)
            {
                int displayEdgeMultiplier = Pattern.GetVectorDisplayEdgeMultiplier(scanVectorIndex);
                int scanCount = Pattern.GetVectorScanCount(scanVectorIndex);

                // With no scan pins, only the scan vector indices and scan counts are written.
                if (_scanPinIndices.Count > 0)
                {
                    // parallelPinStateIdx starts at the state index the pattern returns for this
                    // scan vector and advances by displayEdgeMultiplier for each scan item.
                    int parallelPinStateIdx = Pattern.GetPinStateIndexForCompiling(scanVectorIndex, 0, 0);

                    // The effective edge multipliers are computed once per scan vector, at its
                    // starting state index, and reused for every one of its scan items.
                    List<int> effectiveEdgeMultipliers = new List<int>();
                    foreach (int pinIndex in _scanPinIndices)
                    {
                        effectiveEdgeMultipliers.Add(Pattern.GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(parallelPinStateIdx, pinIndex, displayEdgeMultiplier));
                    }

                    for (int i = 0; i < scanCount; i++)
                    {
                        GetScanItemPinStates(scanPinData, ref scanPinStateDataOffsetToFill, ref parallelPinStateIdx, displayEdgeMultiplier, effectiveEdgeMultipliers);

                        // Exact equality is enough because the capacity is a whole multiple of the
                        // item size. The buffer is then reused from offset zero, so blocks can
                        // start and end in the middle of a scan vector.
                        if (scanPinStateDataOffsetToFill == scanPinData.Length)
                        {
                            byte[] compressedData = ZLib.Compress(scanPinData);
                            AppendData(pinStateChannel, compressedData);
                            compressedLengthsChannel.AppendData(compressedData.Length);
                            decompressedLengthsChannel.AppendData(scanPinData.Length);
                            scanPinStateDataOffsetToFill = 0;
                        }
                    }
                }

                scanVectorIndicesChannel.AppendData(scanVectorIndex);
                scanLengthsChannel.AppendData(scanCount);
            }

            // Writes the partly filled last buffer. Resizing trims the unused tail, so the
            // recorded decompressed length matches the bytes compressed.
            if (scanPinStateDataOffsetToFill > 0)
            {
                Array.Resize<byte>(ref scanPinData, scanPinStateDataOffsetToFill);
                byte[] compressedData = ZLib.Compress(scanPinData);
                AppendData(pinStateChannel, compressedData);
                compressedLengthsChannel.AppendData(compressedData.Length);
                decompressedLengthsChannel.AppendData(scanPinData.Length);
            }
        }

        /// <summary>
        /// For each scan pin, writes its effective edge multiplier minus one, then
        /// ceil(MaxEdgeMultiplierUsed/2) bytes holding two states each, with the earlier edge in
        /// the upper four bits. Slots beyond the pin's own multiplier stay zero; with a maximum of
        /// 3 and a pin multiplier of 2, the bytes are [1, (s0&lt;&lt;4)|s1, 0].
        /// </summary>
        private void GetScanItemPinStates(byte[] pinData, ref int pinDataOffset, ref int pinStateIndex, int displayEdgeMultiplier, List<int> effectiveEdgeMultipliers)
        {
            for (int i = 0; i < _scanPinIndices.Count; i++)
            {
                int pinIdx = _scanPinIndices[i];
                int edgeMultiplier = effectiveEdgeMultipliers[i];

                // The multiplier is stored minus one, so a value of 1 is written as 0.
                byte edgeMultiplierByte = (byte)(edgeMultiplier - 1);
                pinData[pinDataOffset++] = edgeMultiplierByte;
                for (int j = 0; j < Pattern.MaxEdgeMultiplierUsed; j += 2)
                {
                    byte b = 0x0;
                    if (j < edgeMultiplier)
                    {
                        b |= (byte)(GetPinStateRegisterBits(Pattern.GetPinStateUsingPinStateIndex(pinStateIndex + j, pinIdx)) << 4);
                    }
                    if (j + 1 < edgeMultiplier)
                    {
                        b |= GetPinStateRegisterBits(Pattern.GetPinStateUsingPinStateIndex(pinStateIndex + j + 1, pinIdx));
                    }

                    pinData[pinDataOffset++] = b;
                }
            }

            // Advances by the display edge multiplier rather than any pin's effective one, so all
            // pins stay aligned to the next scan item.
            pinStateIndex += displayEdgeMultiplier;
        }

        /// <summary>
        /// Generates the vectors in the TDMS file.
        /// </summary>
        /// <param name="group">
        ///  The channel group to contain the vectors.
        /// </param>
        protected void GenerateVectors(TdmsChannelGroup group)
        {
            // Writes labels and compressed pin-state blocks, then the scan blocks, comments and
            // instructions, all into the given group.
            bool hasScanVector = Pattern.HasScanVector;

            TdmsChannel localLabelNameChannel = group.AddChannel("LocalLabelName", TdmsDataType.String);
            TdmsChannel localLabelLocationChannel = group.AddChannel("LocalLabelLocation", TdmsDataType.I32);
            TdmsChannel localLabelReferencedChannel = group.AddChannel("LocalLabelReferenced", TdmsDataType.Boolean);
            TdmsChannel exportLabelNameChannel = group.AddChannel("ExportLabelName", TdmsDataType.String);
            TdmsChannel exportLabelLocationChannel = group.AddChannel("ExportLabelLocation", TdmsDataType.I32);
            // Each compressed block's length and original length are appended in block order, so a
            // reader can cut PinState back into blocks.
            TdmsChannel pinStateChannel = group.AddChannel("PinState", TdmsDataType.U8);
            TdmsChannel compressedLengthsChannel = group.AddChannel("PinStateCompressedLengths", TdmsDataType.I32);
            TdmsChannel decompressedLengthsChannel = group.AddChannel("PinStateDecompressedLengths", TdmsDataType.I32);

            var referencedLocalLabels = Pattern.CalculateReferencedLocalLabels();

            // add pattern name as the local label
            if (Pattern.VectorCount > 0)
            {
                localLabelNameChannel.AppendData(Pattern.PatternName);
                localLabelLocationChannel.AppendData(0);
                localLabelReferencedChannel.AppendData(referencedLocalLabels.Contains(Pattern.PatternName));
                _localLabelNameIndexDict[Pattern.PatternName] = 0;
                if (Pattern.Exports.Contains(Pattern.PatternName))
                {
                    exportLabelNameChannel.AppendData(Pattern.PatternName);
                    exportLabelLocationChannel.AppendData(0);
                }
            }

            int pinCount = Pattern.PinCount;
            int pinDataWidthInBytes = PinDataWidthInBytes;

            int vectorCount = Pattern.VectorCount;
            List<String> localLabelNameList = new List<string>();
            List<int> localLabelLocationList = new List<int>();
            List<bool> localLabelReferencedList = new List<bool>();
            List<String> exportLabelNameList = new List<string>();
            List<int> exportLabelLocationList = new List<int>();
            // The array is reused between blocks of equal size and reallocated when the size
            // changes, as for a shorter final block.
            byte[] pinDataArray = null;
            List<int> scanVectorIndices = new List<int>();

            int vectorIndex = 0;
            int pinStateIndex = 0;
            while (vectorIndex < vectorCount)
            {
                localLabelNameList.Clear();
                localLabelLocationList.Clear();
                localLabelReferencedList.Clear();
                exportLabelNameList.Clear();
                exportLabelLocationList.Clear();

                // The block size comes from the options; 2,500 vectors with a block size of 1,000
                // are written as 1,000, 1,000 and 500.
                int blockSize = Math.Min(Options.MaxVectorsPerPinStateBlock, vectorCount - vectorIndex);
                // GetParallelVectorPinStateData writes PinDataWidthInBytes bytes per pin per
                // vector, so this size is filled exactly.
                int size = pinDataWidthInBytes * pinCount * blockSize;
                if (pinDataArray == null || pinDataArray.Length != size)
                {
                    pinDataArray = new byte[size];
                }

                int pinDataOffset = 0;
                for (int i = vectorIndex; i < vectorIndex + blockSize; i++)
                {
                    // Checking HasScanVector first avoids calling IsScanVector for each vector of
                    // a pattern that has no scan vectors.
                    bool isScanVector = hasScanVector && Pattern.IsScanVector(i);

                    GetVectorLabelData(i, referencedLocalLabels, 
                        localLabelNameList, localLabelLocationList, localLabelReferencedList, 
                        exportLabelNameList, exportLabelLocationList);
                    // Also moves pinStateIndex past a scan vector's scan items, so the next vector
                    // reads its own states.
                    GetParallelVectorPinStateData(i, pinDataArray, ref pinDataOffset, ref pinStateIndex, isScanVector);

                    if (isScanVector)
                    {
                        // Scan vector indices are collected across all blocks. Their scan pin
                        // states are written afterwards, in separate channels.
                        scanVectorIndices.Add(i);
                    }
                }

                AppendData(localLabelNameChannel, localLabelNameList);
                AppendData(localLabelLocationChannel, localLabelLocationList);
                AppendData(localLabelReferencedChannel, localLabelReferencedList);
                AppendData(exportLabelNameChannel, exportLabelNameList);
                AppendData(exportLabelLocationChannel, exportLabelLocationList);

                byte[] compressedData = ZLib.Compress(pinDataArray);
                AppendData(pinStateChannel, compressedData);
                compressedLengthsChannel.AppendData(compressedData.Length);
                decompressedLengthsChannel.AppendData(pinDataArray.Length);

                vectorIndex += blockSize;
            }

            // Scan blocks need the full list of scan vectors. Instructions come after every label
            // has been registered, so forward jumps resolve.
            GenerateScanItemPinStateBlocks(group, scanVectorIndices);

            GenerateComments(group);
            GenerateInstructions(group);
        }

        /// <summary>
        /// Each block holds a table of two ints per comment slot, a UTF-8 byte length and an
        /// offset, followed by the concatenated comment text. The block is compressed as one
        /// buffer.
        /// </summary>
        private void GenerateComments(TdmsChannelGroup group)
        {
            // The three comment channels are added even when comments are off; they are then left
            // empty.
            TdmsChannel commentChannel = group.AddChannel("Comment", TdmsDataType.U8);
            TdmsChannel compressedLengthsChannel = group.AddChannel("CommentCompressedLengths", TdmsDataType.I32);
            TdmsChannel decompressedLengthsChannel = group.AddChannel("CommentDecompressedLengths", TdmsDataType.I32);

            if (Options.GenerateVectorComments)
            {
                int vectorCount = Pattern.VectorCount;
                int[] commentSizeData = null;

                int vectorIndex = 0;
                while (vectorIndex < vectorCount)
                {
                    // A new byte list and a zero offset for each block, so the offsets count from
                    // the start of that block's text.
                    List<byte> comments = new List<byte>();
                    int commentOffset = 0;

                    int blockSize = Math.Min(Options.MaxVectorsPerCommentBlock, vectorCount - vectorIndex);
                    // Each vector has MaxEdgeMultiplierUsed comment slots with two ints each; a
                    // block of 2 vectors with a maximum of 2 needs 8 ints.
                    int size = blockSize * Pattern.MaxEdgeMultiplierUsed * 2;
                    if (commentSizeData == null || commentSizeData.Length != size)
                    {
                        commentSizeData = new int[size];
                    }

                    for (int i = 0; i < blockSize; i++)
                    {
                        int currentVectorIndex = vectorIndex + i;

                        for (int commentIdx = 0; commentIdx < Pattern.MaxEdgeMultiplierUsed; commentIdx++)
                        {
                            // For example, with a maximum of 2, vector 1 of the block at slot 0
                            // uses ints 4 and 5.
                            int idx = (i * Pattern.MaxEdgeMultiplierUsed + commentIdx) * 2;

                            string comment = Pattern.GetVectorComment(currentVectorIndex, commentIdx);

                            // A null or empty comment records length 0 and the current offset, and
                            // adds no text bytes.
                            if (string.IsNullOrEmpty(comment))
                            {
                                commentSizeData[idx] = 0;
                                commentSizeData[idx + 1] = commentOffset;
                            }
                            else
                            {
                                byte[] bytes = Encoding.UTF8.GetBytes(comment);
                                comments.AddRange(bytes);
                                commentSizeData[idx] = bytes.Length;
                                commentSizeData[idx + 1] = commentOffset;
                                commentOffset += bytes.Length;
                            }
                        }
                    }

                    // The table comes first, at 4 bytes per int, followed by the text. One vector
                    // with "ab" in slot 0 and nothing in slot 1 gives the table [2,0,0,2] and 16 +
                    // 2 = 18 bytes.
                    int bytesCount = commentSizeData.Length * 4;
                    byte[] uncompressedBytes = new byte[bytesCount + comments.Count];
                    // Buffer.BlockCopy copies the ints' raw bytes, so the table keeps the
                    // machine's byte order.
                    Buffer.BlockCopy(commentSizeData, 0, uncompressedBytes, 0, bytesCount);

                    comments.CopyTo(0, uncompressedBytes, bytesCount, comments.Count);

                    byte[] compressedComments = ZLib.Compress(uncompressedBytes);
                    AppendData(commentChannel, compressedComments);
                    compressedLengthsChannel.AppendData(compressedComments.Length);
                    decompressedLengthsChannel.AppendData(uncompressedBytes.Length);

                    vectorIndex += blockSize;
                }
            }
        }

        /// <summary>
        /// Encodes each vector's 32-bit instruction word, then compresses and writes the words in
        /// blocks of MaxVectorsPerInstructionBlock.
        /// </summary>
        private void GenerateInstructions(TdmsChannelGroup group)
        {
            TdmsChannel instructionChannel = group.AddChannel("Instruction", TdmsDataType.U8);
            TdmsChannel compressedLengthsChannel = group.AddChannel("InstructionCompressedLengths", TdmsDataType.I32);
            TdmsChannel decompressedLengthsChannel = group.AddChannel("InstructionDecompressedLengths", TdmsDataType.I32);

            int vectorCount = Pattern.VectorCount;
            uint[] instructionData = null;

            int vectorIndex = 0;
            while (vectorIndex < vectorCount)
            {
                int blockSize = Math.Min(Options.MaxVectorsPerInstructionBlock, vectorCount - vectorIndex);
                // The array is reallocated only when the block size changes, so only the final
                // shorter block triggers a new one.
                if (instructionData == null || instructionData.Length != blockSize)
                {
                    instructionData = new uint[blockSize];
                }
                for (int i = 0; i < blockSize; i++)
                {
                    instructionData[i] = GetVectorInstructionRegisterBits(vectorIndex + i);
                }

                byte[] compressedArray = ZLib.Compress(instructionData);
                AppendData(instructionChannel, compressedArray);
                compressedLengthsChannel.AppendData(compressedArray.Length);
                // The decompressed length is in bytes: 4 per instruction word.
                decompressedLengthsChannel.AppendData(instructionData.Length * 4);

                vectorIndex += blockSize;
            }
        }

        /// <summary>
        /// Calculates the vector label and its location.
        /// </summary>
        /// <param name="vectorIndex">
        /// The vector for which to calculate the value.
        /// </param>
        /// <param name="referencedLocalLabels">
        /// The local labels that are referenced within this pattern.
        /// </param>
        /// <param name="localLabelNameData">
        /// The list of all local label names used for this pattern. This function adds new names.
        /// </param>
        /// <param name="localLabelLocationData">
        /// The list of all local label vector locations within this pattern. This function adds new locations.
        /// </param>
        /// <param name="localLabelReferencedData">
        /// The list of flags telling whether each local label is referenced. This function adds new flags.
        /// </param>
        /// <param name="exportLabelNameData">
        /// The list of all export label names defined for this pattern. This function adds new names.
        /// </param>
        /// <param name="exportLabelLocationData">
        /// The list of all export label locations within this pattern. This function adds new locations.
        /// </param>
        protected void GetVectorLabelData(int vectorIndex, 
            HashSet<string> referencedLocalLabels, 
            IList<string> localLabelNameData, IList<int> localLabelLocationData, IList<bool> localLabelReferencedData, 
            IList<string> exportLabelNameData, IList<int> exportLabelLocationData)
        {
            // Vectors without a label add nothing to any of the lists.
            string label = Pattern.GetVectorLabel(vectorIndex);

            if (!string.IsNullOrEmpty(label))
            {
                localLabelNameData.Add(label);
                localLabelLocationData.Add(vectorIndex);
                // The index is the dictionary count before insertion; after the pattern name at 0,
                // the first vector label gets 1, the next 2, and so on.
                _localLabelNameIndexDict[label] = _localLabelNameIndexDict.Count; // new local label
                localLabelReferencedData.Add(referencedLocalLabels.Contains(label));

                // Only labels listed in Pattern.Exports also get export rows.
                if (Pattern.Exports.Contains(label))
                {
                    exportLabelNameData.Add(label);
                    exportLabelLocationData.Add(vectorIndex);
                }
            }
        }

        /// <summary>
        /// Builds the 32-bit instruction word from the command bits, the time-set bits and the
        /// encoded target, combined with OR.
        /// </summary>
        protected UInt32 GetVectorInstructionRegisterBits(int vectorIndex)
        {
            UInt32 bits;

            string target;
            OpcodeTargetReferenceType targetRefType;
            // The pattern returns the command bits together with the opcode's target name and the
            // kind of target.
            bits = Pattern.GetVectorCommandAsBits(vectorIndex, out target, out targetRefType);
            bits |= GetTimingSetRegisterBits(vectorIndex);

            // Encoding waveform targets also registers new waveform names, which fills the lists
            // the waveform groups write later. Other target kinds add no bits.
            switch (targetRefType)
            {
                case OpcodeTargetReferenceType.Label:
                    // Throws if the label is neither a registered local label nor an import.
                    bits |= GetLabelJumpAddressValue(target);
                    break;

                case OpcodeTargetReferenceType.SourceWaveform:
                    bits |= GetSourceStartWaveformBits(target);
                    break;

                case OpcodeTargetReferenceType.CaptureWaveform:
                    bits |= GetCaptureStartWaveformBits(target);
                    break;
            }

            return bits;
        }

        /// <summary>
        /// Gets the pin value in regular and Scan format for a particular vector.
        /// </summary>
        /// <param name="vectorIndex">
        /// The index of the vector for which to give the pin state value.
        /// </param>
        /// <param name="pinData">
        /// The array receiving the pin state data: for each pin an edge multiplier byte,
        /// followed by bytes that each hold two pin states.
        /// </param>
        /// <param name="pinDataOffset">
        /// The current offset into the pin state data array to use when adding to the array.
        /// </param>
        /// <param name="pinStateIndex">
        /// The index of the pin state in the pattern to start retrieving from.
        /// </param>
        /// <param name="isScanVector">
        /// Specifies whether the vector is a scan vector.
        /// </param>
        protected void GetParallelVectorPinStateData(int vectorIndex, byte[] pinData, ref int pinDataOffset, ref int pinStateIndex, bool isScanVector)
        {
            // Writes PinDataWidthInBytes bytes per pin: the effective edge multiplier minus one,
            // then pairs of states, the earlier edge in the upper four bits.
            int pinCount = Pattern.PinCount;

            int displayEdgeMultiplier = Pattern.GetVectorDisplayEdgeMultiplier(vectorIndex);

            for (int i = 0; i < pinCount; i++)
            {
                bool isScanPin = isScanVector && Pattern.IsScanPin(i);
                // For a scan pin of a scan vector, the multiplier is read at the first state after
                // the vector's own states, which is where the scan items start.
                int valueCalculationIndex = isScanPin ? pinStateIndex + displayEdgeMultiplier : pinStateIndex;

                int edgeMultiplier = Pattern.GetEffectiveEdgeMultiplierAtPinStateIndexAndPin(valueCalculationIndex, i, displayEdgeMultiplier);

                byte edgeMultiplierByte = (byte)(edgeMultiplier - 1);
                pinData[pinDataOffset++] = edgeMultiplierByte;
                for (int j = 0; j < Pattern.MaxEdgeMultiplierUsed; j += 2)
                {
                    byte b = 0x0;

                    // Scan pins keep only their multiplier byte here; their state bytes stay zero
                    // because their states go into the separate scan blocks.
                    if (!isScanPin)
                    {
                        if (j < edgeMultiplier)
                        {
                            b |= (byte)(GetPinStateRegisterBits(Pattern.GetPinStateUsingPinStateIndex(pinStateIndex + j, i)) << 4);
                        }

                        if (j + 1 < edgeMultiplier)
                        {
                            b |= GetPinStateRegisterBits(Pattern.GetPinStateUsingPinStateIndex(pinStateIndex + j + 1, i));
                        }
                    }

                    pinData[pinDataOffset++] = b;
                }
            }

            // A scan vector also skips its scan items; a display multiplier of 2 with a scan count
            // of 5 advances the index by 2 + 10 = 12.
            pinStateIndex += displayEdgeMultiplier;

            if (isScanVector)
            {
                pinStateIndex += Pattern.GetVectorScanCount(vectorIndex) * displayEdgeMultiplier;
            }
        }

        /// <summary>
        /// Packs one state per pin, two pins per byte. The even-indexed pin goes in the lower four
        /// bits and the next pin in the upper four, the reverse of the parallel layout.
        /// </summary>
        protected void GetLegacyFormatVectorPinData(int vectorIndex, ref int pinStateIndex, IList<byte> pinData)
        {
            int pinCount = Pattern.PinCount;

            for (int i = 0; i < pinCount; i += 2)
            {
                // Only the state at the vector's first edge is read; with 3 pins this gives 2
                // bytes, and the second byte's upper half is zero.
                byte pinStates = GetPinStateRegisterBits(Pattern.GetPinStateUsingPinStateIndex(pinStateIndex, i));
                if (i + 1 < pinCount)
                {
                    pinStates |= (byte)(GetPinStateRegisterBits(Pattern.GetPinStateUsingPinStateIndex(pinStateIndex, i + 1)) << 4);
                }

                pinData.Add(pinStates);
            }

            // Skips all of the vector's edges so the next vector starts at its own first state.
            pinStateIndex += Pattern.GetVectorDisplayEdgeMultiplier(vectorIndex);
        }

        /// <summary>
        /// Calculates the time set of the vector.
        /// </summary>
        /// <param name="vectorIndex">
        /// The vector for which to calculate the value.
        /// </param>
        protected UInt32 GetTimingSetRegisterBits(int vectorIndex)
        {
            // A time set of "-" keeps TimeSetPrevious. Any other name is replaced by its table
            // index shifted to TimeSetBitPosition.
            UInt32 value = TimberWolfRegisterMap.TimeSetPrevious;

            string timeSet = Pattern.GetVectorTimeSet(vectorIndex);

            if (timeSet != "-")
            {
                // A name missing from the time-set table throws KeyNotFoundException.
                value = (UInt32)(_timeSetNameIndexDict[timeSet] << TimberWolfRegisterMap.TimeSetBitPosition);
            }
            return value;
        }

        /// <summary>
        /// Gets SourceWaveform for the opcode.
        /// </summary>
        /// <param name="target">
        /// The waveform target.
        /// </param>
        /// <returns>
        /// Returns SourceWaveform with padding for the opcode.
        /// </returns>
        private UInt32 GetSourceStartWaveformBits(string target)
        {
            int index;
            // The first reference to a waveform assigns the next index and records its name for
            // the SourceWaveform group.
            if (!_sourceWaveformNameToIndex.TryGetValue(target, out index))
            {
                _sourceWaveformNameList.Add(target);
                index = _sourceWaveformNameList.Count - 1;
                _sourceWaveformNameToIndex.Add(target, index);
            }

            // Only the low nine bits of the index are kept, giving values from 0 to 511.
            return (UInt32)(index & 0x1FF);
        }

        /// <summary>
        /// Gets CaptureWaveform for the opcode.
        /// </summary>
        /// <param name="target">
        /// The waveform target.
        /// </param>
        /// <returns>
        /// Returns CaptureWaveform with padding for the opcode.
        /// </returns>
        private UInt32 GetCaptureStartWaveformBits(string target)
        {
            int index;
            // The first reference to a waveform assigns the next index and records its name for
            // the CaptureWaveform group.
            if (!_captureWaveformNameToIndex.TryGetValue(target, out index))
            {
                _captureWaveformNameList.Add(target);
                index = _captureWaveformNameList.Count - 1;
                _captureWaveformNameToIndex.Add(target, index);
            }

            // Only the low nine bits of the index are kept, giving values from 0 to 511.
            return (UInt32)(index & 0x1FF);
        }

        /// <summary>
        /// The GetLabelJumpAddressValue method determines if the jump address references a
        /// local or exported pattern within the pattern and encodes the pattern identifier.
        /// </summary>
        /// <param name="label">
        /// The label of the desired vector.
        /// </param>
        /// <returns>
        /// Returns the value of the vector to jump to.
        /// </returns>
        protected UInt16 GetLabelJumpAddressValue(string label)
        {
            UInt16 value = 0x0000;

            int index;
            // Local labels are checked first, so a local label hides an import with the same name.
            if (_localLabelNameIndexDict.TryGetValue(label, out index))
            {
                value |= (UInt16)index;
            }
            else if (_importNameIndexDict.TryGetValue(label, out index))
            {
                // 0x2000 marks the target as an import; the index is then its row in the Import
                // channel.
                value |= 0x2000;
                value |= (UInt16)index;
            }
            else
            {
                throw new InvalidOperationException("Label used in opcode not found!!");
            }

            return value;
        }

        /// <summary>
        /// Converts the list to an array so both overloads share the same empty-data check.
        /// </summary>
        private static void AppendData<T>(TdmsChannel channel, List<T> data)
        {
            AppendData(channel, data.ToArray());
        }

        private static void AppendData<T>(TdmsChannel channel, T[] data)
        {
            // Empty data is not written, but the channel itself already exists.
            if (data.Length > 0)
            {
                channel.AppendData(data);
            }
        }

        /// <summary>
        /// The PinState value is used directly as the register bits. Callers place it in one half
        /// of a byte.
        /// </summary>
        private static Byte GetPinStateRegisterBits(PinState pinState)
        {
            return (byte)pinState;
        }

        /// <summary>
        /// Returns one byte for the edge multiplier plus one byte per two edges, rounding up.
        /// </summary>
        public static int CalculatePinDataWidthInBytes(int maxEdgeMultiplierUsed)
        {
            // A maximum of 1 gives 1 + 0 + 1 = 2, 3 gives 1 + 1 + 1 = 3, and 4 gives 1 + 2 = 3.
            int pinDataWidthInBytes = 1 + (maxEdgeMultiplierUsed / 2);
            if (maxEdgeMultiplierUsed % 2 != 0)
            {
                pinDataWidthInBytes++;
            }

            return pinDataWidthInBytes;
        }

        /// <summary>
        /// Recomputed from the pattern on each access rather than cached.
        /// </summary>
        public int PinDataWidthInBytes => CalculatePinDataWidthInBytes(Pattern.MaxEdgeMultiplierUsed);
    }
}
