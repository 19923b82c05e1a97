using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// The in-memory content of a <see cref="CaptureWaveformDefinition"/>: the waveform's name and settings.
    /// </summary>
    /// <remarks>
    /// The waveform is described by its TDMS file, so this element is never written to the definition's XML.
    /// </remarks>
    public class CaptureWaveformModel : Content
    {
        /// <summary>
        /// Creates a new <see cref="CaptureWaveformModel"/>.
        /// </summary>
        /// <param name="elementCreateInfo">The create information.</param>
        /// <returns>The new instance.</returns>
        public static CaptureWaveformModel Create(IElementCreateInfo elementCreateInfo)
        {
            // Always constructed directly. Unlike CaptureResultsModel, it is never created through
            // a host.
            var model = new CaptureWaveformModel();
            model.Init(elementCreateInfo);
            return model;
        }

        /// <summary>
        /// Gets a value indicating whether this element should be generated: never, the waveform lives in the TDMS file.
        /// </summary>
        public override bool DoNotGenerateThisElement(ElementGenerationOptions options)
        {
            // Always true, so WaveformName, SampleWidth and WaveformMode are never written.
            // Whatever needs them must set them in memory.
            return true;
        }

        /// <summary>
        /// Gets or sets the name of the waveform.
        /// </summary>
        public string WaveformName { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the width of a sample in bits.
        /// </summary>
        public uint SampleWidth { get; set; }

        /// <summary>
        /// Gets or sets the mode the waveform was created under.
        /// </summary>
        public WaveformMode WaveformMode { get; set; }
    }
}
