namespace NationalInstruments.PatternBasedDigital.Model
{
    /// <summary>
    /// The state of one pin on one edge of a vector. The value is also the 4-bit code of the state in binary pattern files.
    /// </summary>
    public enum PinState : byte
    {
        /// <summary>
        /// Drive a logic low ('0').
        /// </summary>
        _0 = 0,

        /// <summary>
        /// Another name for <see cref="_0"/>.
        /// </summary>
        Zero = _0,

        /// <summary>
        /// Another name for <see cref="_0"/>.
        /// </summary>
        Low = _0,

        /// <summary>
        /// Drive a logic high ('1').
        /// </summary>
        _1 = 1,

        /// <summary>
        /// Another name for <see cref="_1"/>.
        /// </summary>
        One = _1,

        /// <summary>
        /// Another name for <see cref="_1"/>.
        /// </summary>
        High = _1,

        /// <summary>
        /// Keep the state of the previous vector ('-').
        /// </summary>
        PreviousValue = 2,

        /// <summary>
        /// Another name for <see cref="PreviousValue"/>.
        /// </summary>
        DoNotCare = PreviousValue,

        /// <summary>
        /// Compare for a logic low ('L').
        /// </summary>
        L = 3,

        /// <summary>
        /// Compare for a logic high ('H').
        /// </summary>
        H = 4,

        /// <summary>
        /// Neither drive nor compare ('X').
        /// </summary>
        X = 5,

        /// <summary>
        /// Another name for <see cref="X"/> (high impedance).
        /// </summary>
        Z = X,

        /// <summary>
        /// Compare for a midband value ('M').
        /// </summary>
        M = 6,

        /// <summary>
        /// Compare for a valid logic level, low or high ('V').
        /// </summary>
        V = 7,

        /// <summary>
        /// Drive the data of the source waveform ('D').
        /// </summary>
        D = 8,

        /// <summary>
        /// Compare against the data of the source waveform ('E').
        /// </summary>
        E = 9,

        /// <summary>
        /// Private pin state 'R'.
        /// </summary>
        R = 10,

        /// <summary>
        /// Private pin state 'S'.
        /// </summary>
        S = 11,

        /// <summary>
        /// Private pin state 'J'.
        /// </summary>
        J = 12,

        /// <summary>
        /// Private pin state 'K'.
        /// </summary>
        K = 13,

        /// <summary>
        /// A compare whose pattern value was masked; the previous value applies.
        /// </summary>
        PatternValueMaskedPreviousValue = 14,

        /// <summary>
        /// A compare whose pattern value was masked; the previous value does not apply.
        /// </summary>
        PatternValueMaskedNotPreviousValue = 15,

        /// <summary>
        /// No state: the edge lies past the pin's edge multiplier, or the pin has no data there ('_').
        /// </summary>
        Unused = 254,

        /// <summary>
        /// The state is not known ('*').
        /// </summary>
        Unknown = 255
    }
}
