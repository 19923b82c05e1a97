using System;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>Disables transaction enlisting on a source definition when this transaction is active</summary>
    public sealed class PatternTransactionEnlistingDisabler : TransactionEnlistingDisabler<PatternDefinition>
    {
        /// <summary>Initializes a new instance of the PatternTransactionEnlistingDisabler class</summary>
        /// <param name="model">The source definition to disable transaction enlisting for</param>
        /// <exception cref="ArgumentNullException"><paramref name="model" /> is a null reference</exception>
        public PatternTransactionEnlistingDisabler(PatternDefinition model) : base(model)
        {
        }
    }
}
