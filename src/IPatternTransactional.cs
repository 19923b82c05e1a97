using System;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// A pattern whose edits take part in the host's transactions (undo and redo).
    /// </summary>
    public interface IPatternTransactional : IPattern, ITransactional
    {
        /// <summary>
        /// Disables transaction enlisting until the returned object is disposed.
        /// </summary>
        IDisposable DisableTransactions();

        /// <summary>
        /// Gets the pin state at the specified location.
        /// </summary>
        PinState GetPinState(PinStateLocation pinStateLocation);
    }
}
