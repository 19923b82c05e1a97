// Stand-in for the host's logging message ids (NationalInstruments.Core.CommonMessage).
namespace NationalInstruments.Core
{
    /// <summary>
    /// Message ids shared by all callers of <see cref="Log"/>.
    /// </summary>
    public static class CommonMessage
    {
        /// <summary>
        /// Id of a general assertion.
        /// </summary>
        public const uint Assert = 0u;
    }
}
