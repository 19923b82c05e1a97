// Stand-in for the host's logging helper (NationalInstruments.Core.Log): assertions are recorded to the trace and never throw.
using System.Diagnostics;

namespace NationalInstruments.Core
{
    public static class Log
    {
        public static void Assert(uint id, bool condition, string message)
        {
            if (!condition)
            {
                Trace.WriteLine("Assert " + id + ": " + message);
            }
        }

        public static void Assert(bool condition, string message)
        {
            Assert(0, condition, message);
        }

        public static void AssertIsNotNull(uint id, object value, string message)
        {
            Assert(id, value != null, message);
        }
    }
}
