using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.PatternBasedDigital.Model.Opcodes;

namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// Stores vectors in parallel lists: per vector one time set key, one vector key and one
    /// opcode, plus MaxEdgeX comments. Every insert and remove must update all of them together, or
    /// the indexes drift apart.
    /// </summary>
    public class VectorDataList
    {
        public VectorDataList(Action onTimeSetsChanged = null)
        {
            _onTimeSetsChanged = onTimeSetsChanged;
        }

        private readonly Action _onTimeSetsChanged;

	    public (uint MinDriverVersion, uint MinEditorVersion, uint DowngradeWarningVersion) GetOpcodeMinimumCompatibleVersions()
	    {
		    // Each value is the highest requirement among the opcodes currently in the list.
		    uint driverVersion = _opcodes.ReferencedMinDriverVersions.MaxOrDefault();
		    uint editorVersion = _opcodes.ReferencedMinEditorVersions.MaxOrDefault();
		    uint downgradeWarningVersion = _opcodes.ReferencedDowngradeWarningOnSaveVersions.MaxOrDefault();
            return (driverVersion, editorVersion, downgradeWarningVersion);
		}

		// not safe for clients to hold on to these objects
		private long _nextTimeSetKey = 1;
		/// <summary>
		/// Both maps hold the same TimeSetReference objects, by name and by key, and are always
		/// updated together. Keys start at 1 because 0 in _timeSetKeys means no time set.
		/// </summary>
		private readonly Dictionary<string, TimeSetReference> _timeSetReferences = new Dictionary<string, TimeSetReference>();
		private readonly Dictionary<long, TimeSetReference> _timeSetReferencesByKey = new Dictionary<long, TimeSetReference>();

		private long _nextVectorKey = 1;
		private readonly AutoCompressedList<long> _timeSetKeys = new AutoCompressedList<long>();
		private readonly AutoCompressedList<long> _vectorKeys = new AutoCompressedList<long>();
		private readonly AutoCompressedStringList _comments = new AutoCompressedStringList();
		private readonly PatternCommandList _opcodes = new PatternCommandList();

		// The key returned is used to choose highlighting colors, in no circumstances
		// should it end up in the serialized output, it is only for UI consumption
		public long GetVectorKey(int index)
		{
			return _vectorKeys[index];
		}

		public TimeSetReference GetTimeSetReference(int index)
		{
			if (_timeSetKeys[index] != 0)
			{
				return _timeSetReferencesByKey[_timeSetKeys[index]];
			}
			return null;
		}

		private void ClearTimeSetReference(int index)
		{
			if (_timeSetKeys[index] != 0)
			{
				TimeSetReference reference = _timeSetReferencesByKey[_timeSetKeys[index]];
				// RefCount is the number of vectors using the reference. When it reaches zero the
				// name leaves both maps and listeners are told the set of names changed.
				reference.RefCount--;
				if (reference.RefCount == 0)
				{
					_timeSetReferences.Remove(reference.Name);
					_timeSetReferencesByKey.Remove(reference.Key);
					_onTimeSetsChanged?.Invoke();
				}

				_timeSetKeys[index] = 0;
			}
		}

        /// <summary>
        /// A time set name of "-" can be used to clear an existing time set.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="timeSetName"></param>
		public void SetTimeSet(int index, string timeSetName)
		{
            if (timeSetName != DashTimeSetName)
            {
                TimeSetReference reference;
                if (!_timeSetReferences.TryGetValue(timeSetName, out reference))
                {
                    // Only names not yet known are validated.
                    PatternDefinition.ValidateIdentifier(timeSetName);
                    reference = new TimeSetReference(timeSetName, _nextTimeSetKey++);
                    _timeSetReferences.Add(timeSetName, reference);
                    _timeSetReferencesByKey.Add(reference.Key, reference);
                    _onTimeSetsChanged?.Invoke();
                }

                // Increment before releasing the old reference. Reassigning a vector its current
                // name then goes 1→2→1 instead of dropping to 0 and removing the reference whose
                // key is about to be stored.
                reference.RefCount++;

                ClearTimeSetReference(index);

                _timeSetKeys[index] = reference.Key;
            }
            else
            {
                ClearTimeSetReference(index);
            }
		}

		public IEnumerable<string> TimeSets
		{
			get { return _timeSetReferences.Keys; }
		}

        /// <summary>
        /// Gets the comment of one edge X column of a vector.
        /// </summary>
        /// <param name="vectorIndex"></param>
        /// <param name="edgeXIndex"></param>
        /// <returns>The comment contents.</returns>
		public string GetComment(int vectorIndex, int edgeXIndex)
		{
            if (vectorIndex < 0 || vectorIndex >= Count)
                throw new ArgumentOutOfRangeException(nameof(vectorIndex));
            if (edgeXIndex < 0 || edgeXIndex >= VectorPinData.MaxEdgeX)
                throw new ArgumentOutOfRangeException(nameof(edgeXIndex));

            int commentIndex = GetCommentIndex(vectorIndex, edgeXIndex);
			return _comments[commentIndex];
		}

        public IList<string> GetVectorComments(int vectorIndex)
        {
            IList<string> result = new List<string>();
            for (int edgeXIndex = 0; edgeXIndex < VectorPinData.MaxEdgeX; ++edgeXIndex)
            {
                result.Add(GetComment(vectorIndex, edgeXIndex));
            }
            return result;
        }

        /// <summary>
        /// Sets the comment for one column.
        /// Iterate over multiple setcomment calls for multiple columns.
        /// </summary>
        /// <param name="vectorIndex"></param>
        /// <param name="edgeXIndex"></param>
        /// <param name="comment"></param>
		public void SetComment(int vectorIndex, int edgeXIndex, string comment)
		{
            if (vectorIndex < 0 || vectorIndex >= Count)
                throw new ArgumentOutOfRangeException(nameof(vectorIndex));
            if (edgeXIndex < 0 || edgeXIndex >= VectorPinData.MaxEdgeX)
                throw new ArgumentOutOfRangeException(nameof(edgeXIndex));

            int commentIndex = GetCommentIndex(vectorIndex, edgeXIndex);
			_comments[commentIndex] = comment;
		}

        public void SetComment(int vectorIndex, IList<string> comments)
        {
            // The count is only asserted. Extra entries are ignored.
            Log.Assert(0, comments.Count == VectorPinData.MaxEdgeX, "Wrong number of comments.");
            for (int indexOfEdgeX = 0; indexOfEdgeX < VectorPinData.MaxEdgeX; ++indexOfEdgeX)
            {
                SetComment(vectorIndex, indexOfEdgeX, comments[indexOfEdgeX]);
            }
        }

		public IOpcode GetCommand(int vectorIndex)
		{
			return _opcodes.GetAt(vectorIndex);
		}

		public void SetCommand(int vectorIndex, IOpcode command)
		{
			_opcodes.SetAt(vectorIndex, command);
		}

		// Cheaper getter and setter for performance and memory conscious modification
		// of vector data.
		public uint GetCommandAsBits(int vectorIndex, out string target, out OpcodeTargetReferenceType targetReferenceType)
		{
			return _opcodes.GetAsBits(vectorIndex, out target, out targetReferenceType);
		}

		public void SetCommandAsBits(int vectorIndex, uint opcodeBits, string target, OpcodeTargetReferenceType targetReferenceType)
		{
			_opcodes.SetAsBits(vectorIndex, opcodeBits, target, targetReferenceType);
		}
        
	    public IEnumerable<string> ReferencedLabels { get { return _opcodes.ReferencedLabels; } }

        public IEnumerable<string> ReferencedSourceWaveforms { get { return _opcodes.ReferencedSourceWaveforms; } }

        public IEnumerable<string> ReferencedCaptureWaveforms { get { return _opcodes.ReferencedCaptureWaveforms; } }

	    public int Count
	    {
		    get { return _vectorKeys.Count; }
	    }

	    public void Add()
	    {
		    _timeSetKeys.Add(0);
		    // Vector keys only grow, from 1. Apart from InsertWithExistingVectorKey, a key is not
		    // handed out again until Clear.
		    _vectorKeys.Add(_nextVectorKey++);
		    for (int i = 0; i < VectorPinData.MaxEdgeX; i++)
		    {
				_comments.Add(null);
		    }
		    _opcodes.Add();
	    }

	    public void Insert(int vectorIndex)
	    {
		    InsertRange(vectorIndex, 1);
	    }

        private static IEnumerable<long> LongRange(long start, long count)
        {
            for (long i = 0; i < count; ++i)
                yield return start + i;
        }

        public void InsertRange(int vectorIndex, int count)
        {
            if (vectorIndex < 0 || vectorIndex > Count)
                throw new ArgumentOutOfRangeException(nameof(vectorIndex));
            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count));

            if (count == 0)
                return;

            // The comments of vector v sit at MaxEdgeX*v through MaxEdgeX*v+MaxEdgeX-1. Inserting
            // at vector 2 therefore adds slots starting at 2*MaxEdgeX and shifts every later
            // vector's comments.
            if (count == 1)
            {
                _timeSetKeys.Insert(vectorIndex, 0);
                _vectorKeys.Insert(vectorIndex, _nextVectorKey++);
                for (int i = 0; i < VectorPinData.MaxEdgeX; i++)
                {
                    int index = GetCommentIndex(vectorIndex, i);
                    _comments.Insert(index, null);
                }
                _opcodes.Insert(vectorIndex);
            }
            else
            {
                _timeSetKeys.InsertRepeatedValue(vectorIndex, 0, count);
                // New keys run from _nextVectorKey to _nextVectorKey+count-1. Example: next 10,
                // count 3 gives keys 10, 11, 12 and next becomes 13.
                _vectorKeys.InsertRange(vectorIndex, LongRange(_nextVectorKey, count), count);
                _nextVectorKey += count;

                int index = GetCommentIndex(vectorIndex, 0);
                _comments.InsertRepeatedValue(index, null, VectorPinData.MaxEdgeX * count);
                _opcodes.InsertRange(vectorIndex, count);
            }
        }

	    /// <summary>
	    /// The given key is used as is, so a caller can give a vector back an earlier highlighting
	    /// key.
	    /// </summary>
	    public void InsertWithExistingVectorKey(int vectorIndex, long vectorKey)
	    {
		    if (vectorIndex < 0 || vectorIndex > Count)
		    {
			    throw new ArgumentOutOfRangeException("vectorIndex");
		    }
		    _timeSetKeys.Insert(vectorIndex, 0);
		    _vectorKeys.Insert(vectorIndex, vectorKey);
		    for (int i = 0; i < VectorPinData.MaxEdgeX; i++)
		    {
			    int index = GetCommentIndex(vectorIndex, i);
			    _comments.Insert(index, null);
		    }
		    _opcodes.Insert(vectorIndex);
	    }

		public void Clear()
		{
			// Listeners are notified only if there were references to drop.
			bool timeSetChanged = _timeSetReferences.Any();
			_timeSetReferences.Clear();
			_timeSetReferencesByKey.Clear();
			_nextTimeSetKey = 1;
			if (timeSetChanged)
			{
				_onTimeSetsChanged?.Invoke();
			}

            _timeSetKeys.Clear();
		    _vectorKeys.Clear();
		    _comments.Clear();
		    _nextVectorKey = 1;
		    _opcodes.Clear();
		}

		public void RemoveAt(int vectorIndex)
		{
			RemoveRange(vectorIndex, 1);
		}

		public void RemoveRange(int vectorIndex, int count)
		{
            if (vectorIndex < 0)
                throw new ArgumentOutOfRangeException(nameof(vectorIndex));
            if (count < 0)
                throw new ArgumentOutOfRangeException(nameof(count));
            // This also rejects vectorIndex beyond Count, since Count - vectorIndex is then
            // negative. Example: Count 5, index 3, count 3 fails.
            if (Count - vectorIndex < count)
                throw new ArgumentException();

            if (count == 0)
                return;

            // References are released before the key slots are removed, because
            // ClearTimeSetReference reads _timeSetKeys.
            for (int i = 0; i < count; i++)
		    {
			    ClearTimeSetReference(vectorIndex + i);
		    }

		    _timeSetKeys.RemoveRange(vectorIndex, count);
		    _vectorKeys.RemoveRange(vectorIndex, count);
            int commentIndex = GetCommentIndex(vectorIndex, 0);
		    _comments.RemoveRange(commentIndex, VectorPinData.MaxEdgeX * count);
		    _opcodes.RemoveRange(vectorIndex, count);
		}

        public const string DashTimeSetName = "-";

        private int GetCommentIndex(int vectorIndex, int edgeXIndex)
        {
            return VectorPinData.MaxEdgeX * vectorIndex + edgeXIndex;
        }

        /// <summary>
        /// This method is used when truncating comments when the display edge multiplier is decreased. It returns the 
        /// truncated rows of comments for the vector at vectorIndex.
        /// </summary>
        /// <remarks>
        /// The truncated comments are always for edge Xs. Please note that the _comments member is AutoCompressedStringList.
        /// </remarks>
        /// <param name="vectorIndex">The index whose comments are to be truncated.</param>
        /// <param name="newDisplayEdgeMultiplier">The new display edge multiplier i.e., how many edgeXs to show.</param>
        /// <param name="oldDisplayEdgeMultiplier">The old display edge multiplier.</param>
        /// <returns>The truncated comment rows.</returns>
        public string[] TruncateCommentsForNewDisplayEdgeMultiplier(int vectorIndex, int newDisplayEdgeMultiplier, int oldDisplayEdgeMultiplier)
        {
            // Only a decrease truncates; otherwise nothing is returned or changed.
            if (newDisplayEdgeMultiplier >= oldDisplayEdgeMultiplier)
            {
                return new string[] { };
            }

            // Example: old 4, new 2 returns the comments of edge X 2 and 3 and sets them to null.
            // Both multipliers must stay within MaxEdgeX, or SetComment throws.
            var truncatedComments = new string[oldDisplayEdgeMultiplier - newDisplayEdgeMultiplier];
            for (int edgeXIndex = newDisplayEdgeMultiplier; edgeXIndex < oldDisplayEdgeMultiplier; ++edgeXIndex)
            {
                truncatedComments[edgeXIndex - newDisplayEdgeMultiplier] = GetComment(vectorIndex, edgeXIndex);
                SetComment(vectorIndex, edgeXIndex, null);
            }

            return truncatedComments;
        }

        /// <summary>
        /// This method will restore the truncated comments after an undo.
        /// </summary>
        /// <remarks>
        /// The assumption is that the the pre-undo setup (old) was newDisplayEdgeMultiplier, and the post-undo setup (new) is
        /// truncatedComments.Length + newDisplayEdgeMultiplier. The truncated comments that are restored always correspond to 
        /// edge Xs. Please note that the _comments member is AutoCompressedStringList.
        /// </remarks>
        /// <param name="vectorIndex">The index whose comments are to be restored.</param>
        /// <param name="newDisplayEdgeMultiplier">The new display edge multiplier i.e., how many edgeXs to show.</param>
        /// <param name="truncatedComments">The truncated comments array.</param>
        public void UntruncateCommentsForUndoNewDisplayEdgeMultiplier(int vectorIndex, int newDisplayEdgeMultiplier, string[] truncatedComments)
        {
            // Reverses the truncation: truncatedComments[i] goes back to edge X
            // newDisplayEdgeMultiplier + i.
            for (int i = 0; i < truncatedComments.Length; ++i)
            {
                int edgeXIndex = newDisplayEdgeMultiplier + i;
                SetComment(vectorIndex, edgeXIndex, truncatedComments[i]);
            }
        }


    }
}
