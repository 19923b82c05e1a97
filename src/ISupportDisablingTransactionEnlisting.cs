namespace NationalInstruments.PatternBasedDigital.Model
{
	/// <summary>
	/// A model object whose transaction enlisting can be switched off.
	/// </summary>
	public interface ISupportDisablingTransactionEnlisting
	{
		/// <summary>
		/// Gets or sets a value indicating whether changes are not enlisted in transactions.
		/// </summary>
		bool DisableTransactionEnlisting { get; set; }
	}
}
