/*
 * Represents one lexer token and classifies its text against TokenKind. The static constructor
 * builds lookup tables once: a display name for every kind, a text-to-kind table, and a
 * description and class type for each opcode kind, read by reflection from enum attributes. Set
 * looks the text up in the text-to-kind table. A hit fixes the token's kind. A miss leaves the
 * token ambiguous, so callers test candidate kinds with Is, which checks the shape of the text
 * (identifier, number, pin states and so on).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using NationalInstruments.Core;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex
{
    public class Token
    {
        /// <summary>
        /// Maps exact, case-sensitive text to a kind for tokens whose text alone decides the kind,
        /// and Set depends on it. Keys are the display names of simple kinds plus every literal of
        /// the seqflag, event, register and trigger ranges.
        /// </summary>
        private static readonly Dictionary<string, TokenKind> _tokenNameToKind;
        /// <summary>
        /// Holds a display name for every TokenKind value; GetTokenName and GetNewOpcodeDelimiter
        /// read it.
        /// </summary>
        private static readonly Dictionary<TokenKind, string> _tokenKindToName;
        /// <summary>
        /// Opcode kind to the value of the static Description property on that opcode's class;
        /// GetAllOpcodeAndOpcodeFlagNameDescriptionPairs reads it.
        /// </summary>
        private static readonly Dictionary<TokenKind, string> OpcodeTokenKindDescriptions;
        private static readonly Dictionary<TokenKind, Type> OpcodeTokenKindToClassType;

        /// <summary>
        /// Null means the text matched nothing in _tokenNameToKind, so the kind can only be tested
        /// by calling Is with a candidate kind.
        /// </summary>
        private TokenKind? _nonAmbiguousTokenKind;

        static Token()
        {
            var tokenKinds = (TokenKind[])Enum.GetValues(typeof(TokenKind));
            _tokenNameToKind = new Dictionary<string, TokenKind>(tokenKinds.Length);
            _tokenKindToName = new Dictionary<TokenKind, string>(tokenKinds.Length);

            foreach (var kind in tokenKinds)
            {
                string tokenName;
                // Kinds whose text varies get a descriptive name for messages. The four
                // literal-range kinds also register each of their literals. Every other kind takes
                // its name from the NameAttribute on its enum field.
                switch (kind)
                {
                    case TokenKind.Identifier:
                        tokenName = "identifier";
                        break;
                    case TokenKind.VersionNumber:
                        tokenName = "version number";
                        break;
                    case TokenKind.DecimalNumber:
                        tokenName = "decimal number";
                        break;
                    case TokenKind.HexadecimalNumber:
                        tokenName = "hexadecimal number";
                        break;
                    case TokenKind.PinStates:
                        tokenName = "pin state symbols";
                        break;
                    case TokenKind.ScanPinStates:
                        tokenName = "scan pin state symbols";
                        break;
                    case TokenKind.EdgeXMarker:
                        tokenName = "edgex marker";
                        break;
                    // Every literal maps to the same kind. Dictionary.Add throws on a duplicate
                    // key, so a collision between literals or names makes the static constructor
                    // fail, and with it every later use of Token.
                    case TokenKind.SeqFlag:
                        tokenName = OpcodeLiterals.GetDisplayStringForLiteralRange("seqflag");
                        foreach (var tokenString in OpcodeLiterals.SeqFlagLiterals)
                        {
                            _tokenNameToKind.Add(tokenString, kind);
                        }
                        break;
                    case TokenKind.Event:
                        tokenName = OpcodeLiterals.GetDisplayStringForLiteralRange("event");
                        foreach (var tokenString in OpcodeLiterals.EventLiterals)
                        {
                            _tokenNameToKind.Add(tokenString, kind);
                        }
                        break;
                    case TokenKind.Register:
                        tokenName = OpcodeLiterals.GetDisplayStringForLiteralRange("reg");
                        foreach (var tokenString in OpcodeLiterals.RegisterLiterals)
                        {
                            _tokenNameToKind.Add(tokenString, kind);
                        }
                        break;
                    case TokenKind.Trigger:
                        tokenName = OpcodeLiterals.GetDisplayStringForLiteralRange("trig");
                        foreach (var tokenString in OpcodeLiterals.TriggerLiterals)
                        {
                            _tokenNameToKind.Add(tokenString, kind);
                        }
                        break;
                    case TokenKind.Comment:
                        tokenName = "comment";
                        break;
                    case TokenKind.Dash:
                        tokenName = "dash (i.e. '-')";
                        break;
                    case TokenKind.Unknown:
                        tokenName = "unknown token";
                        break;
                    case TokenKind.EndOfFile:
                        tokenName = "end of file";
                        break;
                    default:
                        // Requires each enum field reaching this branch to carry a NameAttribute;
                        // otherwise reading Value on the null cast result throws.
                        tokenName = ((NameAttribute)Attribute.GetCustomAttribute(typeof(TokenKind).GetField(Enum.GetName((typeof(TokenKind)), kind)), typeof(NameAttribute))).Value;
                        break;
                }
                _tokenKindToName.Add(kind, tokenName);
                // Only kinds outside the SeqFlag to EndOfFile range have their display name
                // registered as matchable text. Kinds inside that range are recognised through
                // their literals, through Is, or through SetEndOfFile and SetComment.
                if (IsSimpleNonAmbiguousToken(kind))
                {
                    _tokenNameToKind.Add(tokenName, kind);
                }
            }
            OpcodeTokenKindDescriptions = new Dictionary<TokenKind, string>();
            OpcodeTokenKindToClassType = new Dictionary<TokenKind, Type>();
            // Opcode kinds are those declared from OpcodeCall to OpcodeWriteRegister. Each must
            // carry an OpcodeClassTypeAttribute naming a class that exposes a public static
            // Description property.
            var opcodeTokenKinds = tokenKinds.Where(IsTokenKindForOpcode);
            foreach (var kind in opcodeTokenKinds)
            {
                var classType = ((OpcodeClassTypeAttribute) Attribute.GetCustomAttribute(
                    typeof(TokenKind).GetField(Enum.GetName((typeof(TokenKind)), kind)),
                    typeof(OpcodeClassTypeAttribute))).Value;
                var descriptionProperty = classType.GetProperty("Description", BindingFlags.Static | BindingFlags.Public);
                // A missing Description is reported through Log.Assert; the null-conditional below
                // then stores a null description instead of throwing.
                if (descriptionProperty == null)
                {
                    Log.Assert(0, false, String.Format("The class {0} does not contain a static " +
                                                            "Description property. All Opcode classes must contain such a property.", classType.FullName));
                }
                OpcodeTokenKindDescriptions.Add(kind, (string)descriptionProperty?.GetValue(null));
                OpcodeTokenKindToClassType.Add(kind, classType);
            }
        }

        public Token(int line = 0, int col = 0)
        {
            Location.Line = line;
            Location.Column = col;
        }

        public static string GetTokenName(TokenKind kind)
        {
            // Every defined enum value is a key, so only a value cast from an undefined integer
            // throws KeyNotFoundException.
            return _tokenKindToName[kind];
        }

        /// <summary>
        /// Gets the type of the opcode token class given its token kind.
        /// </summary>
        /// <param name="opcodeTokenKind">The opcode token kind.</param>
        /// <returns>The type of the opcode token class whose token kind is opcodeTokenKind./></returns>
        public static Type GetOpcodeTokenClassType(TokenKind opcodeTokenKind)
        {
            // Only opcode kinds are keys; any other kind throws KeyNotFoundException.
            return OpcodeTokenKindToClassType[opcodeTokenKind];
        }

        public static bool IsSimpleNonAmbiguousToken(TokenKind tokenKind)
        {
            // Depends on TokenKind's declaration order: every kind declared from SeqFlag to
            // EndOfFile inclusive counts as not simple, so adding a new kind inside that span
            // changes how it is classified.
            return tokenKind < TokenKind.SeqFlag || tokenKind > TokenKind.EndOfFile;
        }

        private string _value = String.Empty;
        public SourceLocation Location;

        private static bool IsValidIdentifier(string value)
        {
            var isValid = false;
            if (!String.IsNullOrEmpty(value))
            {
                // Accepts only ASCII letters, digits and underscore, so any non-ASCII letter makes
                // the identifier invalid.
                if (value.All(c => 'A' <= c && c <= 'Z' || 'a' <= c && c <= 'z' || '0' <= c && c <= '9' || c == '_'))
                {
                    // The first character must not be a digit: "pin_1" is valid, "1pin" is not.
                    isValid = value[0] < '0' || value[0] > '9';
                }
            }
            return isValid;
        }

        ///<summary>
        /// Tries to parse the value of the token as Version : A Version token is of the form X.Y where both X and Y are Uints.
        ///</summary>
        ///<param name="value">Value/ textual contents of the token.</param>
        ///<param name="major">Major Version</param>
        ///<param name="minor">Minor Version</param>
        ///<returns>Boolean value indicating success.</returns>
        public static bool TryParseVersionToken(string value, out uint major, out uint minor)
        {
            major = 0U;
            minor = 0U;
            // "2.1" gives major 2 and minor 1, while "2", "2.1.0" and "2." fail. NumberStyles.None
            // rejects signs and whitespace, so " 2.1" and "-1.0" fail too. If only the first part
            // parses, major stays set even though the method returns false.
            var components = value.Split('.');
            return components.Length == 2 && UInt32.TryParse(components[0], NumberStyles.None, CultureInfo.InvariantCulture, out major) &&
                UInt32.TryParse(components[1], NumberStyles.None, CultureInfo.InvariantCulture, out minor);
        }

        /// <summary>
        /// Indicates whether the value of this token corresponds to a particular token kind.
        /// </summary>
        /// <param name="expectedKind"> The expected kind.</param>
        /// <param name="allowLowerCasePinStates"> For pin states, indicates whether lowercase characters are allowed. </param>
        /// <returns> Returns<c>true</c>if this instance is;<c>false</c>otherwise.</returns>
        public bool Is(TokenKind expectedKind, bool allowLowerCasePinStates = false)
        {
            // A token whose kind was fixed by Set, SetEndOfFile or SetComment answers true only
            // for that kind, even when its text would also fit another shape.
            if (_nonAmbiguousTokenKind != null)
            {
                return _nonAmbiguousTokenKind.Value == expectedKind;
            }
            // An ambiguous token can satisfy several kinds at once: "123" passes both
            // DecimalNumber and HexadecimalNumber, and "abc" passes both Identifier and
            // HexadecimalNumber. The kind the caller asks for settles it.
            switch (expectedKind)
            {
                case TokenKind.Identifier:
                    return IsValidIdentifier(_value);
                case TokenKind.VersionNumber:
                    uint major;
                    uint minor;
                    return TryParseVersionToken(_value, out major, out minor);
                case TokenKind.DecimalNumber:
                    if (!String.IsNullOrEmpty(_value))
                    {
                        // Empty text is not a number, and only digits are allowed, so "007" passes
                        // and "-7" fails.
                        return _value.All(c => '0' <= c && c <= '9');
                    }
                    return false;
                case TokenKind.HexadecimalNumber:
                    if (!String.IsNullOrEmpty(_value))
                    {
                        return _value.All(c => '0' <= c && c <= '9' || 'a' <= c && c <= 'f' || 'A' <= c && c <= 'F');
                    }
                    return false;
                case TokenKind.PinStates:
                    // Handle the special case of .d and .c pin states.
                    if (_value.StartsWith(".d", StringComparison.Ordinal)
                        || _value.StartsWith(".c", StringComparison.Ordinal))
                    {
                        // A .d or .c prefix needs at least one hex digit after it: ".d1F" passes,
                        // while ".d" and ".dG" fail.
                        var hexString = _value.Substring(2);
                        if (!String.IsNullOrEmpty(hexString))
                        {
                            return hexString.All(c => '0' <= c && c <= '9' || 'a' <= c && c <= 'f' || 'A' <= c && c <= 'F');
                        }
                        return false;
                    }
                    // not a special case
                    return !String.IsNullOrEmpty(_value) && _value.All(c => PinStateConverter.IsValidPinState(c, allowLowerCasePinStates));
                case TokenKind.ScanPinStates:
                    // Uses the same per-character check as plain pin states but has no .d or .c
                    // prefix form.
                    return !String.IsNullOrEmpty(_value) && _value.All(c => PinStateConverter.IsValidPinState(c, allowLowerCasePinStates));
                case TokenKind.EdgeXMarker:
                {
                    // Expects one or more numbers each followed by 'x'. The trailing 'x' is
                    // removed, the rest is split on 'x', and each part must parse as a
                    // non-negative int. "2x4x" passes, but "x" and "2xx" leave an empty part and
                    // fail.
                    if (!string.IsNullOrEmpty(_value) &&
                        _value[_value.Length - 1] == 'x')
                    {
                        return _value.Remove(_value.Length - 1).Split('x').All(x => int.TryParse(x, NumberStyles.None, CultureInfo.InvariantCulture, out var _));
                    }
                    return false;
                }
                case TokenKind.Dash:
                    // Reached only when the text was not found in the lookup table, and true only
                    // for exactly "-".
                    return _value == '-'.ToString();
            }
            // Kinds not handled above, such as opcodes, can match only through a kind fixed
            // earlier by Set.
            return false;
        }

        /// <summary>
        /// Indicates whether the value of this token does not correspond to the specified true type.
        /// </summary>
        /// <param name="kind"> The expected kind.</param>
        /// <param name="allowLowerCasePinStates"> For pin states, indicates whether lowercase characters are allowed. </param>
        /// <returns> Returns<c>true</c>if this instance is not;<c>false</c>otherwise.</returns>
        public bool IsNot(TokenKind kind, bool allowLowerCasePinStates = false)
        {
            return !Is(kind, allowLowerCasePinStates);
        }

        #region Token Set related code

        public static bool IsTokenKindForOpcode(TokenKind tokenKind)
        {
            // Depends on declaration order: all opcode kinds lie between OpcodeCall and
            // OpcodeWriteRegister inclusive, and any kind declared between them counts as an
            // opcode.
            return tokenKind >= TokenKind.OpcodeCall && tokenKind <= TokenKind.OpcodeWriteRegister;
        }

        public static bool IsTokenKindForOpcodeFlag(TokenKind tokenKind)
        {
            return tokenKind >= TokenKind.OpcodeFlagSource && tokenKind <= TokenKind.OpcodeFlagMatch;
        }

        public static char GetNewOpcodeDelimiter()
        {
            // Takes the first character of the NewOpcodeDelimiter kind's display name; an empty
            // name would throw IndexOutOfRangeException.
            return _tokenKindToName[TokenKind.NewOpcodeDelimiter][0];
        }

        public static IEnumerable<Tuple<string, string>> GetAllOpcodeAndOpcodeFlagNameDescriptionPairs()
        {
            // Pairs each opcode name with its reflected description, then appends the opcode flags
            // with null descriptions. Within each group the order follows the dictionary's
            // enumeration.
            IEnumerable<Tuple<string, string>> opcodes =
                _tokenKindToName.Where(x => IsTokenKindForOpcode(x.Key))
                    .Select(x => Tuple.Create(x.Value, OpcodeTokenKindDescriptions[x.Key]));
            IEnumerable<Tuple<string, string>> opcodeFlags =
                _tokenKindToName.Where(x => IsTokenKindForOpcodeFlag(x.Key))
                    .Select(x => Tuple.Create(x.Value, (string)null));
            return opcodes.Concat(opcodeFlags);
        }

        #endregion

        #region Properties

        /// <summary>
        /// True if the token is known to be an opcode.
        /// </summary>
        public bool IsOpcode => _nonAmbiguousTokenKind != null && IsTokenKindForOpcode(_nonAmbiguousTokenKind.Value);

        /// <summary>
        /// True if the token is known to be an opcode flag.
        /// </summary>
        public bool IsOpcodeFlag => _nonAmbiguousTokenKind != null && IsTokenKindForOpcodeFlag(_nonAmbiguousTokenKind.Value);

        /// <summary>
        /// String represenetation of the contents of the token.
        /// </summary>
        public string Value => _value;

        /// <summary>
        /// Token Kind as determined by or set using the Set method. Valid only for Non-Ambiguous tokens.
        /// </summary>
        /// <exception cref="InvalidOperationException">If called on an ambiguous token.</exception>
        public TokenKind NonAmbiguousTokenKind
        {
            get
            {
                // Only tokens whose kind was fixed by a setter have a value here; an ambiguous
                // token throws instead.
                if (_nonAmbiguousTokenKind != null)
                {
                    return _nonAmbiguousTokenKind.Value;
                }
                throw new InvalidOperationException(
                    "Property not valid for ambiguous tokens.");
            }
        }

        #endregion

        #region Setters

        /// <summary>
        /// Sets the token to the given value and determines its kind if the value is non-ambiguous.
        /// </summary>
        /// <param name="newValue">Value (text content).</param>
        public void Set(string newValue)
        {
            TokenKind kind;
            if (_tokenNameToKind.TryGetValue(newValue, out kind))
            {
                // The lookup is exact and case-sensitive, and a simple kind's key is its own
                // display name, so both branches end up storing the matched text.
                _value = IsSimpleNonAmbiguousToken(kind) ? GetTokenName(kind) : newValue;
                _nonAmbiguousTokenKind = kind;
                return;
            }
            _value = newValue;
            // Clearing the kind matters when a Token is reused; otherwise a kind fixed earlier
            // would make Is ignore the new text.
            _nonAmbiguousTokenKind = null;
        }

        /// <summary>
        /// Sets the token to be of <see cref="TokenKind.EndOfFile"/> token kind.
        /// </summary>
        public void SetEndOfFile()
        {
            _value = GetTokenName(TokenKind.EndOfFile);
            _nonAmbiguousTokenKind = TokenKind.EndOfFile;
        }

        /// <summary>
        /// Sets the token to be of <see cref="TokenKind.Comment"/> token kind.
        /// </summary>
        /// <param name="comment">Content of the comment.</param>
        public void SetComment(string comment)
        {
            // The text is stored without a leading "//", and ToString adds it back.
            _value = comment;
            _nonAmbiguousTokenKind = TokenKind.Comment;
        }

        #endregion

        public override string ToString()
        {
            // An empty comment prints as "//" and "abc" prints as "// abc".
            if (_nonAmbiguousTokenKind == TokenKind.Comment)
            {
                return String.IsNullOrEmpty(Value) ? "//" : "// " + Value;
            }
            // For every other token this is the stored text, which Set fills in with the matched
            // text.
            return Value;
        }
    }
}
