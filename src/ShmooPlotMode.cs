namespace NationalInstruments.PatternBasedDigital.Model
{
	/// <summary>
	/// The order in which the points of a shmoo plot are run and shown.
	/// </summary>
	public enum ShmooPlotMode
	{
		/// <summary>
		/// The plot is filled in coarse to fine, so the whole plot takes shape early and gains resolution as the run goes on.
		/// </summary>
		ProgressiveResolution = 0
	}
}
