// Stand-in for the host's logging helper (NationalInstruments.Core.Log): assertions are recorded to the trace and never throw.
using System.Diagnostics;

namespace NationalInstruments.Core
{
    /// <summary>
    /// Assertions of the program's own logic.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Records <paramref name="message"/> under <paramref name="id"/> when <paramref name="condition"/> is false.
        /// </summary>
        public static void Assert(uint id, bool condition, string message)
        {
            if (!condition)
            {
                Trace.WriteLine("Assert " + id + ": " + message);
            }
        }

        /// <summary>
        /// Records <paramref name="message"/> when <paramref name="condition"/> is false.
        /// </summary>
        public static void Assert(bool condition, string message)
        {
            Assert(CommonMessage.Assert, condition, message);
        }

        /// <summary>
        /// Records <paramref name="message"/> under <paramref name="id"/> when <paramref name="value"/> is null.
        /// </summary>
        public static void AssertIsNotNull(uint id, object value, string message)
        {
            Assert(id, value != null, message);
        }
    }
}
