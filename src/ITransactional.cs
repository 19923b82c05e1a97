using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A model object whose changes are enlisted in transactions on an element.
    /// </summary>
    public interface ITransactional
    {
        /// <summary>
        /// Gets the element that changes are enlisted on.
        /// </summary>
        Element Element { get; }
    }
}
