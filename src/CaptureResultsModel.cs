using System.Collections.Generic;

using NationalInstruments.DynamicProperties;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Temporary object for transferring capture results to the
    /// results viewer.
    /// </summary>
    /// <remarks>
    /// Note that this results will be recreated at the onset
    /// of every burst; the collection temporarily maintains
    /// a reference to the results collection for the ExecutionEnque callback.
    /// </remarks>
    public class CaptureResultsModel : Content, ITransactional
    {
        #region Construction
        /// <summary>
        /// Owns the child elements, which is why they are exposed through Components.
        /// </summary>
        readonly OwnerComponentCollection _components;

        /// <summary>
        /// Gets a value indicating whether this element should be generated.
        /// </summary>
        public override bool DoNotGenerateThisElement(SourceModel.Persistence.ElementGenerationOptions options)
        {
            // Always true: these results are transient, rebuilt for every burst, and never
            // persisted.
            return true;
        }

        /// <summary>
        /// Enumerates the child elements of this element.
        /// </summary>
        public override IEnumerable<Element> Components => _components;

        /// <summary>
        /// Returns the same instance as this class.
        /// </summary>
        public Element Element => this;

        /// <summary>
        /// Gets the captured samples and configuration information.
        /// </summary>
        public IReadOnlyList<CaptureResult> CaptureResults { get; private set; }

        /// <summary>
        /// Creates a new <see cref="CaptureResultsModel"/>
        /// </summary>
        public static CaptureResultsModel Create(IElementCreateInfo elementCreateInfo)
        {
            // A host, when present, creates the instance. Without one it is constructed directly.
            var model = elementCreateInfo.Host == null 
                ? new CaptureResultsModel()
                : elementCreateInfo.Host.CreateInstance<CaptureResultsModel>();
            model.Init(elementCreateInfo);
            return model;
        }

        /// <summary>
        /// Constructor for ISourceModel Extension Factory-created instances
        /// </summary>
        public CaptureResultsModel()
        {
            _components = new OwnerComponentCollection(this);
            // Starts empty rather than null, so readers can enumerate before the first burst.
            CaptureResults = new List<CaptureResult>();
        }
        #endregion

        #region Runtime Methods
        /// <summary>
        /// Updates this model with new captured waveforms and metadata.
        /// </summary>
        public void UpdateWithNewCaptureResults(List<CaptureResult> captureResults)
        {
            // The caller's list is kept by reference, not copied. Enlisting then raises the change
            // within the current transaction.
            CaptureResults = captureResults;
            TransactionRecruiter.EnlistPropertyChanged(this, nameof(CaptureResults));
        }
        #endregion
    }
}
