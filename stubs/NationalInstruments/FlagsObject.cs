// Stand-in for the host's root helpers (NationalInstruments.FlagsObject<T>): the base of flag classes, with a shared None value
// (the values are tokens: the stand-in host combines and reads no flags).
using System;

namespace NationalInstruments
{
    /// <summary>
    /// Base of flag classes: each instance is one flag value; <see cref="None"/> is the value without any flag.
    /// </summary>
    public abstract class FlagsObject<T>
        where T : FlagsObject<T>
    {
        /// <summary>
        /// The value without any flag.
        /// </summary>
        public static readonly T None = (T)Activator.CreateInstance(typeof(T), true);
    }
}
