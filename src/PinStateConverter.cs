namespace NationalInstruments.PatternBasedDigital.Model
{
    using System;
    using System.Globalization;
    using System.Numerics;
    using System.Text;

    /// <summary>
    /// Provides Methods to Convert between the different types of States
    /// </summary>
    public static partial class PinStateConverter
    {        
        /// <summary>
        /// Indicate whether or not to allow private pin states. By default, private pin states are not allowed.
        /// </summary>
        public static bool AllowPrivatePinStates = false;

        /// <summary>
        /// Command Line argument for whether or not to allow private pin states
        /// </summary>
        public const string AllowPrivatePinStatesCommandLineArg = "allowprivatepinstates";

        /// <summary>
        /// Converts the given <see cref="PinState"/> to the matching <see cref="char"/> representation.
        /// </summary>
        /// <param name="pinState">The <see cref="PinState"/> value to convert.</param>
        /// <returns>The corresponding string that represents the <paramref name="pinState"/>.</returns>
        public static char PinStateToChar(PinState pinState)
        {
            // R, S, J and K take the first letter of their enum names, which is the letter itself.
            // The two masked states and any undefined value fall to the default and throw.
            switch (pinState)
            {
                case PinState.PreviousValue: return '-';
                case PinState._0: return '0';
                case PinState._1: return '1';
                case PinState.D: return 'D';
                case PinState.X: return 'X';
                case PinState.L: return 'L';
                case PinState.H: return 'H';
                case PinState.M: return 'M';
                case PinState.V: return 'V';
                case PinState.E: return 'E';
                case PinState.R: return PinState.R.ToString()[0];
                case PinState.S: return PinState.S.ToString()[0];
                case PinState.J: return PinState.J.ToString()[0];
                case PinState.K: return PinState.K.ToString()[0];
                case PinState.Unused: return '_';
                case PinState.Unknown: return '*';
                default: throw new ArgumentOutOfRangeException("pinState");
            }
        }

        /// <summary>
        /// Converts the given <see cref="PinState"/> to the matching <see cref="string"/> representation.
        /// </summary>
        /// <param name="pinState">The <see cref="PinState"/> value to convert.</param>
        /// <param name="useEmptyStringForUnused">Indicate whether or not to return an empty string for <see cref="PinState.Unused" /></param>
        /// <returns>
        /// The corresponding string that represents the <paramref name="pinState"/>. If <paramref name="useEmptyStringForUnused"/> is true and the <paramref name="pinState"/>
        /// passed in is <see cref="PinState.Unused"/>, an empty string will be returned. Else, an underscore "_" will be returned.
        /// </returns>
        public static string PinStateToString(PinState pinState, bool useEmptyStringForUnused=true)
        {
            // With the flag false, Unused gives "_". Any state PinStateToChar rejects still
            // throws.
            if (useEmptyStringForUnused && pinState == PinState.Unused)
            {
                return string.Empty;
            }

            // Concatenating with the empty string turns the char into a one-character string.
            return string.Empty + PinStateToChar(pinState);
        }

        /// <summary>
        /// Converts the given <see cref="char"/> to the matching <see cref="PinState"/> representation.
        /// </summary>
        /// <param name="value">The <see cref="char"/> to convert.</param>
        /// <param name="allowLowercase">Whether the lower-case version of a <see cref="PinState"/> (e.g. 'l' for <see cref="PinState.L"/>) should be considered valid.</param>
        /// <param name="convertedValue">Holds the converted value if the input was valid; otherwise holds <see cref="PinState.X"/></param>
        /// <returns>Indicates whether the given <see cref="char"/> was converted successfully or not.</returns>
        public static bool TryGetPinState(char value, bool allowLowercase, out PinState convertedValue)
        {
            // Set for the private letters R, S, J and K. These are accepted only while
            // AllowPrivatePinStates is true.
            bool isSpecialState = false;

            // '*' is not matched, so the Unknown symbol from PinStateToChar does not parse back.
            // The masked states have no symbol to parse.
            switch (value)
            {
                case '-':
                    convertedValue = PinState.PreviousValue;
                    break;
                case '0':
                    convertedValue = PinState._0;
                    break;
                case '1':
                    convertedValue = PinState._1;
                    break;
                case 'D':
                case 'd':
                    convertedValue = PinState.D;
                    break;
                case 'X':
                case 'x':
                    convertedValue = PinState.X;
                    break;
                case 'L':
                case 'l':
                    convertedValue = PinState.L;
                    break;
                case 'H':
                case 'h':
                    convertedValue = PinState.H;
                    break;
                case 'M':
                case 'm':
                    convertedValue = PinState.M;
                    break;
                case 'V':
                case 'v':
                    convertedValue = PinState.V;
                    break;
                case 'E':
                case 'e':
                    convertedValue = PinState.E;
                    break;
                case 'R':
                case 'r':
                    convertedValue = PinState.R;
                    isSpecialState = true;
                    break;
                case 'S':
                case 's':
                    convertedValue = PinState.S;
                    isSpecialState = true;
                    break;
                case 'J':
                case 'j':
                    convertedValue = PinState.J;
                    isSpecialState = true;
                    break;
                case 'K':
                case 'k':
                    convertedValue = PinState.K;
                    isSpecialState = true;
                    break;
                case '_':
                    convertedValue = PinState.Unused;
                    break;
                default:
                    // Only unrecognized characters get X. A recognized letter that is rejected for
                    // case or privacy still leaves its matched state in convertedValue, so callers
                    // must go by the return value.
                    convertedValue = PinState.X;
                    return false;
            }

            // The range test catches ASCII lowercase only, so '-', '0', '1', '_' and uppercase
            // letters always pass it. The private check reads a static field, so it applies
            // process-wide. Example: 'r' with allowLowercase true succeeds only if
            // AllowPrivatePinStates is true.
            return (allowLowercase || value < 'a' || value > 'z') && (!isSpecialState || AllowPrivatePinStates);
        }

        /// <summary>
        /// Returns whether or not the given char is a valid pin state.
        /// </summary>
        /// <param name="value">Value to test for the validity of being a valid pin state.</param>
        /// <param name="allowLowercase">If true, lower case versions of the PinStates are also allowed. By default, they are not.</param>
        /// <returns>Whether or not the given char is a valid pin state.</returns>
        public static bool IsValidPinState(char value, bool allowLowercase)
        {
            PinState pinState;
            return TryGetPinState(value, allowLowercase, out pinState);
        }

        /// <summary>
        /// Converts the given <see cref="string"/> to the matching <see cref="PinState"/> representation.
        /// </summary>
        /// <exception cref="ModelInputValidationException">
        /// Thrown if the given <paramref name="value"/> isn't a valid <see cref="PinState"/> string representation.
        /// </exception>
        /// <param name="value">The <see cref="string"/> to convert. Only strings containing 1 character are valid.</param>
        /// <returns>The corresponding <see cref="PinState"/> for the given <paramref name="value"/>.</returns>
        public static PinState StringToPinState(string value)
        {
            // Null and strings of any length other than one are rejected here. Lowercase letters
            // are then accepted, because CharToPinState allows them.
            if (value == null || value.Length != 1)
            {
                throw new ModelInputValidationException(string.Format(CultureInfo.InvariantCulture, Properties.ErrorStrings.InvalidPinStateSymbol, value));
            }

            return CharToPinState(value[0]);
        }

        /// <summary>
        /// Converts the given <see cref="char"/> to the matching <see cref="PinState"/> representation.
        /// </summary>
        /// <exception cref="ModelInputValidationException">
        /// Thrown if the given charis invalid.
        /// </exception>
        /// <param name="value">The <see cref="char"/> to convert.</param>
        /// <returns>The corresponding <see cref="PinState"/> for the given value.</returns>
        public static PinState CharToPinState(char value)
        {
            PinState convertedValue;
            // Lowercase is always accepted here. Private letters still depend on
            // AllowPrivatePinStates.
            if (!TryGetPinState(value, true, out convertedValue))
            {
                throw new ModelInputValidationException(string.Format(CultureInfo.InvariantCulture, Properties.ErrorStrings.InvalidPinStateSymbol, value));
            }

            return convertedValue;
        }

        /// <summary>
        /// Converts the given array of <see cref="PinState"/>s to the matching brace-nested <see cref="string"/> representation.
        /// </summary>
        /// <param name="format">The format to use when converting. Relevant to Binary which encompasses Ranges, Hexadecimal, and Decimal.</param>
        /// <param name="pinStates">The <see cref="PinState"/>s to convert to strings.</param>
        /// <param name="useEmptyStringForAllUnused">
        /// If true and all of the PinStates given are PinState.Unused, an empty string will be returned.
        /// </param>
        /// <returns>The corresponding string that that represents all of the given <paramref name="pinStates"/>.</returns>
        public static string PinStatesToString(PinGroupFormat format, PinState[] pinStates, bool useEmptyStringForAllUnused=true)
        {
            bool numberRepresentationUsed;

            return PinStatesToString(format, pinStates, out numberRepresentationUsed, useEmptyStringForAllUnused);
        }

        /// <summary>
        /// Converts the given array of <see cref="PinState"/>s to the matching brace-nested <see cref="string"/> representation.
        /// </summary>
        /// <param name="format">The format to use when converting. Relevant to Binary which encompasses Ranges, Hexadecimal, and Decimal.</param>
        /// <param name="pinStates">The <see cref="PinState"/>s to convert to strings.</param>
        /// <param name="usedNonBinaryFormat">Whether or not a different syntax was used to represent the pin state, such as the pin group syntax.</param>
        /// <param name="useEmptyStringForAllUnused">
        /// If true and all of the PinStates given are PinState.Unused, an empty string will be returned.
        /// </param>
        /// <returns>The corresponding string that that represents all of the given <paramref name="pinStates"/>.</returns>
        public static string PinStatesToString(PinGroupFormat format, PinState[] pinStates, out bool usedNonBinaryFormat, bool useEmptyStringForAllUnused = true)
        {
            // Starts true, so the "-" and all-Unused early returns leave it true. Only the per-pin
            // symbol path sets it false.
            usedNonBinaryFormat = true;

            var pinCount = pinStates.Length;

            // Both flags start false for an empty array, so it skips the shortcuts. With Binary it
            // yields an empty string; with the other formats it yields ".c0".
            bool isAllPrevious = pinCount > 0;
            bool isAllUnused = pinCount > 0;
            // Stops as soon as neither flag can still hold.
            for (int pinIdx = 0; pinIdx < pinCount && (isAllPrevious || isAllUnused); pinIdx++)
            {
                isAllPrevious &= pinStates[pinIdx] == PinState.PreviousValue;
                isAllUnused &= pinStates[pinIdx] == PinState.Unused;
            }

            if (isAllPrevious)
            {
                // An array of only PreviousValue collapses to a single "-", whatever its length
                // and format.
                return "-";
            }

            if (isAllUnused)
            {
                if (!useEmptyStringForAllUnused)
                {
                    // Example: three Unused pins give "___".
                    return new string(PinStateToChar(PinState.Unused), pinCount);
                }

                return string.Empty;
            }

            StringBuilder stringBuilder = new StringBuilder();

            bool usePinGroupSyntax = false;
            // Pin group syntax needs every pin to be 0 or 1 (drive, written ".d") or every pin to
            // be L or H (compare, written ".c"). A mix, or any other state, falls back to one
            // symbol per pin.
            if (format != PinGroupFormat.Binary)
            {
                bool hasDefault = false;
                bool canUsePinGroupSyntax = true;

                // One bit per pin, rounded up to whole bytes: 9 pins need 2 bytes.
                int totalBytes = pinCount / 8;
                if (pinCount % 8 != 0)
                {
                    totalBytes++;
                }
                // The extra top byte stays zero. BigInteger reads the array as little-endian two's
                // complement, so this keeps the sign bit clear. Example: eight 1 pins give {0xFF,
                // 0x00}, read as 255; without the extra byte they would read as -1.
                var byteArray = new byte[totalBytes + 1];

                for (int pinIdx = 0; pinIdx < pinCount && canUsePinGroupSyntax; pinIdx++)
                {
                    var pinState = pinStates[pinIdx];

                    // Relies on 0 and 1 being the only enum values at or below _1.
                    if (pinState > PinState._1)
                    {
                        if (pinState == PinState.L || pinState == PinState.H)
                        {                
                            // The first pin decides whether the group is drive (hasDefault) or
                            // compare, and every later pin must match it.
                            if (pinIdx == 0)
                            {
                                hasDefault = false;
                            }
                            else if (hasDefault)
                            {
                                canUsePinGroupSyntax = false;
                            }
                        }
                        else
                        {
                            canUsePinGroupSyntax = false;
                        }
                    }
                    else
                    {
                        if (pinIdx == 0)
                        {
                            hasDefault = true;
                        }
                        else if (!hasDefault)
                        {
                            canUsePinGroupSyntax = false;
                        }
                    }

                    // Pin 0 is the most significant bit. Example: pins 1,0,1 set bits 2 and 0,
                    // giving 5 and the text ".d5". Pins H,L,L,H give 9 and ".c9".
                    if (pinState == PinState.H || pinState == PinState._1)
                    {
                        int bitIdx = pinCount - pinIdx - 1;
                        int byteIdx = bitIdx / 8;
                        int bitOffset = bitIdx % 8;
                        byte valueBit = (byte)(1 << bitOffset);

                        byteArray[byteIdx] |= valueBit;
                    }
                }

                if (canUsePinGroupSyntax)
                {
                    if (hasDefault)
                    {
                        stringBuilder.Append(".d");
                    }
                    else
                    {
                        stringBuilder.Append(".c");
                    }

                    // "R" gives the plain decimal digits of a BigInteger.
                    var convertTo = "R";
                    if (format == PinGroupFormat.Hexadecimal)
                    {
                        convertTo = "X";
                    }

                    var bigNum = new BigInteger(byteArray);
                    var hexStr = bigNum.ToString(convertTo, CultureInfo.InvariantCulture);
                    // BigInteger's "X" format adds a leading 0 when the top hex digit is 8 or
                    // above, to mark the value positive. Example: 255 gives "0FF", which is
                    // trimmed to "FF". A lone "0" is kept.
                    if (format == PinGroupFormat.Hexadecimal && hexStr.Length > 1 && hexStr[0] == '0')
                    {
                        hexStr = hexStr.Substring(1);
                    }
                    stringBuilder.Append(hexStr);

                    usePinGroupSyntax = true;
                }
            }

            if (!usePinGroupSyntax)
            {
                // Fallback: one symbol per pin in array order. PinStateToChar throws here for the
                // masked states.
                for (int pinIdx = 0; pinIdx < pinCount; pinIdx++)
                {
                    stringBuilder.Append(PinStateToChar(pinStates[pinIdx]));
                }

                usedNonBinaryFormat = false;
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Inverts the given <see cref="PinState"/>. For logic instructions (JAM, DCALT) only.
        /// </summary>
        /// <param name="pinState">State of the pin to invert.</param>
        /// <returns>The compliment of a PinState as intended for logic instructions (JAM, DCALT)</returns>
        public static PinState InvertPinStateLogic(PinState pinState)
        {
            // Swaps only the logic values 0/1 and L/H. Every other state, D and E included, comes
            // back unchanged.
            switch (pinState)
            {
                case PinState._0:
                    return PinState._1;
                case PinState._1:
                    return PinState._0;
                case PinState.H:
                    return PinState.L;
                case PinState.L:
                    return PinState.H;
                default:
                    return pinState;
            }
        }

        /// <summary>
        /// Inverts the given <see cref="PinState"/>. For drive/compare instructions only.
        /// </summary>
        /// <param name="pinState">State of the pin to invert.</param>
        /// <returns>The compliment of a PinState as intended for drive/compare instructions</returns>
        public static PinState InvertPinStateDriveCompare(PinState pinState)
        {
            // Swaps the drive and compare forms of the same level: 0 and L, 1 and H, D and E.
            // Applying it twice gives back the original state. Other states are unchanged.
            switch (pinState)
            {
                case PinState._0:
                    return PinState.L;
                case PinState._1:
                    return PinState.H;
                case PinState.H:
                    return PinState._1;
                case PinState.L:
                    return PinState._0;
                case PinState.D:
                    return PinState.E;
                case PinState.E:
                    return PinState.D;
                default:
                    return pinState;
            }
        }

        /// <summary>
        /// Maps a combinable <see cref="PinState"/> to its equivalent <see cref="DigitalState"/>
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the input <see cref="PinState"/> is not in the combinable range</exception>
        /// <param name="pinState">Combinable <see cref="PinState"/> to map</param>
        /// <returns>Mapped <see cref="DigitalState"/></returns>
        public static DigitalState GetCompareStateEquivalent(PinState pinState)
        {
            DigitalState compareState;
            // X counts here and maps to CompareDoNotCare, so only states that are neither compares
            // nor X throw.
            if (!IsComparePinState(pinState, true, out compareState))
            {
                throw new ArgumentOutOfRangeException("pinState");
            }

            return compareState;
        }

        /// <summary>
        /// Determines if the input pin state corresponds to a compare digital state.
        /// If "includeX" is true, <see cref="PinState.X"/> will also return true.
        /// </summary>
        /// <param name="pinState">Combinable <see cref="PinState"/>.</param>
        /// <param name="includeX">Flag to indicate whether to consider <see cref="PinState.X"/> as a compare pin state.</param>
        /// <returns>True if the input pin state corresponds to a compare digital state; otherwise false.</returns>
         public static bool IsComparePinState(PinState pinState, bool includeX)
        {
            DigitalState compareState;
            return IsComparePinState(pinState, includeX, out compareState);
        }

        /// <summary>
        /// Maps a drivable <see cref="PinState"/> to its equivalent <see cref="DigitalState"/>
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">Thrown if the input <see cref="PinState"/> is not in the drivable range</exception>
        /// <param name="pinState">Drivable <see cref="PinState"/> to map</param>
        /// <returns>Mapped <see cref="DigitalState"/></returns>
        public static DigitalState GetDriveStateEquivalent(PinState pinState)
        {
            DigitalState driveState;
            // X maps to DriveOff. D, PreviousValue and the other non-drive states throw.
            if (!IsDrivePinState(pinState, out driveState))
            {
                throw new ArgumentOutOfRangeException("pinState");
            }

            return driveState;
        }

        /// <summary>
        /// Determines if the input pin state corresponds to a drive digital state.
        /// </summary>
        /// <param name="pinState">Combinable <see cref="PinState"/>.</param>
        /// <returns>True if the input pin state corresponds to a drive digital state; otherwise false.</returns>
        public static bool IsDrivePinState(PinState pinState)
        {
            DigitalState driveState;
            return IsDrivePinState(pinState, out driveState);
        }
    }
}
