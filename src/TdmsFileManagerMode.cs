namespace NationalInstruments.PatternBasedDigital.Model
{
	/// <summary>
	/// How a <see cref="TdmsFileManager"/> opens its TDMS file.
	/// </summary>
	public enum TdmsFileManagerMode
	{
		/// <summary>
		/// Opens an existing file for reading only.
		/// </summary>
		Read,

		/// <summary>
		/// Deletes any existing file and creates a new one for writing; the file is saved on dispose.
		/// </summary>
		Write
	}
}
