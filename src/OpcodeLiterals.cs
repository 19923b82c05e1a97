namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// OpcodeLiterals class that has all the available Opcode Literals including SeqFlags, Events, Register, and Triggers.
    /// </summary>
    public static class OpcodeLiterals
    {
        /// <summary>
        /// The "matched" literal
        /// </summary>
        public const string Matched = "matched";

        /// <summary>
        /// The "failed" literal
        /// </summary>
        public const string Failed = "failed";

        /// <summary>
        /// The prefix of the seqflag literals
        /// </summary>
        public const string SeqFlagPrefix = "seqflag";

        /// <summary>
        /// The prefix of the event literals
        /// </summary>
        public const string EventPrefix = "event";

        /// <summary>
        /// The prefix of the register literals
        /// </summary>
        public const string RegisterPrefix = "reg";

        /// <summary>
        /// The prefix of the trigger literals
        /// </summary>
        public const string TriggerPrefix = "trig";

        /// <summary>
        /// Count and RegisterCount are declared further down, but they are const, so their values
        /// are fixed at compile time and these initializers see 4 and 16. If either became a static
        /// readonly field, it would still be zero here and the table would come out empty.
        /// </summary>
        private static readonly Dictionary<string, ushort> _seqflags = GenerateDict(SeqFlagPrefix, Count);
        private static readonly Dictionary<string, ushort> _events = GenerateDict(EventPrefix, Count);
        /// <summary>
        /// Registers are the only family with sixteen entries, reg0 through reg15. The other three
        /// families have four each.
        /// </summary>
        private static readonly Dictionary<string, ushort> _registers = GenerateDict(RegisterPrefix, RegisterCount);
        private static readonly Dictionary<string, ushort> _triggers = GenerateDict(TriggerPrefix, Count);

        /// <summary>
        /// Gets a display string for the range of literals with the given prefix.
        /// </summary>
        /// <param name="literalPrefix">The literal prefix.</param>
        /// <returns>The display string for the literal range.</returns>
        public static string GetDisplayStringForLiteralRange(string literalPrefix)
        {
            // Only RegisterPrefix selects RegisterCount. Any other string, including an unknown
            // prefix, is shown with Count. For example, "reg" gives "reg0-15" and "trig" gives
            // "trig0-3".
            return string.Format(CultureInfo.InvariantCulture, "{0}0-{1}", literalPrefix, (literalPrefix == RegisterPrefix) ? RegisterCount - 1 : Count - 1);
        }

        private static Dictionary<string, ushort> GenerateDict(string prefix, ushort count)
        {
            // Each key is the prefix followed by the plain invariant-culture decimal index, so
            // "seqflag0" to "seqflag3". Lookups use the default ordinal, case-sensitive comparer,
            // so "Reg0" and "reg01" are not literals.
            var result = new Dictionary<string, ushort>(count);
            for (ushort i = 0; i < count; i++)
            {
                result[prefix + i.ToString(CultureInfo.InvariantCulture)] = i;
            }

            return result;
        }

        // SeqFlag literals

        /// <summary>
        /// Count of the seqflag, event and trigger literals
        /// </summary>
        private const ushort Count = 4;

        /// <summary>
        /// Determines whether the specified value is one of the seqflag literals.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns><c>true</c> if the specified value is one of the seqflag literals; otherwise <c>false</c>.</returns>
        public static bool IsSeqFlagLiteral(string value)
        {
            // A null value makes the dictionary lookup throw ArgumentNullException instead of
            // returning false. The same holds for the other Is and Get methods backed by these
            // tables.
            return _seqflags.ContainsKey(value);
        }

        /// <summary>
        /// Gets the value of the specified SeqFlag literal.
        /// </summary>
        /// <param name="seqFlagLiteral">The SeqFlag literal.</param>
        /// <returns>A value indicating the value of the literal, or <see cref="ushort.MaxValue"/> if the literal was not valid.</returns>
        public static ushort GetSeqFlagValue(string seqFlagLiteral)
        {
            ushort result;
            // ushort.MaxValue never collides with a real value, because every table holds indices
            // below 16.
            return _seqflags.TryGetValue(seqFlagLiteral, out result) ? result : ushort.MaxValue;
        }

        /// <summary>
        /// Gets the SeqFlag literals.
        /// </summary>
        /// <value>The SeqFlag literals.</value>
        public static IEnumerable<string> SeqFlagLiterals
        {
            get
            {
                // This returns the dictionary's own key view, not a copy. Callers cannot add keys
                // through it.
                return _seqflags.Keys;
            }
        }

        /// <summary>
        /// Makes the seqflag literal from a numeric value.
        /// </summary>
        /// <param name="seqFlag">The seqflag value.</param>
        /// <returns>The seqflag literal.</returns>
        public static string MakeSeqFlagLiteral(ushort seqFlag)
        {
            // There is no range check, so any ushort is formatted. MakeSeqFlagLiteral(7) yields
            // "seqflag7", which IsSeqFlagLiteral rejects. Only values below Count round-trip
            // through GetSeqFlagValue.
            return SeqFlagPrefix + Convert.ToString(seqFlag, CultureInfo.InvariantCulture);
        }

        // Event literals

        /// <summary>
        /// Determines whether the specified value is one of the event literals.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns><c>true</c> if the specified value is one of the event literals; otherwise <c>false</c>.</returns>
        public static bool IsEventLiteral(string value)
        {
            return _events.ContainsKey(value);
        }

        /// <summary>
        /// Gets the value of the specified event literal.
        /// </summary>
        /// <param name="eventLiteral">The event literal.</param>
        /// <returns>A value indicating the value of the literal, or <see cref="ushort.MaxValue"/> if the literal was not valid.</returns>
        public static ushort GetEventValue(string eventLiteral)
        {
            ushort result;
            return _events.TryGetValue(eventLiteral, out result) ? result : ushort.MaxValue;
        }

        /// <summary>
        /// Gets the event literals.
        /// </summary>
        /// <value>The event literals.</value>
        public static IEnumerable<string> EventLiterals
        {
            get
            {
                return _events.Keys;
            }
        }

        /// <summary>
        /// Makes the event literal from a numeric value.
        /// </summary>
        /// <param name="eventValue">The event value.</param>
        /// <returns>The event literal.</returns>
        public static string MakeEventLiteral(ushort eventValue)
        {
            return EventPrefix + Convert.ToString(eventValue, CultureInfo.InvariantCulture);
        }

        // Register literals

        /// <summary>
        /// Count of the register literals
        /// </summary>
        private const ushort RegisterCount = 16;

        /// <summary>
        /// Determines whether the specified value is one of the register literals.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns><c>true</c> if the specified value is one of the register literals; otherwise <c>false</c>.</returns>
        public static bool IsRegisterLiteral(string value)
        {
            return _registers.ContainsKey(value);
        }

        /// <summary>
        /// Gets the value of the specified register literal.
        /// </summary>
        /// <param name="registerLiteral">The register literal.</param>
        /// <returns>A value indicating the value of the literal, or <see cref="ushort.MaxValue"/> if the literal was not valid.</returns>
        public static ushort GetRegisterValue(string registerLiteral)
        {
            ushort result;
            return _registers.TryGetValue(registerLiteral, out result) ? result : ushort.MaxValue;
        }

        /// <summary>
        /// Gets the register literals.
        /// </summary>
        /// <value>The register literals.</value>
        public static IEnumerable<string> RegisterLiterals
        {
            get
            {
                return _registers.Keys;
            }
        }

        /// <summary>
        /// Makes the register literal from a numeric value.
        /// </summary>
        /// <param name="register">The register value.</param>
        /// <returns>The register literal.</returns>
        public static string MakeRegisterLiteral(ushort register)
        {
            // Values from 16 upward produce strings such as "reg16", which IsRegisterLiteral
            // rejects.
            return RegisterPrefix + Convert.ToString(register, CultureInfo.InvariantCulture);
        }

        // Trigger literals

        /// <summary>
        /// Determines whether the specified value is one of the trigger literals.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns><c>true</c> if the specified value is one of the trigger literals; otherwise <c>false</c>.</returns>
        public static bool IsTriggerLiteral(string value)
        {
            return _triggers.ContainsKey(value);
        }

        /// <summary>
        /// Gets the value of the specified trigger literal.
        /// </summary>
        /// <param name="triggerLiteral">The trigger literal.</param>
        /// <returns>A value indicating the value of the literal, or <see cref="ushort.MaxValue"/> if the literal was not valid.</returns>
        public static ushort GetTriggerValue(string triggerLiteral)
        {
            ushort result;
            return _triggers.TryGetValue(triggerLiteral, out result) ? result : ushort.MaxValue;
        }

        /// <summary>
        /// Gets the trigger literals.
        /// </summary>
        /// <value>The trigger literals.</value>
        public static IEnumerable<string> TriggerLiterals
        {
            get
            {
                return _triggers.Keys;
            }
        }

        /// <summary>
        /// Makes the trigger literal from a numeric value.
        /// </summary>
        /// <param name="trigger">The trigger value.</param>
        /// <returns>The tigger literal.</returns>
        public static string MakeTriggerLiteral(ushort trigger)
        {
            return TriggerPrefix + Convert.ToString(trigger, CultureInfo.InvariantCulture);
        }

        // Other

        /// <summary>
        /// Determines whether the specified value is the "matched" literal.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns><c>true</c> if the specified value is the "matched" literal; otherwise <c>false</c>.</returns>
        public static bool IsMatchedLiteral(string value)
        {
            return value == Matched;
        }

        /// <summary>
        /// Determines whether the specified value is the "failed" literal.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns><c>true</c> if the specified value is the "failed" literal; otherwise <c>false</c>.</returns>
        public static bool IsFailedLiteral(string value)
        {
            return value == Failed;
        }

        /// <summary>
        /// Determines whether the specified value is a number.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns><c>true</c> if the specified value is a number; otherwise <c>false</c>.</returns>
        public static bool IsNumericLiteral(string value)
        {
            ushort result;
            // NumberStyles.None accepts digits only, with no sign, whitespace, decimal point or
            // hex. "42" passes, while " 42", "+42" and "65536" fail.
            return ushort.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out result);
        }

        /// <summary>
        /// Determines the numeric value of a numerical literal.
        /// </summary>
        /// <param name="numericLiteral">The numeric literal.</param>
        /// <returns>A value indicating the numeric value represented by the literal.</returns>
        public static ushort GetNumericValue(string numericLiteral)
        {
            // Convert.ToUInt16 parses with integer style, which is looser than IsNumericLiteral.
            // It allows surrounding whitespace and a sign, returns 0 for null, and throws
            // FormatException or OverflowException on bad text. Check with IsNumericLiteral first
            // when the two must agree.
            return Convert.ToUInt16(numericLiteral, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Determines whether the specified value is one of the opcode literals.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns><c>true</c> if the specified value is one of the opcode literals; otherwise <c>false</c>.</returns>  
        public static bool IsLiteral(string value)
        {
            // Every family's strings are distinct from every other's, so the order of checks
            // changes no result. It does matter for null: the first three checks return false, and
            // the register lookup then throws.
            return IsMatchedLiteral(value)
                || IsFailedLiteral(value)
                || IsNumericLiteral(value)
                || IsRegisterLiteral(value)
                || IsEventLiteral(value)
                || IsSeqFlagLiteral(value)
                || IsTriggerLiteral(value);
        }
    }
}
