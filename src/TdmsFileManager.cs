using System;
using NationalInstruments.Core.IO;
using NationalInstruments.Tdms;

namespace NationalInstruments.PatternBasedDigital.Model
{
	public sealed class TdmsFileManager : IDisposable
	{
		public TdmsFileManager(string path, TdmsFileManagerMode mode)
		{
			// Delete existing file because we want to edit it in the current version.  Otherwise, there could be metadata
			// in the file that is different and incompatible with this version.
			if (mode == TdmsFileManagerMode.Write && LongPathFile.Exists(path))
			{
				LongPathFile.Delete(path);
			}
			// Only Write mode opens read-write, so only files opened that way can be saved when
			// disposed.
			var fileAccess = mode == TdmsFileManagerMode.Write ? TdmsFileAccess.ReadWrite : TdmsFileAccess.Read;
			var options = new TdmsFileOptions(fileFormat: TdmsFileFormat.Version20, access: fileAccess, autoSave: false, allowViewMethods: false, allowCombineSegments: true, byteOrder: TdmsByteOrder.LittleEndian);
			TdmsFile = new TdmsFile(path, options);
		}

		public TdmsFile TdmsFile { get; }

		public void Dispose()
		{
			if (TdmsFile != null)
			{
				try
				{
					// autoSave is off, so changes reach the file only through this Save, and only
					// when the file is read-write and modified.
					if (TdmsFile.Access == TdmsFileAccess.ReadWrite)
					{
						if (TdmsFile.IsModified)
						{
							TdmsFile.Save();
						}
					}
				}
				finally
				{
					// The file is disposed even if Save throws.
					TdmsFile.Dispose();
				}
			}
		}
	}
}
