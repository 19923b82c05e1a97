// Stand-in for the host's exceptions (NationalInstruments.Core.LogicException): raised when data breaks a rule of the program's logic.
using System;

namespace NationalInstruments.Core
{
    /// <summary>
    /// An error in the logic of the data being processed.
    /// </summary>
    public class LogicException : Exception
    {
        /// <summary>
        /// Creates the exception with its message.
        /// </summary>
        public LogicException(string message)
            : base(message)
        {
        }
    }
}
