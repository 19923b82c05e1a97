/*
 * Records one burst cycle's position (cycle, vector, scan cycle, time set). Once UpdateFromPattern
 * runs against the pattern, it also holds the vector's label, opcode text, Match flag and one
 * comment per DUT cycle. Until then those merged values stay null or false, and
 * HasMergedPatternData tests Label for non-null.
 */
using System;
using System.Globalization;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;

namespace NationalInstruments.PatternBasedDigital.Model
{
    public class BurstCycleResult
	{
		readonly string[] _comments;
		public PatternInfo PatternInfo { get; }
		public long Cycle { get; }
		public int Vector { get; }
		public int ScanCycle { get; }
		public int DUTCycleCount { get; }
		public string Label { get; private set; }
		public string Opcode { get; private set; }
		public bool HasMatchOpcodeFlag { get; private set; }
		public string TimeSet { get; }

		public BurstCycleResult(PatternInfo patternInfo, long cycle, int vector, int scanCycle, int dutCycleCount, string timeSet)
		{
			PatternInfo = patternInfo;
			Cycle = cycle;
			Vector = vector;
			ScanCycle = scanCycle;
			DUTCycleCount = dutCycleCount;
			TimeSet = timeSet;
			// One comment slot per DUT cycle; GetComment indexes into it, so an index of
			// DUTCycleCount or more throws.
			_comments = new string[dutCycleCount];
		}

		public string GetComment(int edgeXIndex)
		{
			return _comments[edgeXIndex];
		}

		public Boolean HasMergedPatternData
		{
			get { return Label != null; }
		}

		public void UpdateFromPattern(IPattern pattern)
		{
			// Vector must be below pattern.VectorCount; otherwise nothing is merged and an
			// InvalidOperationException names the vector and pattern.
			if (Vector >= pattern.VectorCount)
			{
				throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Properties.ErrorStrings.InvalidHRAMVectorLikelyDueToMissingHalt, Vector, pattern.PatternName));
			}

			Label = pattern.GetVectorLabel(Vector);
			Opcode = pattern.GetVectorCommandAsString(Vector);
			HasMatchOpcodeFlag = (pattern.GetVectorCommand(Vector).Flags & OpcodeFlags.Match) != 0;
			for (int i = 0; i < DUTCycleCount; i++)
			{
				_comments[i] = pattern.GetVectorComment(Vector, i);
			}
		}
	}
}
