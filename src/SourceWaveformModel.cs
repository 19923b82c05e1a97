using System.Collections.Generic;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// The in-memory content of a <see cref="SourceWaveformDefinition"/>: the waveform's name, settings and samples per site.
    /// </summary>
    /// <remarks>
    /// The data lives in the waveform's TDMS file, so this element is never written to the definition's XML.
    /// </remarks>
    public class SourceWaveformModel : Content
    {
        /// <summary>
        /// Creates a new <see cref="SourceWaveformModel"/>.
        /// </summary>
        /// <param name="elementCreateInfo">The create information.</param>
        /// <returns>The new instance.</returns>
        public static SourceWaveformModel Create(IElementCreateInfo elementCreateInfo)
        {
            // The element is initialised from the create information before it is handed out.
            var model = new SourceWaveformModel();
            model.Init(elementCreateInfo);
            return model;
        }

        /// <summary>
        /// Gets a value indicating whether this element should be generated: never, its data lives in the TDMS file.
        /// </summary>
        public override bool DoNotGenerateThisElement(ElementGenerationOptions options)
        {
            // This always returns true, whatever the options, so the model never appears in the
            // definition's XML. Its samples and settings have to reach disk through the TDMS file
            // instead, so anything added here is not saved with the definition.
            return true;
        }

        /// <summary>
        /// Gets or sets the name of the waveform.
        /// </summary>
        public string WaveformName { get; set; } = string.Empty;

        /// <summary>
        /// Gets the samples: one list per site, all of the same length.
        /// </summary>
        public List<List<uint>> Data { get; } = new List<List<uint>>();

        /// <summary>
        /// Gets or sets the width of a sample in bits.
        /// </summary>
        public uint SampleWidth { get; set; }

        /// <summary>
        /// Gets or sets the mode the waveform was created under.
        /// </summary>
        public WaveformMode WaveformMode { get; set; }

        /// <summary>
        /// Gets or sets how the data is mapped to the sites.
        /// </summary>
        public SourceWaveformDataMapping DataMapping { get; set; }
    }
}
