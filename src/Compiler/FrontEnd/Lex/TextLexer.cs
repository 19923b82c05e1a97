using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex
{
    /// <summary>
    /// The source location for a token.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public struct SourceLocation
    {
        /// <summary>
        /// The line number on which a token occurs.
        /// </summary>
        private int _line;

        /// <summary>
        /// The column on which a token occurs.
        /// </summary>
        private int _column;

        /// <summary>
        /// Initializes a new instance of the SourceLocation struct.
        /// </summary>
        /// <param name="line">The line that is being parsed.</param>
        /// <param name="column">The column on the line being parsed.</param>
        public SourceLocation(int line = 0, int column = 0)
        {
            _line = line;
            _column = column;
        }

        /// <summary>
        /// Gets or sets what line the token occurs on.
        /// </summary>
        public int Line
        {
            get { return _line; }
            set { _line = value; }
        }

        /// <summary>
        /// Gets or sets the column the token occurs on.
        /// </summary>
        public int Column
        {
            get { return _column; }
            set { _column = value; }
        }
    }

    /// <summary>
    /// Reads source code text character by character from the given source.
    /// </summary>
    internal class SourceTextReader
    {
        /// <summary>
        /// Maximum buffer size.
        /// </summary>
        private const short MaxBufferSize = 1024;

        /// <summary>
        /// The line number of the source text.
        /// </summary>
        public int CurLine;

        /// <summary>
        /// The column number of the source text.
        /// </summary>
        public int CurCol;

        /// <summary>
        /// The instance of TextReader has the source text.
        /// </summary>
        private readonly TextReader _source;

        /// <summary>
        /// The buffer to access the source text.
        /// </summary>
        private readonly char[] _buffer;

        /// <summary>
        /// The index that holds the last character in the buffer.
        /// </summary>
        private int _bufferLastIndex;

        /// <summary>
        /// The index that holds the current character in the buffer.
        /// </summary>
        private int _bufferCurrentIndex;

        /// <summary>
        /// A boolean flag to check if the end of file is reached.
        /// </summary>
        private bool _atEndOfFile;

        /// <summary>
        /// Initializes a new instance of the SourceTextReader class.
        /// </summary>
        /// <param name="source">The object that provides the source text.</param>
        public SourceTextReader(TextReader source)
        {
            _source = source;
            _buffer = new char[MaxBufferSize];

            // Fill the buffer now so an empty source is detected before the start position is set.
            ReadIntoBuffer();

            CurLine = _atEndOfFile ? 0 : 1;
            CurCol = _atEndOfFile ? 0 : 1;
        }

        /// <summary>
        /// Reads a single character into <paramref name="chr"/>
        /// </summary>
        /// <param name="chr">Contains the character read when this method returns.</param>
        /// <returns>
        /// <c>true</c> if a character is read from the buffer; <c>false</c> if the end of file is reached.
        /// </returns>
        public bool Read(out char chr)
        {
            if (_atEndOfFile)
            {
                chr = '\0';
                return false;
            }

            // Refill only after every buffered character has been consumed, because refilling
            // overwrites the buffer from index 0.
            if (_bufferCurrentIndex > _bufferLastIndex)
            {
                ReadIntoBuffer();
                if (_atEndOfFile)
                {
                    chr = '\0';
                    return false;
                }
            }

            chr = _buffer[_bufferCurrentIndex++];
            if (chr == '\n')
            {
                CurLine++;
                CurCol = 1;
            }
            else
            {
                CurCol++;
            }

            return true;
        }

        /// <summary>
        /// Reads and appends the characters up to (but not including) the next "\r\n" or "\n"
        /// to the resulting string. The next read operation begins after the line terminator.
        /// </summary>
        /// <returns>
        /// A string read from the buffer.
        /// </returns>
        public string ReadLine()
        {
            const char carriageReturn = '\r';
            const char lineFeed = '\n';
            var sb = new StringBuilder();
            var foundLineFeed = false;
            // Drain what is left of the buffer first. Carriage returns are dropped, so a "\r\n"
            // ending yields the same text as "\n".
            while (_bufferCurrentIndex <= _bufferLastIndex && !foundLineFeed)
            {
                var chr = _buffer[_bufferCurrentIndex++];
                switch (chr)
                {
                    case lineFeed:
                        foundLineFeed = true;
                        break;
                    case carriageReturn:
                        break;
                    default:
                        sb.Append(chr);
                        break;
                }
            }

            // No line feed was in the buffer and the buffer is now fully consumed. The rest of the
            // line comes straight from the TextReader, and the next Read refills from after that
            // line. At end of input TextReader.ReadLine returns null, which StringBuilder.Append
            // ignores.
            if (!foundLineFeed)
            {
                sb.Append(_source.ReadLine());
            }

            // The line terminator has been consumed, so the position moves to the start of the
            // next line.
            CurLine++;
            CurCol = 1;
            return sb.ToString();
        }

        /// <summary>
        /// Peeks the next character value from the TextReader into <paramref name="chr"/>
        /// </summary>
        /// <param name="chr">Contains the next character when the method returns.</param>
        /// <returns>
        /// <c>true</c> if a character is read from the buffer; <c>false</c> if the end of file is reached.
        /// </returns>
        public bool Peek(out char chr)
        {
            if (_atEndOfFile)
            {
                chr = '\0';
                return false;
            }

            // Peek never advances the index or the line and column counters.
            if (_bufferCurrentIndex <= _bufferLastIndex)
            {
                chr = _buffer[_bufferCurrentIndex];
                return true;
            }

            // Refilling is harmless here because the old buffer was fully consumed.
            ReadIntoBuffer();

            if (_atEndOfFile)
            {
                chr = '\0';
                return false;
            }

            chr = _buffer[_bufferCurrentIndex];
            return true;
        }

        /// <summary>
        /// Reads the source code text into the buffer.
        /// </summary>
        private void ReadIntoBuffer()
        {
            var n = _source.Read(_buffer, 0, MaxBufferSize);
            // TextReader.Read returns 0 only at end of input. The old buffer contents and indices
            // are then left as they were, and _atEndOfFile guards every later read.
            if (n > 0)
            {
                _bufferCurrentIndex = 0;
                _bufferLastIndex = n - 1;
            }
            else
            {
                _atEndOfFile = true;
            }
        }
    }

    /// <summary>
    /// Lex and emit the next Pattern Token based on the TextReader state.
    /// </summary>
    public class TextLexer
    {
        /// <summary>
        /// An instance of the SourceTextReader class.
        /// </summary>
        private readonly SourceTextReader _sourceReader;

        /// <summary>
        /// The string for current input text.
        /// </summary>
        private readonly StringBuilder _tokenBuilder;

        /// <summary>
        /// The current character.
        /// </summary>
        private char _curChar;

        /// <summary>
        /// Whether or not the current character is a delimiter.
        /// </summary>
        private bool _curCharIsDelimiter;

        /// <summary>
        /// Gets or sets the max token size that can be read by the lexer before an exception is thrown.
        /// </summary>
        internal int MaxTokenSize { get; set; } = 500000000;

        /// <summary>
        /// Initializes a new instance of the TextLexer class.
        /// </summary>
        /// <param name="source">The object that provides the source text.</param>
        public TextLexer(TextReader source)
        {
            _sourceReader = new SourceTextReader(source);
            _tokenBuilder = new StringBuilder(16);
            _curCharIsDelimiter = false;
        }

        /// <summary>
        /// Analyzes and returns the next token from the source.
        /// </summary>
        /// <returns>The next lexing token.</returns>
        public Token Lex()
        {
            // A pending delimiter has already been read, so it stands one column before the reader.
            Token token = new Token(_sourceReader.CurLine, _curCharIsDelimiter ? _sourceReader.CurCol - 1 : _sourceReader.CurCol);
            bool tokenFound = false;
            _tokenBuilder.Clear();
            while (!tokenFound)
            {
                // This is checked before each character is read, so a token of exactly
                // MaxTokenSize characters passes. The check fires on the iteration after the
                // builder reaches MaxTokenSize + 1, even if the next character would have ended
                // the token.
                if (_tokenBuilder.Length > MaxTokenSize)
                {
                    throw new CompileException(ParseError.MaxTokenSizeExceeded, token.Location, MaxTokenSize);
                }

                bool isNewToken = (_tokenBuilder.Length == 0);

                // If the character is a delimiter in a token the prior loop iteration found
                // or we are at the end of the text source, leave the inner loop and set the token to the prior token
                bool reachedEndOfFile = false;
                // A delimiter that ended the previous token is reprocessed here as the first
                // character of this call instead of reading a new one. This is how a symbol or
                // comment that ends a token becomes a token of its own.
                if (!_curCharIsDelimiter)
                {
                    reachedEndOfFile = !_sourceReader.Read(out _curChar);
                }
                else
                {
                    _curCharIsDelimiter = false;
                }

                if (reachedEndOfFile)
                {
                    // End of input with nothing collected yields EndOfFile. Otherwise the partial
                    // token is returned now, and the following call finds the reader still at end
                    // and yields EndOfFile.
                    if (isNewToken)
                    {
                        token.SetEndOfFile();
                        return token;
                    }
                    token.Set(_tokenBuilder.ToString());
                    return token;
                }

                switch (_curChar)
                {
                    case ' ':

                    case '\r':
                    case '\n':
                    case '\t':
                        {
                            // If we are looking for a new token and we just passed white space, update any location changes and continue
                            if (isNewToken)
                            {
                                // Read has already moved past the whitespace, so CurLine and
                                // CurCol point at where the next token can start; after '\n' the
                                // column is 1.
                                if (_curChar == '\n')
                                {
                                    token.Location.Line = _sourceReader.CurLine;
                                }

                                token.Location.Column = _sourceReader.CurCol;
                            }
                            // Otherwise, white space is a delimiter in an existing token, so flag a break from the inner loop
                            else
                            {
                                _curCharIsDelimiter = true;
                            }

                            break;
                        }

                    case '/':
                        {
                            // If the result of the peek is true and returns '/', it is a comment.
                            if (_sourceReader.Peek(out char peekedChr) && peekedChr == '/')
                            {
                                // If this is the first token character, we want to set the token to comment and return it.
                                if (isNewToken)
                                {
                                    // Advance the current character
                                    _sourceReader.Read(out peekedChr);

                                    // Strip off any leading space
                                    if (_sourceReader.Peek(out peekedChr) && peekedChr == ' ')
                                    {
                                        // Only one space is stripped; Token.ToString puts exactly
                                        // one back.
                                        _sourceReader.Read(out peekedChr);
                                    }

                                    // ReadLine consumes the line terminator, so the comment text
                                    // never includes it.
                                    token.SetComment(_sourceReader.ReadLine());
                                    return token;
                                }

                                // Otherwise, comment is a delimiter in a current token and will need to be set in the next run of the loop.
                                _curCharIsDelimiter = true;
                            }
                            // Otherwise, it is just a slash in a token.
                            else
                            {
                                // A single '/' does not split a token, so "a/b" lexes as one
                                // token.
                                _tokenBuilder.Append(_curChar);
                            }

                            break;
                        }

                    case '!':
                    case '(':
                    case ')':
                    case ',':
                    case ':':
                    case ';':
                    case '=':
                    case '{':
                    case '}':
                        {
                            // If the symbol is a new token, set it as a single character token.
                            if (isNewToken)
                            {
                                // Token.Set decides whether the symbol gets a known kind.
                                token.Set(_curChar.ToString(CultureInfo.InvariantCulture));
                                return token;
                            }

                            // Otherwise, the symbol is a delimiter in the existing token, flag to exit the loop after setting the token
                            _curCharIsDelimiter = true;
                            break;
                        }

                    default:
                        {
                            // Keep appending to the token and read the next character in the source.
                            _tokenBuilder.Append(_curChar);
                            break;
                        }
                }

                if (_curCharIsDelimiter)
                {
                    tokenFound = true;
                }
            }

            // Set the token to the kind computed based on _tokenBuilder.
            token.Set(_tokenBuilder.ToString());
            return token;
        }
    }

    /// <summary>
    /// A set of values that identify the name of the syntactic component.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field), SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Reviewed.")]
    internal sealed class NameAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the NameAttribute class.
        /// </summary>
        /// <param name="name">The name of the enum member.</param>
        public NameAttribute(string name)
        {
            // Token's static constructor reads this as the display name of each TokenKind it does
            // not name explicitly. For simple kinds that name is also the exact text Set matches.
            Value = name;
        }

        /// <summary>
        /// Gets the name of the enum member.
        /// </summary>
        public string Value { get; }
    }
}
