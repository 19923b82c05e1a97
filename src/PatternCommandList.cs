/*
 * Stores one opcode per vector as three parallel compressed lists (opcode bits, target reference
 * type and target string), which are inserted, removed and overwritten together at the same
 * indices. Alongside them it keeps reference counts: how many entries name each label, source
 * waveform and capture waveform, and how many entries require each minimum driver, editor and
 * downgrade-warning version. Each mutating method releases the counts of the entries it replaces
 * or removes through OnReferenceRemoved and tallies new entries through OnReferenceAdded. The
 * Referenced* properties expose only the keys whose count is above zero, which callers read to
 * learn which names and versions the pattern uses.
 */
using System.Collections.Generic;
using NationalInstruments.Core;
using NationalInstruments.PatternBasedDigital.Model.Compiler.BackEnd;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;

namespace NationalInstruments.PatternBasedDigital.Model
{
    // This is an in-memory representation of a .digipat file's opcode section.
    // There's no need to hurry this to be a NotifyingObject. We can just do
    // UI notification at the level of PatternDocument.
    internal class PatternCommandList
	{
		/// <summary>
		/// Picks the name-count dictionary for a target reference type; any other type, such as
		/// None, yields null, and callers then skip name bookkeeping.
		/// </summary>
		private Dictionary<string, int> GetReferencesDictionaryIfApplicable(OpcodeTargetReferenceType targetReferenceType)
		{
            Dictionary<string, int> referencesDictionaryToModify = null;

            switch (targetReferenceType)
            {
                case OpcodeTargetReferenceType.Label:
                    referencesDictionaryToModify = _labelReferences;
                    break;

                case OpcodeTargetReferenceType.SourceWaveform:
                    referencesDictionaryToModify = _sourceWaveformReferences;
                    break;

                case OpcodeTargetReferenceType.CaptureWaveform:
                    referencesDictionaryToModify = _captureWaveformReferences;
                    break;
            }
            return referencesDictionaryToModify;
        }

        /// <summary>
        /// Derives from raw opcode bits the versions an entry requires, as one tuple for driver,
        /// editor and downgrade warning; zero in a slot means no requirement, and both the add and
        /// remove paths skip zeros, so they stay symmetric.
        /// </summary>
        private static (uint MinDriverVersion, uint MinEditorVersion, uint DowngradeWarningVersion) GetMinimumCompatibleVersions(uint opcodeBits)
		{
            // Only the top four bits choose the opcode class; a class of zero, as used by the
            // blank entries from InsertRange, requires no version.
            uint opcodeValue = opcodeBits & 0xf000_0000u;
            if (opcodeValue == 0)
            {
                return (0, 0, 0);
            }
            uint minDriverVersion = 0;
            uint minEditorVersion = 0;
            uint downgradeWarningVersion = 0;

            if (opcodeValue == 0x7000_0000u)
            {
                var capturedChannelsMask = opcodeBits & 0x000f_0000u;
                // The field in bits 16–19 must be 4 through 7: 0x7005_0000 gives a mask of
                // 0x5_0000, which qualifies, while 0x7003_0000 gives 0x3_0000, below 1 << 18, so
                // all three versions stay 0.
                if (capturedChannelsMask >= 1 << 18 && capturedChannelsMask <= 0x7_0000)
                {
                    minDriverVersion = PatternVersionRequirements.Version_19_0;
                    minEditorVersion = PatternVersionRequirements.Version_19_0;
                    downgradeWarningVersion = PatternVersionRequirements.Version_19_0;
                }
            }
            else if (opcodeValue == 0x9000_0000u)
            {
                // Only bit 18 decides here: 0x9004_0000 requires Version_19_0, while 0x9000_0000
                // requires nothing.
                if ((opcodeBits & 0x4_0000u) != 0)
                {
                    minDriverVersion = PatternVersionRequirements.Version_19_0;
                    minEditorVersion = PatternVersionRequirements.Version_19_0;
                    downgradeWarningVersion = PatternVersionRequirements.Version_19_0;
                }
            }
            else if (opcodeValue == 0xf000_0000u)
            {
                // The low four bits select the requirement: 0xF000_0001 maps to Version_18_0,
                // 0xF000_0002 maps to Version_19_0, and any other value maps to none.
                switch (opcodeBits & 0x0000_000fu)
                {
                    case 1:
                        minDriverVersion = PatternVersionRequirements.Version_18_0;
                        minEditorVersion = PatternVersionRequirements.Version_18_0;
                        downgradeWarningVersion = PatternVersionRequirements.Version_18_0;
                        break;
                    case 2:
                        minDriverVersion = PatternVersionRequirements.Version_19_0;
                        minEditorVersion = PatternVersionRequirements.Version_19_0;
                        downgradeWarningVersion = PatternVersionRequirements.Version_19_0;
                        break;
                    default:
                        break;
                }
            }
            return (minDriverVersion, minEditorVersion, downgradeWarningVersion);
        }
		// Min. version bookkeeping
		private readonly Dictionary<uint, int> _minDriverVersionReferences = new Dictionary<uint, int>();
        /// <summary>
        /// Each of these maps a version to the number of stored entries requiring it; a key is
        /// removed when its count reaches zero, so the Referenced*Versions properties list only
        /// versions still in use.
        /// </summary>
        private readonly Dictionary<uint, int> _minEditorVersionReferences = new Dictionary<uint, int>();
		private readonly Dictionary<uint, int> _downgradeWarningOnSaveVersionReferences = new Dictionary<uint, int>();

        private void OnReferenceRemoved(uint opcodeBits, string target, OpcodeTargetReferenceType targetReferenceType)
        {
            var referencesDictionaryToModify = GetReferencesDictionaryIfApplicable(targetReferenceType);
            if (referencesDictionaryToModify != null)
            {
                // The target must have been counted by a matching OnReferenceAdded call; the key
                // is dropped at zero so the Referenced* name properties never list unused names.
                referencesDictionaryToModify[target]--;
                if (referencesDictionaryToModify[target] == 0)
                {
                    referencesDictionaryToModify.Remove(target);
                }
            }

			(uint minDriverVersion, uint minEditorVersion, uint downgradeWarningVersion) = GetMinimumCompatibleVersions(opcodeBits);

			// The same versions are recomputed from the old bits that OnReferenceAdded used, so
			// each decrement hits the key that was incremented.
			if (minDriverVersion != 0)
			{
				int currentValue = --_minDriverVersionReferences[minDriverVersion];
				if (currentValue == 0)
				{
					_minDriverVersionReferences.Remove(minDriverVersion);
				}
			}
            if (minEditorVersion != 0)
            {
                int currentValue = --_minEditorVersionReferences[minEditorVersion];
                if (currentValue == 0)
                {
                    _minEditorVersionReferences.Remove(minEditorVersion);
                }
            }

            if (downgradeWarningVersion != 0)
            {
                int currentValue = --_downgradeWarningOnSaveVersionReferences[downgradeWarningVersion];
                if (currentValue == 0)
                {
                    _downgradeWarningOnSaveVersionReferences.Remove(downgradeWarningVersion);
                }
            }
        }

		/// <summary>
		/// The count parameter lets a block of identical entries be tallied in one call instead of
		/// one call per element.
		/// </summary>
		private void OnReferenceAdded(uint opcodeBits, string target, OpcodeTargetReferenceType targetReferenceType, int count)
		{
			var referencesDictionaryToModify = GetReferencesDictionaryIfApplicable(targetReferenceType);
			if (referencesDictionaryToModify != null)
			{
				if (!referencesDictionaryToModify.ContainsKey(target))
				{
					referencesDictionaryToModify[target] = 0;
				}
				referencesDictionaryToModify[target] += count;
			}

            (uint minDriverVersion, uint minEditorVersion, uint downgradeWarningVersion) = GetMinimumCompatibleVersions(opcodeBits);

			if (minDriverVersion != 0)
            {
                if (!_minDriverVersionReferences.ContainsKey(minDriverVersion))
                {
                    _minDriverVersionReferences.Add(minDriverVersion, 0);
                }
                _minDriverVersionReferences[minDriverVersion] += count;
            }
            if (minEditorVersion != 0)
            {
                if (!_minEditorVersionReferences.ContainsKey(minEditorVersion))
                {
                    _minEditorVersionReferences.Add(minEditorVersion, 0);
                }
                _minEditorVersionReferences[minEditorVersion] += count;
            }
            if (downgradeWarningVersion != 0)
            {
                if (!_downgradeWarningOnSaveVersionReferences.ContainsKey(downgradeWarningVersion))
                {
                    _downgradeWarningOnSaveVersionReferences.Add(downgradeWarningVersion, 0);
                }
                _downgradeWarningOnSaveVersionReferences[downgradeWarningVersion] += count;
            }
        }

        /// <summary>
        /// Each of these maps a target name to the number of entries referencing it;
        /// GetReferencesDictionaryIfApplicable chooses which one a given entry uses.
        /// </summary>
        private readonly Dictionary<string, int> _labelReferences = new Dictionary<string, int>();
		private readonly Dictionary<string, int> _sourceWaveformReferences = new Dictionary<string, int>();
		private readonly Dictionary<string, int> _captureWaveformReferences = new Dictionary<string, int>();

		public void RemoveAt(int vectorIndex)
		{
			RemoveRange(vectorIndex, 1);
		}

		public void RemoveRange(int vectorIndex, int count)
		{
			// Counts are released first because OnReferenceRemoved reads the triples still stored
			// at these indices, and removing the list items first would lose them.
			for (int i = 0; i < count; i++)
			{
				OnReferenceRemoved(_opcodeBits[vectorIndex + i], _opcodeLabelOrWaveformTargets[vectorIndex + i], _opcodeTargetReferenceTypes[vectorIndex + i]);
			}
			// All three lists must shrink by the same range to stay index-aligned.
			_opcodeBits.RemoveRange(vectorIndex, count);
			_opcodeTargetReferenceTypes.RemoveRange(vectorIndex, count);
			_opcodeLabelOrWaveformTargets.RemoveRange(vectorIndex, count);
		}

		public void Insert(int vectorIndex, IOpcode command)
		{
			string target;
			OpcodeTargetReferenceType targetReferenceType;
            // Splits the opcode into the raw bits plus the target name and type, which is the form
            // stored here.
            uint bits = command.AsBitsAndTarget(out target, out targetReferenceType);
			Insert(vectorIndex, bits, target, targetReferenceType, 1);
		}

		private void Insert(int vectorIndex, uint opcodeBits, string target, OpcodeTargetReferenceType targetReferenceType, int count)
		{
			// Inserts count identical copies into each parallel list, then tallies all of them at
			// once.
			_opcodeBits.InsertRepeatedValue(vectorIndex, opcodeBits, count);
			_opcodeTargetReferenceTypes.InsertRepeatedValue(vectorIndex, targetReferenceType, count);
			_opcodeLabelOrWaveformTargets.InsertRepeatedValue(vectorIndex, target, count);
			OnReferenceAdded(opcodeBits, target, targetReferenceType, count);
		}

		public void Insert(int vectorIndex)
		{
			InsertRange(vectorIndex, 1);
		}

		public void InsertRange(int vectorIndex, int count)
		{
			// Blank entries use bits 0 and type None, so no version or name counts are added for
			// them.
			Insert(vectorIndex, 0, null, OpcodeTargetReferenceType.None, count);
		}

		public void Add(IOpcode command)
		{
			// Inserting at Count appends the entry.
			Insert(Count, command);
		}

		public void Add(uint opcodeBits, string target, OpcodeTargetReferenceType targetReferenceType)
		{
			Insert(Count, opcodeBits, target, targetReferenceType, 1);
		}

		public void Add()
		{
			Insert(Count);
		}

		public int Count
		{
			get { return _opcodeBits.Count; }
		}

		public IOpcode GetAt(int vectorIndex)
		{
			// A new opcode object is rebuilt from the stored triple on every call.
			return PatternFileUtility.CreateCommandFromOpcodeBitsAndTarget(_opcodeBits[vectorIndex],
				_opcodeLabelOrWaveformTargets[vectorIndex],
				_opcodeTargetReferenceTypes[vectorIndex]);
		}

		public void SetAt(int vectorIndex, IOpcode command)
		{
			string target;
			OpcodeTargetReferenceType targetReferenceType;
            uint opcodeBits = command.AsBitsAndTarget(out target, out targetReferenceType);

			SetAsBits(vectorIndex, opcodeBits, target, targetReferenceType);
		}

		// This is the same as GetAt, but avoids us allocating an IOpcode object.
        public uint GetAsBits(int vectorIndex, out string target, out OpcodeTargetReferenceType targetReferenceType)
		{
			target = _opcodeLabelOrWaveformTargets[vectorIndex];
			targetReferenceType = _opcodeTargetReferenceTypes[vectorIndex];
			return _opcodeBits[vectorIndex];
		}

		public void SetAsBits(int vectorIndex, uint opcodeBits, string target, OpcodeTargetReferenceType targetReferenceType)
		{
			// The old counts must be released before the slot is overwritten, since
			// OnReferenceRemoved reads the old bits, target and type from the lists.
			OnReferenceRemoved(_opcodeBits[vectorIndex], _opcodeLabelOrWaveformTargets[vectorIndex], _opcodeTargetReferenceTypes[vectorIndex]);
            _opcodeBits[vectorIndex] = opcodeBits;
			_opcodeTargetReferenceTypes[vectorIndex] = targetReferenceType;
			_opcodeLabelOrWaveformTargets[vectorIndex] = target;
			OnReferenceAdded(opcodeBits, target, targetReferenceType, 1);
		}

		public void Clear()
		{
			// Counts are reset together with the lists so the bookkeeping matches the empty state.
			_labelReferences.Clear();
            _sourceWaveformReferences.Clear();
            _captureWaveformReferences.Clear();
            _opcodeBits.Clear();
			_opcodeTargetReferenceTypes.Clear();
			_opcodeLabelOrWaveformTargets.Clear();
			_minDriverVersionReferences.Clear();
			_minEditorVersionReferences.Clear();
			_downgradeWarningOnSaveVersionReferences.Clear();
		}

        /// <summary>
        /// Only the keys are exposed and the counts stay private; names whose count reached zero
        /// have already been removed.
        /// </summary>
        public IEnumerable<string> ReferencedLabels { get { return _labelReferences.Keys; } }

        public IEnumerable<string> ReferencedSourceWaveforms { get { return _sourceWaveformReferences.Keys; } }

		public IEnumerable<string> ReferencedCaptureWaveforms { get { return _captureWaveformReferences.Keys; } }

        public IEnumerable<uint> ReferencedMinDriverVersions { get { return _minDriverVersionReferences.Keys; } }
	    public IEnumerable<uint> ReferencedMinEditorVersions { get { return _minEditorVersionReferences.Keys; } }
	    public IEnumerable<uint> ReferencedDowngradeWarningOnSaveVersions { get { return _downgradeWarningOnSaveVersionReferences.Keys; } }

        /// <summary>
        /// Count is taken from this list; the other two lists hold one item per entry at the same
        /// index.
        /// </summary>
        private readonly AutoCompressedList<uint> _opcodeBits = new AutoCompressedList<uint>();
		private readonly AutoCompressedList<OpcodeTargetReferenceType> _opcodeTargetReferenceTypes = new AutoCompressedList<OpcodeTargetReferenceType>();
        private readonly AutoCompressedStringList _opcodeLabelOrWaveformTargets = new AutoCompressedStringList();
	}
}
