// Stand-in for the host's root helpers (NationalInstruments.FlagsObject<T>): a class-based set of flags with a shared None value.
using System;
using System.Reflection;

namespace NationalInstruments
{
    /// <summary>
    /// Base of flag classes: each instance holds a bit set; <see cref="None"/> holds no bit.
    /// </summary>
    public abstract class FlagsObject<T>
        where T : FlagsObject<T>
    {
        /// <summary>
        /// The value without any flag.
        /// </summary>
        public static readonly T None = Create(0);

        /// <summary>
        /// Initializes a flag value with the given bits.
        /// </summary>
        protected FlagsObject(long bits)
        {
            Bits = bits;
        }

        /// <summary>
        /// Gets the bits of this value.
        /// </summary>
        public long Bits { get; }

        private static T Create(long bits)
        {
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { bits }, null);
        }
    }
}
