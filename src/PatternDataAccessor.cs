using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd;
using NationalInstruments.PatternBasedDigital.Model.Resources;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Tdms;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// An area of code that does all of the following for a particular pattern:
    /// -Open the IUnknown ITdmsFile interface
    /// -Atomically verify this version can read the file
    /// -If that succeeds, get the needed data inside (like a map on what labels it exports), 
    /// -Close the ITdmsFile interface
    /// </summary>
    public sealed class PatternDataAccessor : IDisposable
    {
        /// <summary>
        /// These file fields are unset when the accessor wraps an existing definition. Every reader
        /// checks ExistingPatternDefinition first, so they are not touched in that case.
        /// </summary>
        private readonly TdmsFileManager _tdmsFileManager;
        private readonly TdmsChannelGroup _patternGroup;
        private readonly string _tdmsLoadedFilePath;
        private readonly Version _tdmsFileVersion;

        /// <summary>
        /// Non-null only when built from a loaded definition. In that case all data comes from
        /// memory.
        /// </summary>
        public PatternDefinition ExistingPatternDefinition
        {
            get;
        }

        /// <summary>
        /// Wraps a pattern definition that is already loaded, so no file access is needed.
        /// </summary>
        public PatternDataAccessor(PatternDefinition existingPatternDefinition)
        {
            if (existingPatternDefinition == null)
            {
                throw new ArgumentNullException(nameof(existingPatternDefinition));
            }

            ExistingPatternDefinition = existingPatternDefinition;
        }

        /// <summary>
        /// Makes a TDMS File manager from a pattern path in an exception safe way.
        /// Then you can read off all the information necessary to write a pattern file and never get an error!
        /// </summary>
        /// <param name="absoluteFilePath"></param>
        public PatternDataAccessor(string absoluteFilePath)
        {
            // Stored before the try so that the error message built in the catch can include the
            // path.
            _tdmsLoadedFilePath = absoluteFilePath;

            try
            {
                _tdmsFileManager = new TdmsFileManager(absoluteFilePath, TdmsFileManagerMode.Read);

                // This method only needs to be called once. If you intend to call it multiple times,
                // try caching the results of the variables obtained in this constructor.
                if (!EditorMeetsMinimumCompatibleEditorVersionRequiredByFile(_tdmsFileManager))
                {
                    // Thrown inside the try, so it is also wrapped with the path and the file is
                    // closed.
                    throw new InvalidOperationException(LocalizedStrings.MinimumCompatibleVersionGreaterThanOurVersion);
                }

                // Read only after the version check has passed, as the comment above requires for
                // the version properties.
                _patternGroup = _tdmsFileManager.TdmsFile.GetChannelGroup("Pattern");

                // Make version object based on file. ONLY CONSTRUCT WHEN FILE IS KNOWN TO BE ONLY MOST RECENT OR EARLIER VERSION.
                // IF FILE IS TOO NEW WOULD CRASH HERE EMITTING AN ODD DEBUG ASSERT.
                TdmsProperty versionMajorProperty = _tdmsFileManager.TdmsFile.GetProperty("VersionMajor");
                uint major = versionMajorProperty.GetValue<uint>();

                TdmsProperty versionMinorProperty = _tdmsFileManager.TdmsFile.GetProperty("VersionMinor");
                uint minor = versionMinorProperty.GetValue<uint>();

                _tdmsFileVersion = new Version((int)major, (int)minor);
            }
            catch (Exception e)
            {
                // The null-conditional is needed because the TdmsFileManager constructor itself
                // may have thrown before assignment.
                _tdmsFileManager?.Dispose();

                // Every failure surfaces as an InvalidOperationException carrying the path, with
                // the original exception as the inner exception.
                throw CreateNewExceptionWithTdmsErrorPrefix(e);
            }
        }

        /// <summary>
        /// Makes a pattern data accessor by:
        /// -Checking the pattern envoy (referenced file service) to see if an existing pattern definition is already loaded, using that one if so.
        /// -Otherwise, checking the pattern envoy (referenced file service) for a path to an existing pattern file, using that and making a file manager if so.
        /// -Giving up and returning null if the pattern definition is not loaded and the pattern file path doesn't exist.
        /// </summary>
        public static PatternDataAccessor FromEnvoyIfExists(Envoy patternEnvoy)
        {
            // First() throws InvalidOperationException if the envoy exposes no
            // IReferencedFileService.
            IReferencedFileService referencedFile = patternEnvoy.QueryService<IReferencedFileService>().First();

            // Check whether the pattern is loaded.
            if (referencedFile.ReferencedFileLoaded)
            {
                return new PatternDataAccessor((PatternDefinition)patternEnvoy.ReferenceDefinition);
            }

            // Otherwise check if storage path is not null and path exists, use TdmsFileManager to load.
            if (LongPathFile.Exists(referencedFile.StoragePath))
            {
                return new PatternDataAccessor(referencedFile.StoragePath);
            }

            // Null when the pattern is neither loaded nor present on disk, so callers must handle
            // null.
            return null;
        }


        /// <summary>
        /// Atomically determines if this editor can read a file by opening it and reading the minimum compatible verison required.
        /// </summary>
        /// <param name="tdmsFileMgr"></param>
        /// <returns></returns>
        private static bool EditorMeetsMinimumCompatibleEditorVersionRequiredByFile(TdmsFileManager tdmsFileMgr)
        {
            // Stays 0 when neither property exists, so such files always pass the check.
            uint minCompatibleEditorVersionRequired = 0;

            // Try to get a property of the latest file format. This is atomic and can't fail (but the version could be wrong!)
            TdmsProperty editorVersionProperty = tdmsFileMgr.TdmsFile.GetProperty("MinimumCompatibleEditorVersion");

            // If it is missing, try to get version information from the old previous version, which used a different property name that didn't include Editor.
            if (editorVersionProperty != null)
            {
                minCompatibleEditorVersionRequired = editorVersionProperty.GetValue<uint>();
            }
            else
            {
                // This branch might not be reachable, but is here for safety's sake.
                // Older users of this class might have written files without a min compatible editor version, but we want them to still be able to open them.
                TdmsProperty driverVersionProperty = tdmsFileMgr.TdmsFile.GetProperty("MinimumCompatibleDriverVersion");
                if (driverVersionProperty != null)
                {
                    // Falls back to the driver requirement, which is then compared against the
                    // editor version below.
                    minCompatibleEditorVersionRequired = driverVersionProperty.GetValue<uint>();
                }
            }

            // The file is readable when its requirement is at most the current editor version. A
            // requirement equal to the current version passes.
            return minCompatibleEditorVersionRequired <= PatternVersionRequirements.CurrentEditorVersion;
        }

        private InvalidOperationException CreateNewExceptionWithTdmsErrorPrefix(Exception exception)
        {
            // The path argument is null for an accessor built from a definition.
            return new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, LocalizedStrings.TdmsErrorWhileAccessingPatternData, _tdmsLoadedFilePath, exception.Message), exception);
        }

        /// <summary>
        /// Attempts to open, read, and close a pattern file in an exception safe way and returns the pattern name.
        /// Returns the supplied default value if unable to open the pattern file, read its pattern name, or close the file and free the file watcher.
        /// </summary>
        public static string GetPatternNameFromFileOrReturnDefaultOnError(string absoluteFilePath, string defaultToUseIfCantReadFile = null)
        {
            // Any failure, including a version or format error, yields the default instead of an
            // exception.
            try
            {
                // The using block disposes the file manager even when returning from inside it.
                using (PatternDataAccessor loadedPatternFromTDms = new PatternDataAccessor(absoluteFilePath))
                {
                    return loadedPatternFromTDms.PatternName;
                }
            }
            catch (Exception)
            {
            }

            return defaultToUseIfCantReadFile;
        }

        /// <summary>
        /// Attempts to open, read, and close a pattern file in an exception safe way and returns a boolean indicating if it went ok.
        /// </summary>
        public static bool GetPatternNameAndIsKeepAliveFromFileIfPossible(string absoluteFilePath, out string patternName, out bool isKeepAlive)
        {
            try
            {
                using (PatternDataAccessor loadedPatternFromTDms = new PatternDataAccessor(absoluteFilePath))
                {
                    patternName = loadedPatternFromTDms.PatternName;
                    isKeepAlive = loadedPatternFromTDms.IsKeepAlivePattern;
                    return true;
                }
            }
            catch (Exception)
            {
            }

            // Out parameters must be assigned on the failure path as well.
            patternName = null;
            isKeepAlive = false;
            return false;
        }

        public string PatternName
        {
            get
            {
                if (ExistingPatternDefinition != null)
                {
                    return ExistingPatternDefinition.PatternName;
                }

                try
                {
                    return _tdmsFileManager.TdmsFile.Name;
                }
                catch (Exception e)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(e);
                }
            }
        }

        public string[] GetPinsUsedByPattern()
        {
            if (ExistingPatternDefinition != null)
            {
                return ExistingPatternDefinition.PinItems.SelectMany(x => x.GetAllPinNames()).ToArray();
            }

            try
            {
                TdmsChannelGroup pinItemGroup = _tdmsFileManager.TdmsFile.GetChannelGroup("PinItem");
                TdmsChannel pinNameChannel = pinItemGroup.GetChannel("PinName");
                // Reads every value from index 0, with DataCount narrowed to int.
                return pinNameChannel.GetData<string>(0, (int)pinNameChannel.DataCount);
            }
            catch (Exception e)
            {
                throw CreateNewExceptionWithTdmsErrorPrefix(e);
            }
        }

        public bool IsKeepAlivePattern
        {
            get
            {
                if (ExistingPatternDefinition != null)
                {
                    return ExistingPatternDefinition.IsKeepAlivePattern;
                }

                try
                {
                    TdmsProperty property = _patternGroup.GetProperty("IsKeepAlive");
                    // A missing property reads as false rather than as an error.
                    return property != null && property.GetValue<bool>();
                }
                catch (Exception e)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(e);
                }
            }
        }

        public int VectorCount
        {
            get
            {
                if (ExistingPatternDefinition != null)
                {
                    return ExistingPatternDefinition.VectorCount;
                }

                try
                {
                    TdmsProperty property = _patternGroup.GetProperty("VectorCount");
                    // There is no null check here, so a missing property fails and is rethrown
                    // with the path prefix.
                    return property.GetValue<int>();
                }
                catch (Exception e)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(e);
                }
            }
        }

        public string LoadedFilePath
        {
            get
            {
                if (ExistingPatternDefinition != null)
                {
                    return ExistingPatternDefinition.LoadedFilePath;
                }

                try
                {
                    return _tdmsLoadedFilePath;
                }
                catch (Exception e)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(e);
                }
            }
        }


        /// <summary>
        /// Gets the names of the top-level patterns (excluding sub-patterns) that this pattern exports.
        /// </summary>
        /// <param name="includeNonExportedPatternNames">If true, includes pattern name in list of exported names, regardless of file version.</param>
        public HashSet<string> GetExportedLabels(bool includeNonExportedPatternNames)
        {
            if (ExistingPatternDefinition != null)
            {
                // CalculateExports already applies the export rules. The pattern name is added
                // only on request.
                HashSet<string> exportsLabels = ExistingPatternDefinition.CalculateExports();

                if (includeNonExportedPatternNames)
                {
                    exportsLabels.Add(ExistingPatternDefinition.PatternName);
                }

                return exportsLabels;
            }

            try
            {
                TdmsChannel channel = _patternGroup.GetChannel("ExportLabelName");
                var exportLabelNames = new HashSet<string>(channel.GetData<string>(0, (int)channel.DataCount));

                // Files older than ExplicitPatternNameExportRequired export the pattern name
                // implicitly, so it is always added for them.
                if (includeNonExportedPatternNames || _tdmsFileVersion < PatternVersions.ExplicitPatternNameExportRequired)
                {
                    exportLabelNames.Add(PatternName);
                }

                return exportLabelNames;
            }
            catch (Exception e)
            {
                throw CreateNewExceptionWithTdmsErrorPrefix(e);
            }
        }

        /// <summary>
        /// Returns a list of the patterns that are imported/referenced by pattern opcodes/vectors in this pattern.
        /// </summary>
        public HashSet<string> GetImportedLabels()
        {
            if (ExistingPatternDefinition != null)
            {
                // The exposed PatternDefinition can still have patterns that it imports which don't exist
                // (for instance, if the DUT of a GrossParametric didn't define one). We don't want to have those
                // in the list, so use CalculateImports to return only those that exist.
                return ExistingPatternDefinition.CalculateImports();
            }

            try
            {
                TdmsChannelGroup importGroup = _tdmsFileManager.TdmsFile.GetChannelGroup("Import");
                TdmsChannel channel = importGroup.GetChannel("Name");
                return new HashSet<string>(channel.GetData<string>(0, (int)channel.DataCount));
            }
            catch (Exception e)
            {
                throw CreateNewExceptionWithTdmsErrorPrefix(e);
            }
        }

        public HashSet<string> GetSourceWaveformNamesUsedInPattern()
        {
            if (ExistingPatternDefinition != null)
            {
                return ExistingPatternDefinition.GetSourceWaveformNamesUsedInPattern();
            }

            try
            {
                // Note that GetChannelGroup can return null.
                TdmsChannelGroup sourceWaveformChannelGroup = _tdmsFileManager.TdmsFile.GetChannelGroup("SourceWaveform");

                // A file without this group uses no source waveforms, and an empty set is
                // returned.
                if (sourceWaveformChannelGroup != null)
                {
                    TdmsChannel channel = sourceWaveformChannelGroup.GetChannel("Name");
                    return new HashSet<string>(channel.GetData<string>(0, (int)channel.DataCount));
                }

                return new HashSet<string>();
            }
            catch (Exception e)
            {
                throw CreateNewExceptionWithTdmsErrorPrefix(e);
            }
        }

        public HashSet<string> GetCaptureWaveformNamesUsedInPattern()
        {
            if (ExistingPatternDefinition != null)
            {
                return ExistingPatternDefinition.GetCaptureWaveformNamesUsedInPattern();
            }

            try
            {
                // Note that GetChannelGroup can return null.
                TdmsChannelGroup captureWaveformChannelGroup = _tdmsFileManager.TdmsFile.GetChannelGroup("CaptureWaveform");

                // A file without this group uses no capture waveforms, and an empty set is
                // returned.
                if (captureWaveformChannelGroup != null)
                {
                    TdmsChannel channel = captureWaveformChannelGroup.GetChannel("Name");
                    return new HashSet<string>(channel.GetData<string>(0, (int)channel.DataCount));
                }

                return new HashSet<string>();
            }
            catch (Exception e)
            {
                throw CreateNewExceptionWithTdmsErrorPrefix(e);
            }
        }

        /// <summary>
        /// Returns the instruction word for one vector. Unlike the other readers, this method is
        /// not wrapped in a try, so TDMS and format errors propagate without the path prefix.
        /// </summary>
        public uint GetVectorOpcodeBits(int vectorIndex)
        {
            if (ExistingPatternDefinition != null)
            {
                return ExistingPatternDefinition.GetVectorCommand(vectorIndex).AsBitsAndTarget(out _, out _);
            }

            TdmsChannelGroup patternGroup = _tdmsFileManager.TdmsFile.GetChannelGroup("Pattern");
            TdmsChannel instructionChannel = patternGroup.GetChannel("Instruction");

            // First, check if this file uses the compressed instruction data format.
            TdmsProperty maxEdgeMultiplierUsedProperty = patternGroup.GetProperty("MaxEdgeMultiplierUsed");

            // Without this property, the file does not use the compressed instruction format and we can
            // read the instruction directly.
            if (maxEdgeMultiplierUsedProperty == null)
            {
                // Uncompressed files store one uint per vector, so the value is read directly at
                // vectorIndex.
                return instructionChannel.GetData<uint>(vectorIndex, 1)[0];
            }

            // With the Compressed instruction format, we need to find out which block our instruction lives in.
            int[] compressedLengths = patternGroup.GetChannel("InstructionCompressedLengths").GetData<int>();
            int[] decompressedLengths = patternGroup.GetChannel("InstructionDecompressedLengths").GetData<int>();

            // The two arrays describe the same blocks pairwise, so their lengths must match.
            if (compressedLengths.Length != decompressedLengths.Length)
            {
                throw new FormatException(LocalizedStrings.InvalidBinaryFileFormat);
            }

            long compressedDataOffset = 0;
            // Byte position of the wanted instruction in the fully decompressed stream. For
            // example, vector 5 is at byte 20.
            long decompressedByteCount = vectorIndex * sizeof(uint);

            for (int i = 0; i < compressedLengths.Length; ++i)
            {
                Log.Assert(CommonMessage.Assert, decompressedLengths[i] % sizeof(uint) == 0, "Invalid decompressed block length.");

                // Skip whole blocks until the byte position falls inside one. For example, with
                // blocks inflating to 16 bytes each, vector 5 at byte 20 skips block 0, leaving 4,
                // which is index 1 in block 1. The compressed offset advances by block 0's
                // compressed length.
                if (decompressedByteCount >= decompressedLengths[i])
                {
                    decompressedByteCount -= decompressedLengths[i];
                    compressedDataOffset += compressedLengths[i];
                    continue;
                }

                // We found the block, now we can extract only the part of the instruction array that we want
                // by using an extremely optimized Zlib decompressor. There be dragons.
                byte[] compressedDataBlock = instructionChannel.GetData<byte>(compressedDataOffset, compressedLengths[i]);
                // Only the one block holding the vector is inflated.
                uint[] decompressedDataBlock = ZLib.UncompressAsUInt32Array(compressedDataBlock, Convert.ToUInt64(decompressedLengths[i]));
                return decompressedDataBlock[decompressedByteCount / sizeof(uint)];
            }

            // Reached when vectorIndex lies past the last block. The method asserts and then
            // returns 0.
            Log.Assert(CommonMessage.Assert, false, $@"Could not find opcode data for vector {vectorIndex} in pattern file.");
            return 0;
        }

        public void Dispose()
        {
            // The null-conditional is needed because an accessor built from a definition never
            // opens a file.
            _tdmsFileManager?.Dispose();
        }
    }
}
