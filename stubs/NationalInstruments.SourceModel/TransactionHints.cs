// Stand-in for the host editor's document framework (NationalInstruments.SourceModel): hints given with an enlisted change.
namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// Hints about an enlisted change; <c>None</c> comes from <see cref="FlagsObject{T}"/>.
    /// </summary>
    public sealed class TransactionHints : FlagsObject<TransactionHints>
    {
        /// <summary>
        /// The change affects the meaning of the document (not only its look).
        /// </summary>
        public static readonly TransactionHints Semantic = new TransactionHints();

        private TransactionHints()
        {
        }
    }
}
