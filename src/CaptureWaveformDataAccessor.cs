/*
 * Gives one read-only view of a capture waveform's name, sample width and mode, whether the
 * waveform is an in-memory definition or a TDMS file on disk. The constructor used picks the mode:
 * a non-null definition, or a file path that is opened, checked for a version property and held
 * open. FromEnvoyIfExists chooses between the two modes from the envoy's referenced-file state.
 * Every metadata property checks the in-memory definition first. Errors from file access are
 * rewrapped with the file path, and Dispose closes the file.
 */
using System;
using System.Globalization;
using System.Linq;

using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.PatternBasedDigital.Model.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Tdms;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// This class abstracts access to the underlying captured waveform data, allowing the
    /// client to provide a <see cref="CaptureWaveformDefinition"/> object or TDMS file path.
    /// </summary>
    public sealed class CaptureWaveformDataAccessor : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// These four fields are set only by the file-path constructor. In the in-memory mode they
        /// stay null, and the properties never reach them because ExistingCaptureWaveformDefinition
        /// is checked first.
        /// </summary>
        private readonly TdmsFileManager _tdmsFileManager;
        private readonly TdmsChannelGroup _primaryChannelGroup;
        /// <summary>
        /// Kept so every wrapped error message can name the file that was opened.
        /// </summary>
        private readonly string _tdmsLoadedFilePath;
        private readonly Version _tdmsFileVersion;

        #endregion Private Fields

        #region Properties

        /// <summary>
        /// An optional non-null <see cref="CaptureWaveformDefinition"/> object when it is accessible in-memory.
        /// </summary>
        public CaptureWaveformDefinition ExistingCaptureWaveformDefinition { get; }

        #endregion Properties

        #region Construction and Destruction

        /// <summary>
        /// Construct a <see cref="CaptureWaveformDataAccessor"/> from an in-memory <see cref="CaptureWaveformDefinition"/>.
        /// </summary>
        public CaptureWaveformDataAccessor(
            CaptureWaveformDefinition existingCaptureWaveformDefinition)
        {
            // Rejecting null here is what lets every property use a non-null definition as the
            // sign of in-memory mode.
            if (existingCaptureWaveformDefinition == null)
            {
                throw new ArgumentNullException(nameof(existingCaptureWaveformDefinition));
            }
            ExistingCaptureWaveformDefinition = existingCaptureWaveformDefinition;
        }

        /// <summary>
        /// Construct a <see cref="CaptureWaveformDataAccessor"/> from the TDMS file path.
        /// </summary>
        public CaptureWaveformDataAccessor(string absoluteFilePath)
        {
            _tdmsLoadedFilePath = absoluteFilePath;
            try
            {
                _tdmsFileManager = new TdmsFileManager(absoluteFilePath, TdmsFileManagerMode.Read);
                // Only the first channel group is read, and its name and properties supply all
                // metadata; an empty group list makes the indexer throw, which the catch below
                // wraps.
                _primaryChannelGroup = _tdmsFileManager.TdmsFile.GetChannelGroups()[0];
                var existingVersionProperty = _primaryChannelGroup.GetProperty("NI_DigiPat_Version");
                // If the property doesn't exist, default to version 1.0.0
                var versionString = existingVersionProperty != null ? existingVersionProperty.GetValue<string>() : "1.0.0";
                // Version.TryParse rejects text such as "abc". The exact comparison below then
                // rejects anything but 1.0.0: "1.0" parses with build -1, so it is not equal to
                // 1.0.0 and fails too.
                if (!Version.TryParse(versionString, out _tdmsFileVersion))
                {
                    throw new InvalidOperationException(LocalizedStrings.WaveformDataAccessor_Error_InvalidVersionFormat);
                }
                if (_tdmsFileVersion != new Version("1.0.0"))
                {
                    throw new InvalidOperationException(string.Format(
                        CultureInfo.CurrentCulture,
                        LocalizedStrings.WaveformDataAccessor_Error_UnsupportedVersionNumber,
                        _tdmsFileVersion,
                        "1.0.0"));
                }
            }
            catch (Exception ex)
            {
                // Any failure lands here, including the two version errors thrown above. The file
                // handle is released before the wrapped exception leaves, since a half-built
                // object cannot be disposed by its caller.
                _tdmsFileManager?.Dispose();
                throw CreateNewExceptionWithTdmsErrorPrefix(ex);
            }
        }

        /// <summary>
        /// Prefers the loaded in-memory definition, falls back to opening the stored TDMS file, and
        /// returns null when neither is available. The caller owns the returned accessor and must
        /// dispose it. First() throws if the envoy offers no IReferencedFileService.
        /// </summary>
        public static CaptureWaveformDataAccessor FromEnvoyIfExists(Envoy captureWaveformEnvoy)
        {
            var referencedFileService = captureWaveformEnvoy.QueryService<IReferencedFileService>().First();
            if (referencedFileService.ReferencedFileLoaded)
            {
                return new CaptureWaveformDataAccessor((CaptureWaveformDefinition)captureWaveformEnvoy.ReferenceDefinition);
            }

            return LongPathFile.Exists(referencedFileService.StoragePath)
                 ? new CaptureWaveformDataAccessor(referencedFileService.StoragePath)
                 : null;
        }

        /// <summary>
        /// Keeps the original exception as InnerException and puts the file path and the original
        /// message into the localized prefix text.
        /// </summary>
        private InvalidOperationException CreateNewExceptionWithTdmsErrorPrefix(Exception exception)
        {
            return new InvalidOperationException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    LocalizedStrings.FileDataAccessor_ErrorPrefix,
                    _tdmsLoadedFilePath,
                    exception.Message),
                    exception);
        }

        /// <summary>
        /// A missing property becomes an InvalidOperationException naming it; a present one is read
        /// as T.
        /// </summary>
        private static T GetPropertyThrowExceptionIfDoesNotExist<T>(TdmsChannelGroup channelGroup, string propertyName)
        {
            var property = channelGroup.GetProperty(propertyName);

            if (property == null)
            {
                throw new InvalidOperationException(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        LocalizedStrings.TdmsFileDataAccessor_Error_MissingProperty,
                        propertyName));
            }

            return property.GetValue<T>();
        }
        #endregion Construction and Destruction

        #region Waveform Metadata Properties

        /// <summary>
        /// Returns the name of the waveform.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when failed due to underlying file not being available.</exception>
        public string WaveformName
        {
            get
            {
                // Each metadata property follows the same order: the in-memory definition first,
                // then the TDMS channel group, with any file error wrapped in the path prefix.
                if (ExistingCaptureWaveformDefinition != null)
                {
                    return ExistingCaptureWaveformDefinition.CaptureWaveform.WaveformName;
                }

                try
                {
                    return _primaryChannelGroup.Name;
                }
                catch (Exception ex)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(ex);
                }
            }
        }

        /// <summary>
        /// Returns the sample width of the waveform.
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when failed due to underlying file not being available.</exception>
        public int SampleWidth
        {
            get
            {
                if (ExistingCaptureWaveformDefinition != null)
                {
                    return (int)ExistingCaptureWaveformDefinition.CaptureWaveform.SampleWidth;
                }

                try
                {
                    // The value is read as uint and cast to int, matching the cast applied to the
                    // in-memory value above.
                    return (int)GetPropertyThrowExceptionIfDoesNotExist<uint>(_primaryChannelGroup, "NI_DigiPat_SampleWidth");
                }
                catch (Exception ex)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(ex);
                }
            }
        }

        /// <summary>
        /// Returns the mode of the waveform (Analog or Digital).
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when failed due to underlying file not being available.</exception>
        public WaveformMode WaveformMode
        {
            get
            {
                if (ExistingCaptureWaveformDefinition != null)
                {
                    return ExistingCaptureWaveformDefinition.CaptureWaveform.WaveformMode;
                }

                try
                {
                    // The stored text is turned into a WaveformMode by WaveformEnumConverter. A
                    // missing property or an exception from the converter both come out as a
                    // prefixed InvalidOperationException.
                    return WaveformEnumConverter.ConvertToWaveformMode(
                        GetPropertyThrowExceptionIfDoesNotExist<string>(_primaryChannelGroup, "NI_DigiPat_WaveformMode"));
                }
                catch (Exception ex)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(ex);
                }
            }
        }
        #endregion Waveform Metadata Properties

        /// <summary>
        /// Closes the underlying TDMS file if using it.
        /// </summary>
        public void Dispose()
        {
            // Only the file mode holds a resource; for an in-memory definition the field is null
            // and this does nothing.
            _tdmsFileManager?.Dispose();
        }
    }
}
