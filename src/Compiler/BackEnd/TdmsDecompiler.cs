using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NationalInstruments.Tdms;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;
using NationalInstruments.PatternBasedDigital.Model.Resources;
using NationalInstruments.Core;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd
{
    internal class TdmsDecompiler
    {
        /// <summary>
        /// The source file path.
        /// </summary>
        private readonly string _sourceFilePath;

        /// <summary>
        /// The pattern that will be decompiled when decompile is called. This file is the target.
        /// </summary>
        private readonly IPattern _pattern;

        /// <summary>
        /// The names of the timesets from the file.
        /// Used for converting the binary data of the timeset portion of the instructions.
        /// </summary>
        private string[] _timeSets;

        /// <summary>
        /// The names of the source waveforms from the file.
        /// </summary>
        private string[] _sourceWaveforms;

        /// <summary>
        /// The names of the capture waveforms from the file.
        /// </summary>
        private string[] _captureWaveforms;

        /// <summary>
        /// The names of the imported labels from the file.
        /// </summary>
        private string[] _importLabelNames;

        /// <summary>
        /// The names of the local labels from the file.
        /// </summary>
        private string[] _localLabelNames;

        /// <summary>
        /// The version of the loaded file.
        /// </summary>
        private Version _loadedFileVersion;

        /// <summary>
        /// The compiled with version of the loaded file.
        /// </summary>
        private uint? _compiledWithVersion;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="pattern">The pattern being loaded from the file.</param>
        /// <param name="sourceFilePath">The path to the binary file that will be loaded.</param>
        public TdmsDecompiler(IPattern pattern, string sourceFilePath)
        {
            if (pattern == null)
            {
                throw new ArgumentNullException("pattern");
            }
            _pattern = pattern;
            _sourceFilePath = sourceFilePath;
        }

        /// <summary>
        /// Decompiles the <see cref="IPattern"/> passed into the constructor from a binary file to the graphical representation
        /// in memory. All data is loaded from the file. Nothing else is needed.
        /// </summary>
        public void DecompilePattern()
        {
            // The path is not checked in the constructor. A file that cannot be opened fails here,
            // outside both try blocks, so that error is not wrapped in FormatException.
            using (TdmsFileManager fileMgr = new TdmsFileManager(_sourceFilePath, TdmsFileManagerMode.Read))
            {
                // Stays 0 when neither property exists, which always passes the version check
                // below. The editor property takes precedence over the driver property when both
                // exist.
                uint minimumEditorVersionRequired = 0;
                try
                {
                    TdmsProperty minimumEditorVersionRequiredProperty =
                        fileMgr.TdmsFile.GetProperty("MinimumCompatibleEditorVersion");

                    TdmsProperty minimumDriverVersionRequiredProperty =
                        fileMgr.TdmsFile.GetProperty("MinimumCompatibleDriverVersion");

                    if (minimumEditorVersionRequiredProperty != null)
                    {
                        minimumEditorVersionRequired = minimumEditorVersionRequiredProperty.GetValue<uint>();
                    }
                    else if (minimumDriverVersionRequiredProperty != null)
                    {
                        minimumEditorVersionRequired = minimumDriverVersionRequiredProperty.GetValue<uint>();
                    }
                }
                catch (Exception e)
                {
                    // It's possible that there is an invalid property, or no properties at all.
                    throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat, e);
                }

                if (minimumEditorVersionRequired > PatternVersionRequirements.CurrentEditorVersion)
                {
                    throw new FormatException(LocalizedStrings.MinimumCompatibleVersionGreaterThanOurVersion);
                }

                try
                {
                    _pattern.PatternName = fileMgr.TdmsFile.Name;

                    // Version.
                    _pattern.Version.Major = fileMgr.TdmsFile.GetProperty("VersionMajor").GetValue<uint>();
                    _pattern.Version.Minor = fileMgr.TdmsFile.GetProperty("VersionMinor").GetValue<uint>();
                    // Captured before the reset below, so later format checks such as the export
                    // names see the file's real version.
                    _loadedFileVersion = _pattern.Version.AsVersion;
                    // Older files are loaded with the pattern's version set to 1.1 instead of the
                    // numbers stored in the file.
                    if (_loadedFileVersion < PatternVersions.Current)
                    {
                        _pattern.Version.Major = 1;
                        _pattern.Version.Minor = 1;
                    }

                    TdmsProperty downgradeWarningOnSaveVersionProperty = fileMgr.TdmsFile.GetProperty("DowngradeWarningOnSaveVersion");
                    if (downgradeWarningOnSaveVersionProperty != null)
                    {
                        _pattern.DowngradeWarningOnSaveVersion = downgradeWarningOnSaveVersionProperty.GetValue<uint>();
                    }

                    TdmsProperty compiledWithVersionProperty = fileMgr.TdmsFile.GetProperty("CompiledWithVersion");
                    if (compiledWithVersionProperty != null)
                    {
                        _compiledWithVersion = compiledWithVersionProperty.GetValue<uint>();
                    }


                    // Header and source/capture waveform groups may be absent. TimeSet, Import,
                    // PinItem and Pattern groups must exist, or the null access is reported as an
                    // invalid file.
                    DecompileHeaderGroup(fileMgr.TdmsFile.GetChannelGroup("Header"));
                    DecompileTimingSetGroup(
                        fileMgr.TdmsFile.GetChannelGroup("TimeSet"));
                    DecompileSourceWaveformGroup(
                        fileMgr.TdmsFile.GetChannelGroup("SourceWaveform"));
                    DecompileCaptureWaveformGroup(
                        fileMgr.TdmsFile.GetChannelGroup("CaptureWaveform"));
                    DecompileImportGroup(
                        fileMgr.TdmsFile.GetChannelGroup("Import"));

                    // Counted while reading pins; the new format loader needs it to size each scan
                    // item.
                    int scanPinCount;
                    DecompilePinItemGroup(
                        fileMgr.TdmsFile.GetChannelGroup("PinItem"),
                        out scanPinCount);

                    TdmsChannelGroup patternGroup =
                        fileMgr.TdmsFile.GetChannelGroup("Pattern");

                    // Relies on PatternName and _loadedFileVersion, both set above.
                    DecompileExportNameChannel(patternGroup);

                    if (patternGroup.GetProperty("MaxEdgeMultiplierUsed") == null)
                    {
                        // No properties with those names, means our original file format (maximum file format version 1).
                        DecompileLegacyFormatPatternGroup(patternGroup);
                    }
                    else
                    {
                        // New file format loader.
                        DecompilePatternGroup(patternGroup, scanPinCount);
                    }
                }
                catch (Exception e)
                {
                    // Any exception while reading the file means the file is invalid somehow.
                    throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat, e);
                }
            }
        }

        /// <summary>
        /// Decompiles the header group.
        /// </summary>
        /// <param name="headerGroup">The header group.</param>
        private void DecompileHeaderGroup(TdmsChannelGroup headerGroup)
        {
            // A missing header group or comment channel leaves HeaderComments unchanged.
            if (headerGroup == null)
            {
                return;
            }

            TdmsChannel commentChannel = headerGroup.GetChannel("Comment");
            if (commentChannel == null)
            {
                return;
            }

            string[] headerComments = commentChannel.GetData<string>(0, (int)commentChannel.DataCount);
            foreach (string comment in headerComments)
            {
                _pattern.HeaderComments.Add(comment);
            }
        }

        /// <summary>
        /// Reads the timing set names from the timing set group.
        /// </summary>
        /// <param name="timeSetGroup">The timing set data group.</param>
        private void DecompileTimingSetGroup(TdmsChannelGroup timeSetGroup)
        {
            TdmsChannel channel = timeSetGroup.GetChannel("Name");
            _timeSets = channel.GetData<string>(0, (int) channel.DataCount);
        }

        /// <summary>
        /// Reads the source waveform names from the source waveform group.
        /// </summary>
        /// <param name="sourceWaveformGroup">The source waveform data group.</param>
        private void DecompileSourceWaveformGroup(TdmsChannelGroup sourceWaveformGroup)
        {
            if (sourceWaveformGroup != null)
            {
                TdmsChannel channel = sourceWaveformGroup.GetChannel("Name");
                _sourceWaveforms = channel.GetData<string>(0, (int) channel.DataCount);
            }
            else
            {
                // Null marks a file without source waveforms; only a send-memory opcode reads this
                // array, in SetVectorCommand.
                _sourceWaveforms = null;
            }
        }

        /// <summary>
        /// Reads the capture waveform names from the capture waveform group.
        /// </summary>
        /// <param name="captureWaveformGroup">The capture waveform data group.</param>
        private void DecompileCaptureWaveformGroup(TdmsChannelGroup captureWaveformGroup)
        {
            if (captureWaveformGroup != null)
            {
                TdmsChannel channel = captureWaveformGroup.GetChannel("Name");
                _captureWaveforms = channel.GetData<string>(0, (int) channel.DataCount);
            }
            else
            {
                // Null marks a file without capture waveforms; only a capture start opcode reads
                // this array, in SetVectorCommand.
                _captureWaveforms = null;
            }
        }

        /// <summary>
        /// Reads the imported label names from the import group.
        /// </summary>
        /// <param name="importGroup">The imported label data group.</param>
        private void DecompileImportGroup(TdmsChannelGroup importGroup)
        {
            TdmsChannel channel = importGroup.GetChannel("Name");
            _importLabelNames = channel.GetData<string>(0, (int) channel.DataCount);
        }

        /// <summary>
        /// Converts the pin list group data into the pin list for the pattern.
        /// </summary>
        /// <param name="pinGroup">The pin list data group.</param>
        /// <param name="scanPinCount">The number of pins that are scan pins.</param>
        private void DecompilePinItemGroup(TdmsChannelGroup pinGroup, out int scanPinCount)
        {
            // Pins are stored flat in PinName with a parallel PinNameGroupIndex. A value of -1
            // means an ungrouped pin; any other value is an index into PinGroup and
            // PinGroupFormat, which must have the same length.
            TdmsChannel pinGroupChannel = pinGroup.GetChannel("PinGroup");
            TdmsChannel pinGroupFormatChannel = pinGroup.GetChannel("PinGroupFormat");
            TdmsChannel pinNameChannel = pinGroup.GetChannel("PinName");
            TdmsChannel pinNameGroupIndexChannel = pinGroup.GetChannel("PinNameGroupIndex");
            if (pinGroupChannel.DataCount != pinGroupFormatChannel.DataCount ||
                pinNameChannel.DataCount != pinNameGroupIndexChannel.DataCount)
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            string[] pinGroupNames = pinGroupChannel.GetData<string>(0, (int) pinGroupChannel.DataCount);
            ushort[] pinGroupFormat = pinGroupFormatChannel.GetData<ushort>(0, (int) pinGroupFormatChannel.DataCount);
            string[] pinNames = pinNameChannel.GetData<string>(0, (int) pinNameChannel.DataCount);
            int[] pinNameToGroupIndex = pinNameGroupIndexChannel.GetData<int>(0, (int) pinNameGroupIndexChannel.DataCount);

            // This may be null, but that's OK. It means that pin types weren't saved with this file.
            TdmsChannel pinTypeChannel = pinGroup.GetChannel("PinType");
            int[] pinTypes = null;
            if (pinTypeChannel != null)
            {
                pinTypes = pinTypeChannel.GetData<int>(0, (int) pinTypeChannel.DataCount);
                if (pinTypes.Length != pinNames.Length)
                {
                    throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                }
            }

            scanPinCount = 0;
            int i = 0;
            while (i < pinNames.Length)
            {
                int pinGroupIndex = pinNameToGroupIndex[i];
                // When the file has no PinType channel, each pin gets type 0.
                if (pinGroupIndex == -1)
                {
                    // New pin name without a group.
                    PinType type = (PinType)((pinTypes == null) ? 0 : pinTypes[i]);
                    _pattern.AppendNewPinItem(pinNames[i], PinGroupFormat.Binary, null, new PinType[] { type } );
                    if (type.IsScanPinType())
                    {
                        scanPinCount++;
                    }
                    ++i;
                }
                else
                {
                    // New pin group with one or more pin names mapped into the group.
                    List<string> groupPinNames = new List<string>();
                    List<PinType> groupTypes = new List<PinType>();
                    // Only consecutive pins with the same group index form one item. If the index
                    // reappears later, a second pin item with the same group name is appended.
                    // Example: indices 0, 0, -1, 0 give a group, a pin, then a group again.
                    while (i < pinNames.Length && pinNameToGroupIndex[i] == pinGroupIndex)
                    {
                        PinType type = (PinType)((pinTypes == null) ? 0 : pinTypes[i]);
                        groupPinNames.Add(pinNames[i]);
                        groupTypes.Add(type);
                        if (type.IsScanPinType())
                        {
                            scanPinCount++;
                        }
                        ++i;
                    }
                    // A group index beyond the PinGroup arrays throws, and this is reported as an
                    // invalid file.
                    _pattern.AppendNewPinItem(pinGroupNames[pinGroupIndex], (PinGroupFormat)pinGroupFormat[pinGroupIndex], groupPinNames, groupTypes);
                }
            }
        }

        /// <summary>
        /// Reads the exportLabelName channel from the given group and adds the values to the pattern's exported labels collection.
        /// </summary>
        /// <param name="patternGroup">The group containing the export label channel.</param>
        private void DecompileExportNameChannel(TdmsChannelGroup patternGroup)
        {
            TdmsChannel exportLabelNameChannel = patternGroup.GetChannel("ExportLabelName");
            string[] exportedLabelNames = exportLabelNameChannel.GetData<string>(0, (int) exportLabelNameChannel.DataCount);
            _pattern.Exports.AddItems(exportedLabelNames);

            // Files older than ExplicitPatternNameExportRequired always export the pattern's own
            // name. The name is added only once, even if the file already lists it.
            if (_loadedFileVersion < PatternVersions.ExplicitPatternNameExportRequired)
            {
                if (!_pattern.Exports.Contains(_pattern.PatternName))
                {
                    // Add the pattern name as an exported pattern.
                    _pattern.Exports.Add(_pattern.PatternName);
                }
            }
        }

        /// <summary>
        /// Decompiles the group of vectors (pattern group) and adds the data to the pattern.
        /// </summary>
        /// <param name="patternGroup">The vectors data group.</param>
        private void DecompileLegacyFormatPatternGroup(TdmsChannelGroup patternGroup)
        {
            // A missing IsKeepAlive property means false; VectorCount is required.
            TdmsProperty keepAliveProperty = patternGroup.GetProperty("IsKeepAlive");
            _pattern.IsKeepAlivePattern = (keepAliveProperty != null) ?
                keepAliveProperty.GetValue<bool>() : false;
            int numberOfVectors = patternGroup.GetProperty("VectorCount").GetValue<int>();

            // With no vectors, the label, pin state and instruction channels are never read.
            if (numberOfVectors == 0)
            {
                return;
            }

            // Also fills _localLabelNames, which SetVectorCommand uses to resolve local jump
            // targets, so it must run before the vector loop.
            Dictionary<int, string> labelLocationForXCrossReference =
                BuildLegacyLocalLabelLocationNameDictionary(patternGroup);

            TdmsChannel pinStatesChannel = patternGroup.GetChannel("PinState");
            TdmsChannel commentChannel = patternGroup.GetChannel("Comment");
            TdmsChannel instructionChannel = patternGroup.GetChannel("Instruction");

            int pinCount = _pattern.PinCount;
            // Two 4-bit states per byte, rounded up: 5 pins need 3 bytes, and the last high nibble
            // is unused.
            int pinStateLengthInBytes = (pinCount % 2 == 0) ? pinCount / 2 : (pinCount / 2) + 1;
            int vectorIndex = 0;
            // Reused for every vector. Legacy vectors hold one edge, and each pass overwrites all
            // pinCount entries.
            PinState[,] tempPinStatesBuffer = new PinState[pinCount, 1];

            // Data Chunk Format: HH HH HH HH HH ...
            //      H = Hex
            //      Each chunk of data is (pinCount / 2) bytes, rounded up.
            //      2 hex characters per byte, has 2 pins in pin states per byte.
            //      Low nibble (LSB) is even index pin, high nibble (MSB) is odd index pin.
            while (vectorIndex < numberOfVectors)
            {
                // Reads at most 1000 vectors per pass, so 2500 vectors are read as 1000, 1000 and
                // 500.
                int chunkSize = Math.Min(1000, numberOfVectors - vectorIndex);

                uint[] instructions = instructionChannel.GetData<uint>(vectorIndex, chunkSize);
                string[] comments = null;
                if (commentChannel != null)
                {
                    comments = commentChannel.GetData<string>(vectorIndex, chunkSize); 
                }

                // The start offset is computed as long, so vectorIndex times bytes per vector
                // cannot overflow int.
                byte[] pinStatesAsBytes = pinStatesChannel.GetData<byte>((long)vectorIndex * pinStateLengthInBytes, chunkSize * pinStateLengthInBytes);
                int offset = 0;
                for (int chunkIndex = 0; chunkIndex < chunkSize; ++chunkIndex)
                {
                    int pinIndex = 0;
                    while (pinIndex < pinCount)
                    {
                        byte pinStatesAt2PinsPerByte = pinStatesAsBytes[offset++];

                        // Even index pin is in the lowest 4 bits (LSB), therefore we do not have to
                        // shift the bits to the right.
                        byte code = (byte)(pinStatesAt2PinsPerByte & 0x0F);
                        tempPinStatesBuffer[pinIndex, 0] = GetPinStateFromCode(code);

                        ++pinIndex;
                        if (pinIndex >= pinCount)
                        {
                            // Ends the pin loop for an odd pin count, leaving the last high nibble
                            // unread.
                            continue;
                        }
                        code = (byte)((pinStatesAt2PinsPerByte & 0xF0) >> 4);
                        tempPinStatesBuffer[pinIndex, 0] = GetPinStateFromCode(code);
                        ++pinIndex;
                    }

                    // Vectors are appended, so this index equals the file's vector index, and the
                    // label lookup lines up, only when the pattern starts with no vectors.
                    int localVectorIndex = _pattern.VectorCount;
                    _pattern.InsertNewVectorForFileLoading(localVectorIndex, tempPinStatesBuffer, 1);
                    string labelName;
                    if (labelLocationForXCrossReference.TryGetValue(localVectorIndex, out labelName))
                    {
                        _pattern.SetVectorLabel(localVectorIndex, labelName, true);
                    }

                    if (comments != null && !string.IsNullOrEmpty(comments[chunkIndex]))
                    {
                        // This call will have no affect on other vector's pin states as there should only be 1 state per vec.
                        _pattern.SetVectorComment(localVectorIndex, 0, comments[chunkIndex]);
                    }

                    // Extract the timing set index part of the instruction.
                    uint timeSetIndex = instructions[chunkIndex] & TimberWolfRegisterMap.TimeSetMask;
                    // TimeSetPrevious leaves the vector's timeset unset. Other values select a
                    // name from _timeSets after the field position is shifted out.
                    if (timeSetIndex != TimberWolfRegisterMap.TimeSetPrevious)
                    {
                        _pattern.SetVectorTimeSet(localVectorIndex, _timeSets[timeSetIndex >> TimberWolfRegisterMap.TimeSetBitPosition]);
                    }

                    // Parse the opcode bits from the rest of the instruction.
                    SetVectorCommand(localVectorIndex, instructions[chunkIndex]);
                }

                vectorIndex += chunkSize;
            }
        }

        /// <summary>
        /// Decompiles the group of vectors (pattern group) and adds the data to the pattern.
        /// </summary>
        /// <param name="patternGroup">The vectors data group.</param>
        /// <param name="scanPinCount">Total number of scan pins.</param>
        private void DecompilePatternGroup(TdmsChannelGroup patternGroup, int scanPinCount)
        {
            TdmsProperty keepAliveProperty = patternGroup.GetProperty("IsKeepAlive");
            _pattern.IsKeepAlivePattern = (keepAliveProperty != null) ? keepAliveProperty.GetValue<bool>() : false;
            int numberOfVectors = patternGroup.GetProperty("VectorCount").GetValue<int>();

            if (numberOfVectors == 0)
            {
                return;
            }

            int maxEdgeMultiplierUsed =
                patternGroup.GetProperty("MaxEdgeMultiplierUsed").GetValue<int>();

            int pinDataWidthInBytes =
                patternGroup.GetProperty("PinDataWidthInBytes").GetValue<int>();

            // PinDataWidthInBytes is only checked for consistency with MaxEdgeMultiplierUsed;
            // decoding uses the multiplier directly.
            if (pinDataWidthInBytes != TdmsGen.CalculatePinDataWidthInBytes(maxEdgeMultiplierUsed))
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            int[] localLabelLocations =
                patternGroup.GetChannel("LocalLabelLocation").GetData<int>();

            _localLabelNames =
               patternGroup.GetChannel("LocalLabelName").GetData<string>();

            if (localLabelLocations.Length != _localLabelNames.Length)
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            // Pin states and instructions.
            DecompileVectorPinStates(patternGroup, numberOfVectors, maxEdgeMultiplierUsed);
            List<int> scanVectorIndices;
            // Vectors already exist from the pin state pass, because instructions set timesets and
            // commands on them by index.
            DecompileInstructions(patternGroup, numberOfVectors, out scanVectorIndices);

            // Scan pin states can only be present if we have scan instructions.
            if (scanVectorIndices.Count > 0)
            {
                // We have a scan instruction. Make sure somebody gave us scan vector indices.
                if (patternGroup.GetChannel("ScanVectorIndices") == null)
                {
                    throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                }
                // Runs after the vector pass because it reads each scan vector's display edge
                // multiplier.
                DecompileScanItemPinStates(patternGroup, scanVectorIndices, scanPinCount, maxEdgeMultiplierUsed);
            }

            // Label names/locations.
            // Note: we add the labels after the instructions are loaded so that the source and capture
            // waveform "Labels" are added to the labels correctly.
            for (int localLabelLocationsIndex = 1; localLabelLocationsIndex < localLabelLocations.Length; ++localLabelLocationsIndex)
            {
                // Entry 0 is never placed as a label. Jump ordinals still index the full name
                // array, entry 0 included.
                _pattern.SetVectorLabel(
                        localLabelLocations[localLabelLocationsIndex], _localLabelNames[localLabelLocationsIndex], true);
            }

            // Comments.
            DecompileComments(patternGroup, numberOfVectors, maxEdgeMultiplierUsed);
        }

        /// <summary>
        /// Yields the decompressed bytes of zlib blocks stored back to back in one channel. Block i
        /// starts at the sum of the earlier compressed lengths: with lengths 100 and 80, the second
        /// block starts at offset 100. As an iterator, nothing here runs until the first MoveNext,
        /// including the length check. A negative decompressed length throws in Convert.ToUInt64.
        /// </summary>
        private IEnumerable<byte> EnumerateCompressedBlocksAsBytes(TdmsChannelGroup channelGroup, string channelName, string compressedLengthsChannelName, string decompressedLengthsChannelName)
        {
            TdmsChannel channel = channelGroup.GetChannel(channelName);

            int[] compressedBlockLengths = channelGroup.GetChannel(compressedLengthsChannelName).GetData<int>();
            int[] decompressedBlockLengths = channelGroup.GetChannel(decompressedLengthsChannelName).GetData<int>();
            if (compressedBlockLengths.Length != decompressedBlockLengths.Length)
            {
                // Data length mismatch, invalid file.
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            long blockOffset = 0;
            for (int blockIndex = 0; blockIndex < compressedBlockLengths.Length; ++blockIndex)
            {
                int compressedBlockLength = compressedBlockLengths[blockIndex];
                byte[] decompressedData = ZLib.Uncompress(
                    channel.GetData<byte>(blockOffset, compressedBlockLength),
                    Convert.ToUInt64(decompressedBlockLengths[blockIndex]));
                blockOffset += compressedBlockLength;

                foreach (byte byteElement in decompressedData)
                {
                    yield return byteElement;
                }

            }
        }
        
        /// <summary>
        /// Same block layout as EnumerateCompressedBlocksAsBytes, but each block is decoded as
        /// UInt32 values.
        /// </summary>
        private IEnumerable<UInt32> EnumerateCompressedBlocksAsUInt32s(TdmsChannelGroup channelGroup, string channelName, string compressedLengthsChannelName, string decompressedLengthsChannelName)
        {
            TdmsChannel channel = channelGroup.GetChannel(channelName);

            int[] compressedBlockLengths = channelGroup.GetChannel(compressedLengthsChannelName).GetData<int>();
            int[] decompressedBlockLengths = channelGroup.GetChannel(decompressedLengthsChannelName).GetData<int>();
            if (compressedBlockLengths.Length != decompressedBlockLengths.Length)
            {
                // Data length mismatch, invalid file.
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            long blockOffset = 0;
            for (int blockIndex = 0; blockIndex < compressedBlockLengths.Length; ++blockIndex)
            {
                int compressedBlockLength = compressedBlockLengths[blockIndex];
                uint[] decompressedData = ZLib.UncompressAsUInt32Array(
                    channel.GetData<byte>(blockOffset, compressedBlockLength),
                    Convert.ToUInt64(decompressedBlockLengths[blockIndex]));
                blockOffset += compressedBlockLength;

                foreach (uint uintElement in decompressedData)
                {
                    yield return uintElement;
                }

            }
        }

        /// <summary>
        /// Reads one vector item for arrayPinCount pins from the stream. Each pin starts with a
        /// byte whose low nibble is its edge count minus one. Its edge states follow two per byte:
        /// an even edge takes the high nibble of a new byte, and the next odd edge takes the low
        /// nibble of that same byte. Example: a pin with 3 edges uses 3 bytes, namely a count byte
        /// with low nibble 2, then edges 0 and 1, then edge 2 in a high nibble. Edges from the
        /// pin's count up to maxEdgeMultiplierUsed are reported as Unused and consume no bytes. The
        /// setter is called arrayPinCount times maxEdgeMultiplierUsed times.
        /// </summary>
        private void DecompileVectorItemPinStates(IEnumerator<byte> pinStatesEnumerator, int arrayPinCount, int maxEdgeMultiplierUsed, Action<int/*pinIndex*/, int/*edgeX*/, PinState> pinStateSetter, out int maxEdgeMultiplierForVectorItem)
        {
            // Starts at 1 and is raised to the largest edge count of any pin in the item.
            maxEdgeMultiplierForVectorItem = 1;
            for (int pinIndex = 0; pinIndex < arrayPinCount; pinIndex++)
            {
                if (pinStatesEnumerator.MoveNext() == false)
                {
                    throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                }
                int maxEdgeMultiplierForPin = (pinStatesEnumerator.Current & 0x0F) + 1;
                maxEdgeMultiplierForVectorItem = Math.Max(maxEdgeMultiplierForVectorItem, maxEdgeMultiplierForPin);

                for (int edgeIndex = 0; edgeIndex < maxEdgeMultiplierUsed; edgeIndex++)
                {
                    PinState pinState;
                    if (edgeIndex >= maxEdgeMultiplierForPin)
                    {
                        pinState = PinState.Unused;
                    }
                    else
                    {
                        if ((edgeIndex % 2) == 0)
                        {
                            // We currently have the previous byte, we need the next one now.
                            if (pinStatesEnumerator.MoveNext() == false)
                            {
                                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                            }
                        }
                        // For an odd edge, this is the same byte that was read for the preceding
                        // even edge.
                        byte code = pinStatesEnumerator.Current;
                        if ((edgeIndex % 2) == 0)
                        {
                            // Even edges are in the highest 4 bits (MSB), therefore we shift the bits to the right.
                            code = (byte)(code >> 4);
                        }
                        code = (byte)(code & 0x0F);
                        pinState = GetPinStateFromCode(code);
                    }
                    pinStateSetter(pinIndex, edgeIndex, pinState);
                }
            }
        }

        private void DecompileVectorPinStates(TdmsChannelGroup patternGroup, int vectorCount, int maxEdgeMultiplierUsed)
        {
            // One buffer serves every vector. Each call overwrites all pin and edge cells below
            // maxEdgeMultiplierUsed, so the buffer never needs clearing.
            PinState[,] tempPinStateBuffer = new PinState[_pattern.PinCount, maxEdgeMultiplierUsed];
            using (IEnumerator<byte> enumerator = EnumerateCompressedBlocksAsBytes(patternGroup, "PinState", "PinStateCompressedLengths", "PinStateDecompressedLengths").GetEnumerator())
            {
                for (int vectorIndex = 0; vectorIndex < vectorCount; ++vectorIndex)
                {
                    int maxEdgeMultiplierForVectorItem;
                    DecompileVectorItemPinStates(enumerator, _pattern.PinCount, maxEdgeMultiplierUsed, delegate(int pinIndex, int edgeXIndex, PinState pinState)
                        {
                            tempPinStateBuffer[pinIndex, edgeXIndex] = pinState;
                        },
                        out maxEdgeMultiplierForVectorItem);

                    // The vector's edge multiplier is the largest edge count among its pins, not
                    // the file-wide maximum.
                    _pattern.InsertNewVectorForFileLoading(vectorIndex, tempPinStateBuffer, maxEdgeMultiplierForVectorItem);
                }
                // Bytes left after the last vector mean the block lengths and the vector count
                // disagree.
                if (enumerator.MoveNext())
                {
                    throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                }
            }
        }

        private void DecompileScanItemPinStates(TdmsChannelGroup patternGroup, List<int> scanVectorIndices, int scanPinCount, int maxEdgeMultiplierUsed)
        {
            int[] scanLengths = patternGroup.GetChannel("ScanLengths").GetData<int>();

            if (scanLengths.Length != scanVectorIndices.Count)
            {
                // We have a scan mismatch, make sure each scan instruction has a scan length.
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            using (IEnumerator<byte> enumerator = EnumerateCompressedBlocksAsBytes(patternGroup, "ScanPinState", "ScanCompressedLengths", "ScanDecompressedLengths").GetEnumerator())
            {
                for (int scanIndex = 0; scanIndex < scanLengths.Length; scanIndex++)
                {
                    int vectorOffset = scanVectorIndices[scanIndex];
                    int scanLength = scanLengths[scanIndex];
                    // One list per scan pin. Each list ends with scanLength times the vector's
                    // display edge multiplier states: 4 items at multiplier 2 give 8 states per
                    // pin.
                    List<AutoCompressedList<PinState>> scanPinData = new List<AutoCompressedList<PinState>>(scanPinCount);
                    for (int scanPinIndex = 0; scanPinIndex < scanPinCount; scanPinIndex++)
                    {
                        scanPinData.Add(new AutoCompressedList<PinState>());
                    }

                    int maxEdgeMultiplierForPinState = _pattern.GetVectorDisplayEdgeMultiplier(vectorOffset);
                    if (maxEdgeMultiplierUsed < maxEdgeMultiplierForPinState)
                    {
                        // The scan pin state's max edge multiplier is less than our pattern's max edge multiplier used.
                        throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                    }

                    for (int itemIndex = 0; itemIndex < scanLength; itemIndex++)
                    {
                        int maxEdgeMultiplierForScanVectorItem;
                        DecompileVectorItemPinStates(enumerator, scanPinCount, maxEdgeMultiplierUsed, delegate(int scanPinOffset, int edgeXIndex, PinState pinState)
                            {
                                // Only allow pin states that would be visible in the scan item based on the max edge multiplier of the scan vector.
                                if (edgeXIndex < maxEdgeMultiplierForPinState)
                                {
                                    scanPinData[scanPinOffset].Add(pinState);                               
                                }
                            },
                            out maxEdgeMultiplierForScanVectorItem);
                    }
                    _pattern.SetScanItemPinStatesForFileLoading(vectorOffset, scanLength, scanPinData);
                }
                // Bytes left after the last scan item mean the scan lengths and block lengths
                // disagree.
                if (enumerator.MoveNext())
                {
                    throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                }
            }
        }

        /// <summary>
        /// Each compressed block covers up to MaxVectorsPerCommentBlock vectors. A block starts
        /// with a table of vectorsToWrite times maxEdgeMultiplierUsed entries, one per vector and
        /// edge. Each entry is 8 bytes: an Int32 length, then an Int32 offset. UTF-8 text follows
        /// the table, and offsets count from the end of the table.
        /// </summary>
        private void DecompileComments(TdmsChannelGroup patternGroup, int vectorCount, int maxEdgeMultiplierUsed)
        {
            TdmsChannel commentChannel =
                patternGroup.GetChannel("Comment");

            int[] compressedLengths = patternGroup.GetChannel("CommentCompressedLengths").GetData<int>();
            int[] decompressedLengths = patternGroup.GetChannel("CommentDecompressedLengths").GetData<int>();
            if (compressedLengths.Length != decompressedLengths.Length)
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }
            if (compressedLengths.Length == 0)
            {
                return; // Written with vector comments off: the comment channels hold no blocks.
            }

            // A zero value throws in the division below, and this is reported as an invalid file.
            int maxVectorsPerCommentBlock = patternGroup.GetProperty("MaxVectorsPerCommentBlock").GetValue<int>();
            // Ceiling division: 2500 vectors at 1000 per block need 3 blocks, and the last one
            // holds 500.
            int commentChunkCount = vectorCount / maxVectorsPerCommentBlock;
            if ((vectorCount % maxVectorsPerCommentBlock) != 0)
            {
                commentChunkCount++;
            }
            if (commentChunkCount != compressedLengths.Length)
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            int vectorOffset = 0;
            long blockOffset = 0;
            for (int chunkIndex = 0; chunkIndex < commentChunkCount; ++chunkIndex)
            {
                int compressedLength = compressedLengths[chunkIndex];
                byte[] decompressedData = ZLib.Uncompress(
                    commentChannel.GetData<byte>(blockOffset, compressedLength),
                    Convert.ToUInt64(decompressedLengths[chunkIndex]));
                blockOffset += compressedLength;

                int vectorsToWrite = Math.Min(maxVectorsPerCommentBlock, vectorCount - vectorOffset);
                // Example: 500 vectors at multiplier 2 give an 8000-byte table. The entry for
                // vector 3, edge 1 sits at byte (3 * 2 + 1) * 8 = 56.
                int commentsOffsetBase = vectorsToWrite * maxEdgeMultiplierUsed * 8;
                for (int vectorIndex = 0; vectorIndex < vectorsToWrite; ++vectorIndex)
                {
                    for (int edgeXIndex = 0; edgeXIndex < maxEdgeMultiplierUsed; ++edgeXIndex)
                    {
                        int metaDataOffset = vectorIndex * maxEdgeMultiplierUsed + edgeXIndex;
                        // BitConverter reads in the machine's byte order. A zero or negative
                        // length means that edge has no comment.
                        int commentLength = BitConverter.ToInt32(decompressedData, metaDataOffset * 8);
                        if (commentLength > 0)
                        {
                            int commentOffset = BitConverter.ToInt32(decompressedData, metaDataOffset * 8 + 4);
                            string comment = UTF8Encoding.UTF8.GetString(decompressedData, commentOffset + commentsOffsetBase, commentLength);
                            _pattern.SetVectorComment(vectorOffset + vectorIndex, edgeXIndex, comment);
                        }
                    }
                }
                vectorOffset += vectorsToWrite;
            }
        }

        /// <summary>
        /// Decompiles the instructions of the pattern group and applies them to the vectors of the pattern.
        /// </summary>
        /// <param name="patternGroup">The vectors data group.</param>
        /// <param name="vectorCount">The total vectors.</param>
        /// <param name="scanVectorIndices">The vector indices that are scan items.</param>
        private void DecompileInstructions(TdmsChannelGroup patternGroup, int vectorCount, out List<int> scanVectorIndices)
        {
            scanVectorIndices = new List<int>();

            using (IEnumerator<uint> enumerator = EnumerateCompressedBlocksAsUInt32s(patternGroup, "Instruction", "InstructionCompressedLengths", "InstructionDecompressedLengths").GetEnumerator())
            {
                for (int vectorIndex = 0; vectorIndex < vectorCount; ++vectorIndex)
                {
                    // Fewer instructions than vectors makes the file invalid, and so do
                    // instructions left over after the loop.
                    if (enumerator.MoveNext() == false)
                    {
                        throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                    }
                    uint instruction = enumerator.Current;
                    // Extract the timing set index part of the instruction.
                    uint timeSetIndex = instruction & TimberWolfRegisterMap.TimeSetMask;
                    if (timeSetIndex != TimberWolfRegisterMap.TimeSetPrevious)
                    {
                        _pattern.SetVectorTimeSet(vectorIndex, _timeSets[timeSetIndex >> TimberWolfRegisterMap.TimeSetBitPosition]);
                    }
                    SetVectorCommand(vectorIndex, instruction);
                    if (TimberWolfRegisterMap.IsScanOpcode(instruction))
                    {
                        scanVectorIndices.Add(vectorIndex);
                    }
                }
                if (enumerator.MoveNext())
                {
                    throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                }
            }
        }

        /// <summary>
        /// Creates an <see cref="IOpcode"/> from the opcodeValue and target specified. This creates
        /// the simplest instance of <see cref="IOpcode"/> possible. If it turns out to be a <see cref="NoOp"/>
        /// then it returns a singleton.
        /// </summary>
        /// <param name="opcodeValue">The opcode's entire 32-bit value.</param>
        /// <param name="target">The targeted location or name if there is one.</param>
        /// <param name="targetReferenceType">The type of target.</param>
        /// <returns>An instance of an opcode with the specified target set.</returns>
        public static IOpcode CreateCommandFromOpcodeBitsAndTarget(uint opcodeValue, string target, OpcodeTargetReferenceType targetReferenceType)
        {
            // Unknown command families reach the default case and become a NoOp that keeps the
            // full value.
            uint basicInstruction = opcodeValue & TimberWolfRegisterMap.CommandBitmask;
            OpcodeFlags source = (OpcodeFlags) (opcodeValue & 0x00030000u);
            OpcodeFlags capture = (OpcodeFlags) (opcodeValue & 0x00200000u);
            // The source value is among the default 0 values in the opcode, but
            // an all-0 value for source means replace, so all three are tested to consider the value a NoOp.
            if ((basicInstruction == 0u) &&
                ((uint)source == 0) &&
                ((uint)capture == 0))
            {
                // Blank instruction, use a NoOp singleton as it's the most memory efficient.
                return NoOp.Singleton;
            }

            IOpcode opcode;
            switch (basicInstruction)
            {
            case TimberWolfRegisterMap.CommandNop:
                opcode = new NoOp(opcodeValue);
                break;
            case TimberWolfRegisterMap.CommandRepeat:
                opcode = new Repeat(opcodeValue);
                break;
            case TimberWolfRegisterMap.CommandJumpSubRoutine:
                opcode = new CallCode(opcodeValue, target);
                break;
            case TimberWolfRegisterMap.CommandReturnSubRoutine:
                opcode = new ReturnCode(opcodeValue);
                break;
            case TimberWolfRegisterMap.CommandSetLoop:
                opcode = new SetLoop(opcodeValue);
                break;
            case TimberWolfRegisterMap.CommandEndLoop:
                opcode = new EndLoop(opcodeValue, target);
                break;
            case TimberWolfRegisterMap.CommandModifyCpuFlags:
                SetSequencerFlag setInstruction = new SetSequencerFlag(opcodeValue);
                ClearSequencerFlag clearInstruction = new ClearSequencerFlag(opcodeValue);

                // Exactly one of the set or clear flag groups must be present; none or both raise
                // LogicException.
                bool hasSetFlags = setInstruction.HasAnySetBitFlags();
                bool hasClearFlags = clearInstruction.HasAnySetBitFlags();
                if (hasSetFlags == false && hasClearFlags == false)
                {
                    throw new LogicException(LocalizedStrings.SequencerFlagsRequiresAtLeastOneClearOrSetBit);
                }
                if (hasSetFlags && hasClearFlags)
                {
                    throw new LogicException(LocalizedStrings.SequencerFlagsCannotHaveClearAndSetAtSameTime);
                }
                if (hasSetFlags)
                {
                    opcode = setInstruction;
                    break;
                }
                opcode = clearInstruction;
                break;
            case TimberWolfRegisterMap.CommandJump:
                // The pop-loop-stack bit separates ExitLoop/ExitLoopIf from Jump/JumpIf; the
                // condition field selects the unconditional form.
                bool jumpIsTrigger = ((opcodeValue & TimberWolfRegisterMap.JumpPopLoopStackMask) != 0);
                bool jumpUnconditional = ((opcodeValue & TimberWolfRegisterMap.JumpConditionMask) == TimberWolfRegisterMap.JumpConditionAlways);

                if (jumpIsTrigger) // ExitLoop and ExitLoopIf.
                {
                    opcode = jumpUnconditional ? (IOpcode)new ExitLoop(opcodeValue, target) : new ExitLoopIf(opcodeValue, target);
                }
                else // Jump and JumpIf.
                {
                    opcode = jumpUnconditional ? (IOpcode)new Jump(opcodeValue, target) : new JumpIf(opcodeValue, target);
                }
                break;
            case TimberWolfRegisterMap.CommandSetEvent:
                if ((opcodeValue & TimberWolfRegisterMap.SetEventCommandModeTriggerEnabled) != 0) // Triggers.
                {
                    ResetTrigger resetTrigger = new ResetTrigger(opcodeValue);
                    if (!resetTrigger.HasAnySetBitFlags())
                    {
                        throw new LogicException(LocalizedStrings.TriggersRequireAtLeastOneClearBit);
                    }
                    opcode = resetTrigger;
                }
                else // Signals.
                {
                    ClearSignal clearSignal = new ClearSignal(opcodeValue);
                    SetSignal setSignal = new SetSignal(opcodeValue);
                    PulseSignal pulseSignal = new PulseSignal(opcodeValue);
                    int numSignalOpsFound = 0;
                    // Placeholder only. The checks below either replace it or throw, since exactly
                    // one of clear, set or pulse is allowed.
                    opcode = NoOp.Singleton;
                    if (clearSignal.HasAnySetBitFlags())
                    {
                        opcode = clearSignal; ++numSignalOpsFound;
                    }
                    if (setSignal.HasAnySetBitFlags())
                    {
                        opcode = setSignal; ++numSignalOpsFound;
                    }
                    if (pulseSignal.HasAnySetBitFlags())
                    {
                        opcode = pulseSignal; ++numSignalOpsFound;
                    }
                    if (numSignalOpsFound == 0)
                    {
                        throw new LogicException(LocalizedStrings.SignalsRequireAtLeastOneClearSetOrPulseBit);
                    }
                    if (numSignalOpsFound > 1)
                    {
                        throw new LogicException(LocalizedStrings.SignalsCannotHaveClearSetPulseAtSameTime);
                    }
                }
                break;
            case TimberWolfRegisterMap.CommandWriteReg:
                opcode = new WriteRegister(opcodeValue);
                break;
            case TimberWolfRegisterMap.CommandSendMemory:
                opcode = new SourceStart(opcodeValue, target);
                break;
            case TimberWolfRegisterMap.CommandReceiveMemory:
                // Exactly one of the start and stop bits must be set; neither or both raise
                // LogicException.
                switch (opcodeValue & (TimberWolfRegisterMap.ReceiveMemoryStartEngine | TimberWolfRegisterMap.ReceiveMemoryStopEngine))
                {
                case TimberWolfRegisterMap.ReceiveMemoryStartEngine:
                    opcode = new CaptureStart(opcodeValue, target);
                    break;
                case TimberWolfRegisterMap.ReceiveMemoryStopEngine:
                    opcode = new CaptureStop(opcodeValue);
                    break;
                default:
                    throw new LogicException(LocalizedStrings.InvalidCaptureStartAndStopBitSetting);
                }
                break;
            case TimberWolfRegisterMap.CommandControl:
                switch (opcodeValue & TimberWolfRegisterMap.ControlActionMask)
                {
                case TimberWolfRegisterMap.ControlActionKeepAlive:
                    opcode = new KeepAlive(opcodeValue);
                    break;
                case TimberWolfRegisterMap.ControlActionHalt:
                    opcode = new Halt(opcodeValue);
                    break;
                case TimberWolfRegisterMap.ControlActionSetSourcePinState:
                    opcode = new SourceDReplace(opcodeValue);
                    break;
                case TimberWolfRegisterMap.ControlActionScanStartStop:
                    opcode = new Scan(opcodeValue);
                    break;
                default:
                    // An unknown control action is reported as a file format error, unlike the
                    // other validation failures here, which raise LogicException.
                    throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
                }
                break;
            default:
                opcode = new NoOp(opcodeValue);
                break;
            }
            // Requires the built opcode's Target and TargetReferenceType to equal the arguments,
            // and requires a non-empty target unless the type is None.
            Log.Assert(CommonMessage.Assert, opcode.Target == target && opcode.TargetReferenceType == targetReferenceType &&
                (targetReferenceType == OpcodeTargetReferenceType.None || !String.IsNullOrEmpty(target)), "Invalid target and/or targetReferenceType.");
            return opcode;
        }

        /// <summary>
        /// Takes the vector's instruction word. Parses the opcode part of the instruction word and
        /// creates an opcode to place at the start of the vector.
        /// </summary>
        /// <param name="vectorIndex">The vector index to apply the command to.</param>
        /// <param name="opcodeValue">The opcode bits of the instruction word.</param>
        private void SetVectorCommand(int vectorIndex, uint opcodeValue)
        {
            // Only bits inside 0xF07FFFFF are treated as command bits. If none remain, the vector
            // keeps the NoOp it was created with.
            opcodeValue &= 0xF07FFFFFu;
            if (opcodeValue == 0u)
            {
                // The pattern starts as NoOps for all vectors, no
                // action required.
                return;
            }

            string target;
            OpcodeTargetReferenceType targetReferenceType;

            uint opcodeFamilyMask = opcodeValue & TimberWolfRegisterMap.CommandBitmask;
            // Check the highest 4-bits of the opcode value to see what subopcode is here.
            switch (opcodeFamilyMask)
            {
            case TimberWolfRegisterMap.CommandJumpSubRoutine:
            case TimberWolfRegisterMap.CommandEndLoop:
            case TimberWolfRegisterMap.CommandJump:
                // Get the individual parts of the opcode.
                target = GetCommandTargetLabel(opcodeValue);
                targetReferenceType = OpcodeTargetReferenceType.Label;
                // The label address bits are cleared from the stored value; the target is kept by
                // name instead.
                opcodeValue &= ~0x00003FFFu;
                break;
            case TimberWolfRegisterMap.CommandSendMemory:
                // Indexes _sourceWaveforms, which is null when the file has no SourceWaveform
                // group.
                target = _sourceWaveforms[opcodeValue & TimberWolfRegisterMap.SendMemoryWaveformBitsMask];
                targetReferenceType = OpcodeTargetReferenceType.SourceWaveform;
                opcodeValue &= ~TimberWolfRegisterMap.SendMemoryWaveformBitsMask;
                break;
            case TimberWolfRegisterMap.CommandReceiveMemory:
                // Only start without stop gets a capture waveform target. Other combinations keep
                // all their bits and have no target.
                if ((opcodeValue & TimberWolfRegisterMap.ReceiveMemoryStopEngine) == 0u &&
                    (opcodeValue & TimberWolfRegisterMap.ReceiveMemoryStartEngine) != 0u)
                {
                    // Only set targets for Capture Starts.
                    target = _captureWaveforms[opcodeValue & TimberWolfRegisterMap.ReceiveMemoryWaveformBitsMask];
                    targetReferenceType = OpcodeTargetReferenceType.CaptureWaveform;
                    opcodeValue &= ~TimberWolfRegisterMap.ReceiveMemoryWaveformBitsMask;
                }
                else // Capture Stops have no target.
                {
                    target = null;
                    targetReferenceType = OpcodeTargetReferenceType.None;
                }
                break;
            default:
                target = null;
                targetReferenceType = OpcodeTargetReferenceType.None;
                break;
            }

            // Assign the command bits, target and target reference type to the vector.
            _pattern.SetVectorCommandAsBits(vectorIndex, opcodeValue, target, targetReferenceType);
        }

        /// <summary>
        /// Gets the command label target of the current opcode, this target is
        /// applicable to loops, jumps and subroutine calls.
        /// </summary>
        /// <param name="opcodeValue">The integer value of the command.</param>
        /// <returns>The string target of the command.</returns>
        private string GetCommandTargetLabel(uint opcodeValue)
        {        
            // The imported flag picks which name array to use. The ordinal indexes that array
            // directly, so it must be below the array's length.
            bool isImported = (opcodeValue & TimberWolfRegisterMap.JumpAddressIsImportedMask) == TimberWolfRegisterMap.JumpAddressIsImportedEnabled;
            uint ordinal = opcodeValue & TimberWolfRegisterMap.JumpAddressMask;

            // Locals and imports have different stores in TDMS, grab the correct one.
            return !isImported ? _localLabelNames[(int) ordinal] : _importLabelNames[(int) ordinal];
        }

        /// <summary>
        /// Reads the local label names and locations of a legacy format file and
        /// maps each label location to its label name.
        /// </summary>
        /// <param name="patternGroup">The vectors data group.</param>
        /// <returns>The label names keyed by vector location.</returns>
        private Dictionary<int, string> BuildLegacyLocalLabelLocationNameDictionary(TdmsChannelGroup patternGroup)
        {
            TdmsChannel localLabelLocationsChannel =
                patternGroup.GetChannel("LocalLabelLocation");
            TdmsChannel localLabelNameChannel =
                patternGroup.GetChannel("LocalLabelName");

            if (localLabelLocationsChannel.DataCount != localLabelNameChannel.DataCount)
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            int[] localLabelLocations = localLabelLocationsChannel.GetData<int>();
            _localLabelNames = localLabelNameChannel.GetData<string>();

            Dictionary<int, string> result = new Dictionary<int, string>();
            for (int counter = 1; counter < localLabelLocations.Length; counter++)
            {               
                result.Add(localLabelLocations[counter], _localLabelNames[counter]);
            }

            return result;
        }

        /// <summary>
        /// Translate <see cref="byte"/> values to <see cref="PinState"/>.
        /// </summary>
        /// <param name="code">Code to translate.</param>
        /// <returns>Pin state that corresponds to <paramref name="code"/>.</returns>
        private static PinState GetPinStateFromCode(byte code)
        {
            // The 4-bit code is cast without a range check, so every code from 0 to 15 becomes a
            // PinState value, named or not.
            return (PinState)code;
        }

    }
}
