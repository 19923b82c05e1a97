/*
 * Works as a scoped switch: construction records the element's DisableTransactionEnlisting value
 * and sets it to true, and Dispose restores the recorded value. Nested scopes disposed in reverse
 * order therefore unwind to the outer setting.
 */
using System;
using NationalInstruments.SourceModel;

namespace NationalInstruments.PatternBasedDigital.Model
{
	public class TransactionEnlistingDisabler<T> : IDisposable
		where T : Element, ISupportDisablingTransactionEnlisting
	{
		private readonly T _model;
		private readonly bool _previousValue;

		public TransactionEnlistingDisabler(T model)
		{
			_model = model;
			_previousValue = _model.DisableTransactionEnlisting;
			_model.DisableTransactionEnlisting = true;
		}

		public void Dispose()
		{
			if (_model != null)
			{
				_model.DisableTransactionEnlisting = _previousValue;
			}
		}
	}
}
