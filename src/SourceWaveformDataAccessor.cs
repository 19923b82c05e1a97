using System;
using System.Globalization;
using System.Linq;
using NationalInstruments.Core.IO;
using NationalInstruments.PatternBasedDigital.Model.Resources;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.Tdms;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A class used to access the data from a Source Waveform regardless of whether the waveform is
    /// in memory as a <see cref="SourceWaveformDefinition"/> or on disk as a *.tdms" file.
    /// </summary>
    /// <remarks>
    /// IMPORTANT: The class does not allow you to extend or add anymore waveforms and there is no automatic synchronization.
    /// The synchronization is to achieved via code.
    /// </remarks>
    public sealed class SourceWaveformDataAccessor : IDisposable
    {
        /// <summary>
        /// The TDMS fields are set only by the path constructor. For a definition-backed instance
        /// they stay null, and every getter takes the definition branch instead.
        /// </summary>
        readonly TdmsFileManager _tdmsFileManager;
        readonly TdmsChannelGroup _primaryChannelGroup;
        readonly string _tdmsLoadedFilePath;
        readonly Version _tdmsFileVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceWaveformDataAccessor" /> class.
        /// This instance should be used to get data for the <see cref="SourceWaveformDefinition"/>
        /// </summary>
        /// <param name="existingSourceWaveformDefinition">The source waveform definition to read the data from.</param>
        public SourceWaveformDataAccessor(SourceWaveformDefinition existingSourceWaveformDefinition)
        {
            if (existingSourceWaveformDefinition == null)
            {
                throw new ArgumentNullException("existingSourceWaveformDefinition");
            }

            ExistingSourceWaveformDefinition = existingSourceWaveformDefinition;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceWaveformDataAccessor" /> class.
        /// This instance should be used to get data for tdms files only.
        /// </summary>
        /// <param name="absoluteFilePath">The tdms path to read the Source Waveform variables from.</param>
        /// <remarks>
        /// Throws <see cref="InvalidOperationException"/> if the file cannot be read or has an unsupported version.
        /// </remarks>
        public SourceWaveformDataAccessor(string absoluteFilePath)
        {
            // Stored before the try so the error prefix can name the file even when opening it
            // fails.
            _tdmsLoadedFilePath = absoluteFilePath;
            try
            {
                _tdmsFileManager = new TdmsFileManager(absoluteFilePath, TdmsFileManagerMode.Read);
                // The first channel group holds the waveform's properties and channels. A file
                // with no groups throws here and is reported through the catch below.
                _primaryChannelGroup = _tdmsFileManager.TdmsFile.GetChannelGroups()[0];

                var versionProperty = _primaryChannelGroup.GetProperty("NI_DigiPat_Version");
                // A file without a version property is read as version 1.0.0.
                var versionString = versionProperty == null ? "1.0.0" : versionProperty.GetValue<string>();
                if (!Version.TryParse(versionString, out _tdmsFileVersion))
                {
                    throw new InvalidOperationException(LocalizedStrings.WaveformDataAccessor_Error_InvalidVersionFormat);
                }

                // Currently only support single version, but can be expanded later if necessary.
                if (_tdmsFileVersion != new Version("1.0.0"))
                {
                    // Only 1.0.0 is accepted. Version compares every component, so "1.0" (build
                    // undefined) does not equal "1.0.0" and is rejected as well.
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            LocalizedStrings.WaveformDataAccessor_Error_UnsupportedVersionNumber,
                            _tdmsFileVersion,
                            "1.0.0"));
                }
            }
            catch (Exception e)
            {
                // The caller never receives this instance to dispose, so the open file is released
                // here before rethrowing. The null check covers a failure inside the
                // TdmsFileManager constructor itself.
                _tdmsFileManager?.Dispose();
                // Every failure, including the version errors thrown above, is rethrown with the
                // file path in the message and the original kept as the inner exception.
                throw CreateNewExceptionWithTdmsErrorPrefix(e);
            }
        }

        /// <summary>
        /// Initializes a <see cref="SourceWaveformDataAccessor"/> from an <see cref="Envoy"/>, either
        /// the embedded document or from the TDMS file, if it exists.
        /// </summary>
        /// <param name="sourceWaveformEnvoy">The envoy being used to access the data.</param>
        /// <returns>The new instance of SourceWaveformDataAccessor, or null if neither the document nor the file exists.</returns>
        public static SourceWaveformDataAccessor FromEnvoyIfExists(Envoy sourceWaveformEnvoy)
        {
            // First throws if the envoy offers no referenced file service.
            var service = sourceWaveformEnvoy.QueryService<IReferencedFileService>().First();
            // A loaded document is read in preference to the file, even when a file also exists at
            // the storage path.
            if (service.ReferencedFileLoaded)
            {
                // The cast throws if the referenced definition is not a SourceWaveformDefinition.
                return new SourceWaveformDataAccessor((SourceWaveformDefinition)sourceWaveformEnvoy.ReferenceDefinition);
            }
            else if (LongPathFile.Exists(service.StoragePath))
            {
                // This instance keeps the file open. The caller owns it and must dispose it.
                return new SourceWaveformDataAccessor(service.StoragePath);
            }
            else
            {
                // Callers must handle null when there is neither a loaded document nor a file.
                return null;
            }
        }

        /// <summary>
        /// Gets the source <see cref="SourceWaveformDefinition"/> if it loaded the waveform from document. Otherwise null.
        /// </summary>
        public SourceWaveformDefinition ExistingSourceWaveformDefinition { get; }

        /// <summary>
        /// Creates a new exception. The new exception contains relevant information about the error along with information about
        /// the Source Waveform file.
        /// </summary>
        /// <param name="exception">The inner exception.</param>
        /// <returns>New exception with an informative error message.</returns>
        InvalidOperationException CreateNewExceptionWithTdmsErrorPrefix(Exception exception)
        {
            // The message combines the localized prefix, the file path and the inner message.
            return new InvalidOperationException(
                string.Format(
                    CultureInfo.CurrentCulture,
                    LocalizedStrings.FileDataAccessor_ErrorPrefix,
                    _tdmsLoadedFilePath,
                    exception.Message),
                exception);
        }

        /// <summary>
        /// Gets a required property named <paramref name="propertyName"/>, throws an exception if it does not exist.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="channelGroup">The channel group to retrieve the property from.</param>
        /// <param name="propertyName">The name of the property.</param>
        static T GetPropertyThrowExceptionIfDoesNotExist<T>(TdmsChannelGroup channelGroup, string propertyName)
        {
            var property = channelGroup.GetProperty(propertyName);
            // A missing property throws rather than yielding a default, so a malformed file fails
            // on the first read of that value.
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

        /// <summary>
        /// Gets the name of the waveform.
        /// </summary>
        public string WaveformName
        {
            get
            {
                // Each getter reads the definition when there is one and the file otherwise. File
                // errors are wrapped with the path, like constructor errors.
                if (ExistingSourceWaveformDefinition != null)
                {
                    return ExistingSourceWaveformDefinition.SourceWaveform.WaveformName;
                }

                try
                {
                    return _primaryChannelGroup.Name;
                }
                catch (Exception e)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(e);
                }
            }
        }

        /// <summary>
        /// Gets the number of samples in the source waveform.
        /// </summary>
        public int SampleCount
        {
            get
            {
                if (ExistingSourceWaveformDefinition != null)
                {
                    // Each site has its own list and all lists have the same length, so the first
                    // site's count stands for the whole waveform. With no sites the count is 0.
                    return ExistingSourceWaveformDefinition.SourceWaveform.Data.Count > 0
                               ? ExistingSourceWaveformDefinition.SourceWaveform.Data[0].Count
                               : 0;
                }

                try
                {
                    var channels = _primaryChannelGroup.GetChannels();
                    int numSamples = 0;
                    // Every channel must report the same sample count. For example, counts 100,
                    // 100, 99 throw on the third channel. A group with no channels gives 0.
                    for (int i = 0; i < channels.Count; i++)
                    {
                        if (i == 0)
                        {
                            numSamples = (int)channels[i].DataCount;
                        }
                        else if (numSamples != (int)channels[i].DataCount)
                        {
                            throw new InvalidOperationException(LocalizedStrings.SourceWaveformDataAccessor_Error_MustHaveSameNumberOfSamplesForAllSites);
                        }
                    }

                    return numSamples;
                }
                catch (Exception e)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(e);
                }
            }
        }

        /// <summary>
        /// Gets the source waveform sample width.
        /// </summary>
        public int SampleWidth
        {
            get
            {
                if (ExistingSourceWaveformDefinition != null)
                {
                    return (int)ExistingSourceWaveformDefinition.SourceWaveform.SampleWidth;
                }

                try
                {
                    // The file stores the width as an unsigned integer, so it is read as uint and
                    // then cast to int.
                    return (int)GetPropertyThrowExceptionIfDoesNotExist<uint>(_primaryChannelGroup, "NI_DigiPat_SampleWidth");
                }
                catch (Exception e)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(e);
                }
            }
        }

        /// <summary>
        /// Gets the waveform mode the Source Waveform was created under.
        /// </summary>
        /// <exception cref="InvalidOperationException">Throws an exception if there was an error retrieving data.</exception>
        public WaveformMode WaveformMode
        {
            get
            {
                if (ExistingSourceWaveformDefinition != null)
                {
                    return ExistingSourceWaveformDefinition.SourceWaveform.WaveformMode;
                }

                try
                {
                    // The mode is saved as a string and converted back to the enum here.
                    return WaveformEnumConverter.ConvertToWaveformMode(GetPropertyThrowExceptionIfDoesNotExist<string>(_primaryChannelGroup, "NI_DigiPat_WaveformMode"));
                }
                catch (Exception e)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(e);
                }
            }
        }

        /// <summary>
        /// Gets the data mapping applied to the Source Waveform.
        /// </summary>
        /// <exception cref="InvalidOperationException">Throws an exception if there was an error retrieving data.</exception>
        public SourceWaveformDataMapping DataMapping
        {
            get
            {
                if (ExistingSourceWaveformDefinition != null)
                {
                    return ExistingSourceWaveformDefinition.SourceWaveform.DataMapping;
                }

                try
                {
                    // The mapping is saved as a string and converted back to the enum here.
                    return WaveformEnumConverter.ConvertToSourceWaveformDataMapping(GetPropertyThrowExceptionIfDoesNotExist<string>(_primaryChannelGroup, "NI_DigiPat_DataMapping"));
                }
                catch (Exception e)
                {
                    throw CreateNewExceptionWithTdmsErrorPrefix(e);
                }
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // A definition-backed instance has no file manager, so disposing it does nothing.
            _tdmsFileManager?.Dispose();
        }
    }
}
