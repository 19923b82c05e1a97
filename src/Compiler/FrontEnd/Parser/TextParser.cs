using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Lex;
using NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Sema;
using NationalInstruments.Semiconductor.Specifications;

namespace NationalInstruments.PatternBasedDigital.Model.Compiler.FrontEnd.Parser
{
    /// <summary>
    /// The parser for PBD text.
    /// </summary>
    public class TextParser
    {
        /// <summary>
        /// An instance of the Pattern Based Digital TextLexer class.
        /// </summary>
        private readonly TextLexer _lexer;

        /// <summary>
        /// The current token from the parser.
        /// </summary>
        private Token _currentToken;

        /// <summary>
        /// One token beyond the current token.
        /// </summary>
        private Token _nextToken;

        /// <summary>
        /// The options used when generating the IR.
        /// </summary>
        public Options Options { get; }

        /// <summary>
        /// The semantic analysis component of the parser.
        /// </summary>
        internal SemanticAnalyzer SemanticAnalyzer { get; }

        /// <summary>
        /// Initializes a new instance of the TextParser class.
        /// </summary>
        /// <param name="source">The stream of textual data to parse.</param>
        /// <param name="pattern">The pattern object to populate.</param>
        /// <param name="options">The options used when producing the intermediate representation.</param>
        internal TextParser(TextReader source, IPattern pattern, Options options) :
            this(source, pattern, options, null)
        { }

        /// <summary>
        /// Initializes a new instance of the TextParser class.
        /// </summary>
        /// <param name="source">The stream of textual data to parse.</param>
        /// <param name="pattern">The pattern object to populate.</param>
        /// <param name="options">The options used when producing the intermediate representation.</param>
        /// <param name="pinMap">Pin map for validation.</param>
        public TextParser(TextReader source, IPattern pattern, Options options, IPinMap pinMap)
        {
            // The analyzer receives these resolved options, which are never null, not the raw
            // parameter.
            Options = options ?? new Options();
            _lexer = new TextLexer(source);
            SemanticAnalyzer = new SemanticAnalyzer(pattern, Options, pinMap);
            _currentToken = null;
            _nextToken = null;
        }

        /// <summary>
        /// Gets the current token stored in the parser.
        /// </summary>
        internal Token CurrentToken { get { return _currentToken; } }

        /// <summary>
        /// Parses the textual representation of a source Pattern.
        /// </summary>
        public void ParsePattern()
        {
            // The analyzer is told when the pattern begins, when the header ends and when the
            // pattern ends, in that order, around the matching parse steps.
            SemanticAnalyzer.HandlePatternBegin();
            ParseHeaderComments();

            ParseHeaderVersionDeclaration();
            ParseHeaderOptionalDeclarations();
            SemanticAnalyzer.HandlePatternHeaderEnd();

            ParsePatternDeclaration();
            // The current token here is the pattern's closing brace. Tokens after it are not read.
            SemanticAnalyzer.HandlePatternEnd(_currentToken.Location);
        }

        /// <summary>
        /// Parses a vector command and stores it in the parser's current Pattern.
        /// </summary>
        /// <param name="vectorIndex">The index of the command to be assigned.</param>
        /// <exception cref="CompileException">Thrown when a parameter error is encountered during parse and semantic analysis.</exception>
        public void ParseVectorCommandForModify(int vectorIndex)
        {
            SemanticAnalyzer.HandleVectorOpcodeModifyBegin(vectorIndex);
            // Primes the first token; until this call the current token is null.
            ConsumeToken();

            // If the command is empty, clear it.
            if (_currentToken.Is(TokenKind.EndOfFile))
            {
                // Empty command text clears the vector's command instead of being an error.
                SemanticAnalyzer.HandleVectorCommandClear();
            }
            else
            {
                // Otherwise, parse command statements until EOD.
                ExpectOpcodeOrOpcodeFlag();
                ParseOpcodeListIfExists();

                // If there are more tokens, they should be a comma followed by more command statements.
                if (!_currentToken.Is(TokenKind.EndOfFile))
                {
                    // The opcode list stops only at a token that is not a comma, so any leftover
                    // token fails here with a comma named as the expected token.
                    ExpectToken(TokenKind.SymbolComma);
                }
            }

            SemanticAnalyzer.HandleVectorOpcodeModifyEnd();
        }

        /// <summary>
        /// Parses and validates the HEADER comments.
        /// </summary>
        /// <exception cref="CompileException">Thrown when unknown grammar is encountered in header comments.</exception>
        private void ParseHeaderComments()
        {
            // Primes the first token. Comments are accepted only before the version declaration;
            // later in the header they raise UnexpectedComment.
            ConsumeToken();
            while (_currentToken.Is(TokenKind.Comment))
            {
                SemanticAnalyzer.HandleHeaderComment(_currentToken);
                ConsumeToken();
            }
        }

        /// <summary>
        /// Parses and validates the version declaration.
        /// </summary>
        /// <exception cref="CompileException">
        /// Thrown when the version declaration is ill-formed.
        /// </exception>
        /// <exception cref="CompileException">
        /// Thrown when the version is unsupported.
        /// </exception>
        private void ParseHeaderVersionDeclaration()
        {
            ExpectToken(TokenKind.KeywordVersion);
            ConsumeAndExpectToken(TokenKind.VersionNumber);
            SemanticAnalyzer.HandleVersionDeclaration(_currentToken);
            ConsumeAndExpectToken(TokenKind.SymbolSemicolon);
        }

        /// <summary>
        /// Parses the optional header declarations.
        /// </summary>
        /// <exception cref="CompileException">
        /// Throws when an id list in a header declaration is malformed.
        /// </exception>
        /// <exception cref="CompileException">
        /// Throws when a declaration is missing.
        /// </exception>
        /// <exception cref="CompileException">
        /// Thrown when an unknown declaration is encountered.
        /// </exception>
        private void ParseHeaderOptionalDeclarations()
        {
            // Steps past the version declaration's semicolon.
            ConsumeToken();

            // If the pattern declaration has been found, return.
            while (_currentToken.IsNot(TokenKind.KeywordPattern) &&
                   _currentToken.IsNot(TokenKind.KeywordKeepAlivePattern))
            {
                // Export, Import, TimeSet, and ScanIn/ScanOut are the only optional declarations currently supported.
                if (_currentToken.Is(TokenKind.KeywordExport) ||
                    _currentToken.Is(TokenKind.KeywordImport) ||
                    _currentToken.Is(TokenKind.KeywordTimeSet) ||
                    _currentToken.Is(TokenKind.KeywordScanIn) ||
                    _currentToken.Is(TokenKind.KeywordScanOut))
                {
                    ParseDeclarationIdentifierList(_currentToken);
                }
                else if (_currentToken.Is(TokenKind.Comment))
                {
                    ThrowParseException(ParseError.UnexpectedComment, _currentToken.Location);
                }
                else if (_currentToken.Is(TokenKind.EndOfFile))
                {
                    // The file ended before a pattern or keep-alive pattern keyword.
                    ThrowParseException(ParseError.PatternDeclarationNotFound, _currentToken.Location);
                }
                else
                {
                    ThrowParseException(ParseError.UnknownDeclaration, _currentToken.Location, _currentToken.Value);
                }
            }

            // Current token should be the pattern or a keep-alive pattern declaration.
        }

        /// <summary>
        /// Parses a comma delimited list of declaration identifiers until a semicolon
        /// token is encountered and passes them on with the declaration token.
        /// </summary>
        /// <param name="declarationToken"> A token corresponding to the declaration</param>
        /// <exception cref="CompileException">
        /// Thrown when any token found is not an Identifier token kind.
        /// </exception>
        private void ParseDeclarationIdentifierList(Token declarationToken)
        {
            var declarationIdentifierTokens = new List<Token>(5);
            // A declaration without identifiers fails, because the first item must be an
            // identifier.
            ParseCommaDelimitedTokenList(declarationIdentifierTokens, TokenKind.Identifier, TokenKind.SymbolSemicolon, null);

            SemanticAnalyzer.HandleHeaderDeclaration(declarationToken, declarationIdentifierTokens);
            // Steps past the terminating semicolon.
            ConsumeToken();
        }

        /// <summary>
        /// Parses the Pattern Begin declaration.
        /// </summary>
        /// <exception cref="CompileException">Thrown when the Pattern naming was improperly formed.</exception>
        private void ParsePatternDeclaration()
        {
            // Must be read before the consume below replaces the keyword with the pattern name.
            bool isKeepAlivePattern = _currentToken.Is(TokenKind.KeywordKeepAlivePattern);
            ConsumeAndExpectToken(TokenKind.Identifier);
            SemanticAnalyzer.HandlePatternDeclaration(isKeepAlivePattern, _currentToken);

            ParsePinGroupList();

            ConsumeAndExpectToken(TokenKind.SymbolLeftBrace);
            // Moves to the first body token. The loop ends only at '}', which stays current for
            // HandlePatternEnd.
            ConsumeToken();

            while (_currentToken.IsNot(TokenKind.SymbolRightBrace))
            {
                if (_currentToken.Is(TokenKind.KeywordEdgeX))
                {
                    // The vector after a marker row is parsed in the same pass. If '}' follows
                    // instead, ParseVectorStatement returns without starting a vector.
                    ParseEdgeXMarkerStatement();
                }

                ParseVectorStatement();
            }

            ExpectToken(TokenKind.SymbolRightBrace);
        }

        /// <summary>
        /// Parses the parenthesized list of Pin Group Specifiers declared in the Pattern.
        /// </summary>
        private void ParsePinGroupList()
        {
            ConsumeAndExpectToken(TokenKind.SymbolLeftParenthesis);

            // At least one pin group is required. After each specifier the current token is ',' or
            // ')'.
            ParsePinGroupSpecifier();
            while (_currentToken.Is(TokenKind.SymbolComma))
            {
                ParsePinGroupSpecifier();
            }

            ExpectToken(TokenKind.SymbolRightParenthesis);
        }

        /// <summary>
        /// Parses a Pin Group Specifier
        ///     Specifier :=
        ///         [auto_channel_map] Channel Array(opt)
        ///         Named Pin or Pin Group
        /// </summary>
        private void ParsePinGroupSpecifier()
        {
            ConsumeAndExpectToken(TokenKind.Identifier);
            Token pinToken = _currentToken;
            ConsumeToken();
            Token radixToken = ParseRadixIfExists();

            SemanticAnalyzer.HandlePinItem(pinToken, radixToken);
        }

        /// <summary>
        /// Parses an EdgeX marker row and calls semantic handlers hooked to EdgeX marker events.
        /// </summary>
        /// <exception cref="CompileException">
        /// Thrown when the first token of the EdgeX marker row is not the "EdgeX" keyword.
        /// </exception>
        /// <exception cref="CompileException">
        /// Thrown when an invalid EdgeX marker is encountered.
        /// </exception>
        private void ParseEdgeXMarkerStatement()
        {
            SemanticAnalyzer.HandleEdgeXMarkersBegin(_currentToken.Location);

            ConsumeToken();
            // A marker row may hold no markers. The end of file before its semicolon fails in
            // ExpectToken.
            while (_currentToken.IsNot(TokenKind.SymbolSemicolon))
            {
                ExpectToken(TokenKind.EdgeXMarker);
                SemanticAnalyzer.HandleEdgeXMarker(_currentToken);
                ConsumeToken();
            }

            // Receives the semicolon token; the ConsumeToken below passes over it.
            SemanticAnalyzer.HandleEdgeXMarkersEnd(_currentToken);

            ConsumeToken();
        }

        /// <summary>
        /// Parses a list of vector statements. A vector statement contains the following valid grammar:
        ///     VectorStatement :=
        ///         (Comment(s))* VectorLabel(opt) OpCodeList(opt) TimeSetRef VectorData
        /// </summary>
        /// <exception cref="CompileException">
        /// Thrown when there are comments inline with the vector row specification.
        /// </exception>
        private void ParseVectorStatement()
        {
            // Taken before the leading comments are consumed, so a vector preceded by comments is
            // located at its first comment.
            SourceLocation vectorLocation = _currentToken.Location;

            // Process any comments that exist between vector rows.
            var comments = new List<Token>();
            while (_currentToken.Is(TokenKind.Comment))
            {
                comments.Add(_currentToken);
                ConsumeToken();
            }

            // Comments after the last vector row belong to no vector.
            if (_currentToken.Is(TokenKind.SymbolRightBrace))
            {
                return;
            }

            // Leading comments are buffered and passed on only now, once a vector is known to
            // follow. This way comments before the closing brace never open a vector.
            SemanticAnalyzer.HandleVectorBegin(vectorLocation);
            comments.ForEach(SemanticAnalyzer.HandleVectorComment);

            // An identifier is a label only when a colon follows it; otherwise it is the time set
            // reference. This needs one token of lookahead, and the ConsumeToken below then
            // returns the peeked colon without lexing again.
            if (_currentToken.Is(TokenKind.Identifier) && PeekNextToken().Is(TokenKind.SymbolColon))
            {
                SemanticAnalyzer.HandleVectorLabel(_currentToken);

                ConsumeAndExpectToken(TokenKind.SymbolColon);
                ConsumeToken();
            }

            ParseOpcodeListIfExists();

            if (!_currentToken.Is(TokenKind.Dash) && !_currentToken.Is(TokenKind.Identifier))
            {
                // ThrowParseException always throws, so the handler below sees only a dash or an
                // identifier.
                ThrowParseException(ParseError.InvalidTimeSetRef, _currentToken.Location, _currentToken);
            }

            SemanticAnalyzer.HandleVectorTimeSet(_currentToken);
            ConsumeToken();

            while (_currentToken.IsNot(TokenKind.SymbolSemicolon))
            {
                ParsePinGroupDataSeq();
            }

            int semicolonLine = _currentToken.Location.Line;
            SemanticAnalyzer.HandleVectorSemicolon(_currentToken);
            ConsumeToken();

            // Only a comment on the same line as the semicolon belongs to this vector. A comment
            // on a later line stays current and becomes a leading comment of the next vector.
            if (_currentToken.Is(TokenKind.Comment) && _currentToken.Location.Line == semicolonLine)
            {
                SemanticAnalyzer.HandleVectorComment(_currentToken);
                ConsumeToken();
            }

            // The analyzer decides from this row whether more edge multiplier rows or a scan data
            // block follow, so this call must come before the two checks below.
            SemanticAnalyzer.HandleVectorEdgeXRowEnd();

            // Additional rows hold only pin states and a semicolon: no label, opcodes or time set.
            while (SemanticAnalyzer.IsExpectingAdditionalEdgeXPinStates)
            {
                ParseAdditionalEdgeXPinStates();
            }

            // Scan data must start with '{' directly after the vector's semicolon and any
            // same-line comment.
            if (SemanticAnalyzer.IsExpectingScanData)
            {
                ParseScanData();
            }
        }

        /// <summary>
        /// Parses pin group data for additional edgeX sequences.
        /// </summary>
        /// <exception cref="CompileException">
        /// Thrown when comments are encountered inline with data.
        /// </exception>
        private void ParseAdditionalEdgeXPinStates()
        {
            SemanticAnalyzer.HandleAdditionalEdgeXRowBegin();

            // Process any comments that exist between vector rows.
            while (_currentToken.Is(TokenKind.Comment))
            {
                SemanticAnalyzer.HandleVectorComment(_currentToken);
                ConsumeToken();
            }

            while (_currentToken.IsNot(TokenKind.SymbolSemicolon))
            {
                ParsePinGroupDataSeq();
            }

            int semicolonLine = _currentToken.Location.Line;
            SemanticAnalyzer.HandleVectorSemicolon(_currentToken);
            ConsumeToken();

            if (_currentToken.Is(TokenKind.Comment) && _currentToken.Location.Line == semicolonLine)
            {
                SemanticAnalyzer.HandleVectorComment(_currentToken);
                ConsumeToken();
            }

            SemanticAnalyzer.HandleVectorEdgeXRowEnd();
        }

        /// <summary>
        /// Parses Pin state scan data.
        /// </summary>
        /// <exception cref="CompileException">
        /// Thrown when scan data is missing a left brace.
        /// </exception>
        /// <exception cref="CompileException">
        /// Thrown when comments are encountered inline with data.
        /// </exception>
        private void ParseScanData()
        {
            ExpectToken(TokenKind.SymbolLeftBrace);
            SemanticAnalyzer.HandleScanDataBegin();
            ConsumeToken();

            while (_currentToken.IsNot(TokenKind.SymbolRightBrace))
            {
                ExpectToken(TokenKind.Identifier);
                SemanticAnalyzer.HandleScanDataPin(_currentToken);
                ConsumeToken();

                // A pin line may hold no values. A comment or the end of file here fails in
                // ExpectToken.
                while (_currentToken.IsNot(TokenKind.SymbolSemicolon))
                {
                    ExpectToken(TokenKind.ScanPinStates);

                    Token pinStateNameValuePair = _currentToken;
                    ConsumeToken();

                    // The flag tells the analyzer whether this value is the pin's last one. That
                    // is known only after the next token has been read.
                    SemanticAnalyzer.HandleScanDataValue(pinStateNameValuePair, _currentToken.Is(TokenKind.SymbolSemicolon));
                }

                ConsumeToken();
            }

            // Recorded at the closing brace; the block must then end with "};", and the semicolon
            // is passed over.
            SemanticAnalyzer.HandleScanDataEnd(_currentToken.Location);

            ConsumeAndExpectToken(TokenKind.SymbolSemicolon);
            ConsumeToken();
        }

        /// <summary>
        /// Parses colon followed by the Verilog-like radix string (if it exists).
        /// </summary>
        /// <exception cref="CompileException">Thrown when the radix grammar is invalid.</exception>
        /// <returns>The token with the radix value or <c>null</c> if the radix was not parsed.</returns>
        private Token ParseRadixIfExists()
        {
            // Stays null when the pin group has no radix. When a radix is present, the token after
            // it is left current.
            Token radixToken = null;
            if (_currentToken.Is(TokenKind.SymbolColon))
            {
                ConsumeAndExpectToken(TokenKind.Identifier);
                radixToken = _currentToken;

                // Only "b", "u" and "x" are accepted, compared case-sensitively.
                switch (radixToken.Value)
                {
                    case "b":
                    case "u":
                    case "x":
                        break;
                    default:
                        ThrowParseException(ParseError.InvalidPinGroupFormat, radixToken.Location, radixToken.Value);
                        break;
                }

                ConsumeToken();
            }

            return radixToken;
        }

        /// <summary>
        /// Parses the sequence of pin states.
        /// </summary>
        private void ParsePinGroupDataSeq()
        {
            ExpectToken(TokenKind.PinStates);
            SemanticAnalyzer.HandleVectorPinItemValue(_currentToken);
            ConsumeToken();
        }

        /// <summary>
        /// Parses the list of opcodes and opcode flags, if they exist.
        /// </summary>
        private void ParseOpcodeListIfExists()
        {
            if (_currentToken.IsOpcode || _currentToken.IsOpcodeFlag)
            {
                do
                {
                    if (_currentToken.IsOpcodeFlag)
                    {
                        SemanticAnalyzer.HandleVectorOpcodeFlag(_currentToken);
                    }
                    else
                    {
                        IOpcode opcode = SemanticAnalyzer.HandleVectorOpcode(_currentToken);
                        // The opcode's own declaration parser starts with the opcode as the
                        // current token. It must leave the last token of its declaration as
                        // current (for an argument list, the ')'), because the ConsumeToken below
                        // steps past that token.
                        opcode.ParseDeclaration(this);
                    }

                    ConsumeToken();

                    // The list continues only across a comma, and after a comma another opcode or
                    // flag is required. A trailing comma therefore raises UnknownOpcode.
                    if (_currentToken.Is(TokenKind.SymbolComma))
                    {
                        ConsumeToken();
                        ExpectOpcodeOrOpcodeFlag();
                    }
                    else
                    {
                        break;
                    }
                } while (_currentToken.IsOpcode || _currentToken.IsOpcodeFlag);

                // Reached only when at least one opcode or flag was parsed.
                SemanticAnalyzer.HandleVectorOpcodeListEnd();
            }
        }

        /// <summary>
        /// Parses an opcode argument list with a specific number of arguments and types specified.
        /// </summary>
        /// <param name="argumentTypes">The tokenkind expected for each argument. The length of this array specifies the number of tokens to parse.</param>
        /// <returns>An array of tokens corresponding to the arguments parsed from the argument list.</returns>
        internal IList<Token> ParseOpcodeArgumentListWithSpecificTokenTypesForEachArgument(TokenKind[] argumentTypes)
        {
            var opcodeToken = _currentToken;
            var arguments = new List<Token>(argumentTypes.Length);
            // An empty argumentTypes array still requires "()". On entry the current token is the
            // opcode.
            ConsumeAndExpectToken(TokenKind.SymbolLeftParenthesis);
            ConsumeToken();

            bool firstArgument = true;
            foreach (var argumentType in argumentTypes)
            {
                if (firstArgument)
                {
                    firstArgument = false;
                }
                else
                {
                    // A missing comma between arguments fails as an unexpected token, not as an
                    // argument error.
                    ConsumeAndExpectToken(TokenKind.SymbolComma);
                    ConsumeToken();
                }

                if (_currentToken.IsNot(argumentType, Options.FromUserInput))
                {
                    // A wrong argument is reported as missing at the end of file and as invalid
                    // otherwise.
                    ThrowInvalidCommandArgumentException(_currentToken, opcodeToken, Token.GetTokenName(argumentType));
                }
                arguments.Add(_currentToken);
            }

            // Returns with ')' as the current token, which the caller's ConsumeToken passes over.
            ConsumeAndExpectToken(TokenKind.SymbolRightParenthesis);

            return arguments;
        }

        /// <summary>
        /// Parses a comma delimited list of same tokens until a list terminator
        /// token is encountered. Appends new token objects to <paramref name="tokens"/>
        /// as they are parsed.
        /// </summary>
        /// <param name="tokens">
        /// The collection to append tokens to as they are parsed.
        /// </param>
        /// <param name="itemKind">
        /// The kind of tokens expected.
        /// </param>
        /// <param name="listTerminator">
        /// The symbol that terminates the list of tokens.
        /// </param>
        /// <param name="opcodeToken">
        /// The opcode token when the list is an opcode's argument list. Otherwise, it is null.
        /// </param>
        /// <exception cref="CompileException">
        /// Thrown when any token found is not of kind specified by <paramref name="itemKind"/>.
        /// </exception>
        internal void ParseCommaDelimitedTokenList(List<Token> tokens, TokenKind itemKind, TokenKind listTerminator, Token opcodeToken)
        {
            // Each item is read by consuming first, so the current token must be the one before
            // the item (a keyword, opcode or comma). An empty list fails at the first item. The
            // terminator is left as the current token.
            ParseAndAppendIdentifier(itemKind, tokens, opcodeToken);

            while (_currentToken.IsNot(listTerminator))
            {
                ExpectToken(TokenKind.SymbolComma);
                ParseAndAppendIdentifier(itemKind, tokens, opcodeToken);
            }
        }

        /// <summary>
        /// Parses a token of the specified kind and appends the parsed token to <paramref name="tokens"/>.
        /// </summary>
        /// <param name="itemKind"> The type of token to parse</param>
        /// <param name="tokens"> The list of tokens to append the new token to</param>
        /// <param name="opcodeToken">
        /// The opcode token when the list is an opcode's argument list. Otherwise, it is null.
        /// </param>
        /// <exception cref="CompileException">
        /// Thrown when the token is not of kind <paramref name="itemKind"/>
        /// </exception>
        private void ParseAndAppendIdentifier(TokenKind itemKind, List<Token> tokens, Token opcodeToken)
        {
            if (opcodeToken != null)
            {
                // For opcode arguments, the kind is checked here so that a mismatch raises a
                // command argument error instead of UnexpectedToken.
                ConsumeToken();
                if (_currentToken.IsNot(itemKind))
                {
                    ThrowInvalidCommandArgumentException(_currentToken, opcodeToken, Token.GetTokenName(itemKind));
                }
            }
            else
            {
                ConsumeAndExpectToken(itemKind);
            }
            tokens.Add(_currentToken);
            ConsumeToken();
        }

        /// <summary>
        /// Parses a comma delimited list of identifier token pairs.
        /// </summary>
        /// <remarks>
        /// This method is a placeholder for the (currently) unsupported command-argument-list-with-target-value-pairs pattern.
        /// Remove the Obsolete attribute and use this method.
        /// </remarks>
        /// <param name="tokenPairs">A list of token target-value pairs to be populated with the parsed target-value pairs.</param>
        /// <param name="firstKind">The token kind of the first token expected in each pair.</param>
        /// <param name="secondKind">The token kind of the second token expected in each pair.</param>
        /// <param name="listTerminator">The token that terminates the pair list.</param>
        [Obsolete("There is no command that takes a target-value pair list. Remove this attribute and use this method if commands that take a target-value pair list are added to the language.", true)]
        protected void ParseCommaDelimitedIdentifierPairList(List<Tuple<Token, Token>> tokenPairs,
            TokenKind firstKind, TokenKind secondKind, TokenKind listTerminator)
        {
            ParseAndAppendIdentifierPair(firstKind, secondKind, tokenPairs);

            while (_currentToken.IsNot(listTerminator))
            {
                ExpectToken(TokenKind.SymbolComma);
                ParseAndAppendIdentifierPair(firstKind, secondKind, tokenPairs);
            }
        }

        /// <summary>
        /// Parses a pair of tokens of specified kinds and appends the pair to <paramref name="tokenPairs"/>.
        /// </summary>
        /// <remarks>
        /// This method is a placeholder for the (currently) unsupported command-argument-list-with-target-value-pairs pattern.
        /// Remove the Obsolete attribute and use this method.
        /// </remarks>
        /// <param name="firstKind"> The type of the first token in the pair</param>
        /// <param name="secondKind"> The type of the second token in the pair</param>
        /// <param name="tokenPairs"> The list of token pairs to append the new tokens to</param>
        [Obsolete("There is no command that takes a target-value pair list. Remove this attribute and use this method if commands that take a target-value pair list are added to the language.", true)]
        private void ParseAndAppendIdentifierPair(TokenKind firstKind, TokenKind secondKind, List<Tuple<Token, Token>> tokenPairs)
        {
            ConsumeAndExpectToken(firstKind);
            Token firstToken = _currentToken;

            ConsumeAndExpectToken(TokenKind.SymbolEqual);

            ConsumeAndExpectToken(secondKind);
            Token secondToken = _currentToken;

            tokenPairs.Add(new Tuple<Token, Token>(firstToken, secondToken));
            ConsumeToken();
        }

        /// <summary>
        /// Consumes a token and then expects the specified token kind.
        /// </summary>
        /// <param name="kind">The kind of token expected after consuming the token.</param>
        internal void ConsumeAndExpectToken(TokenKind kind)
        {
            ConsumeToken();
            ExpectToken(kind);
        }

        /// <summary>
        /// Consumes a token from the lexer to the parser if there is no next token available.
        /// Otherwise, the next token will become the current token.
        /// </summary>
        internal void ConsumeToken()
        {
            // A token taken by PeekNextToken must be handed out before anything new is lexed, or
            // that token would be skipped.
            if (_nextToken == null)
            {
                _currentToken = _lexer.Lex();
            }
            else
            {
                _currentToken = _nextToken;
                _nextToken = null;
            }
        }

        /// <summary>
        /// Throws an exception if the current token in the parser does not match <paramref name="kind"/>
        /// </summary>
        /// <param name="kind">Token kind to check against the current token.</param>
        /// <exception cref="CompileException">Thrown when the current token does not match <paramref name="kind"/></exception>
        internal void ExpectToken(TokenKind kind)
        {
            if (!_currentToken.Is(kind))
            {
                ParseError error = ParseError.UnexpectedToken;

                // A comment or the end of file where another token was expected get their own
                // error codes. The expected kind's name and the actual token are the format
                // arguments.
                if (_currentToken.Is(TokenKind.Comment))
                {
                    error = ParseError.UnexpectedComment;
                }
                else if (_currentToken.Is(TokenKind.EndOfFile))
                {
                    error = ParseError.UnexpectedEndOfFile;
                }

                ThrowParseException(error, _currentToken.Location, Token.GetTokenName(kind), _currentToken);
            }
        }

        /// <summary>
        /// Validates that the current token in the parser is either an opcode or an opcode flag and throws <see cref="CompileException"/> otherwise.
        /// </summary>
        /// <exception cref="CompileException">Thrown when the current token in the parser is not an opcode or an opcode flag</exception>
        protected void ExpectOpcodeOrOpcodeFlag()
        {
            if (!_currentToken.IsOpcode && !_currentToken.IsOpcodeFlag)
            {
                ThrowParseException(ParseError.UnknownOpcode, _currentToken.Location, _currentToken.Value);
            }
        }

        /// <summary>
        /// Sets the next token in the parser to one token beyond the current token
        /// and returns the next token.
        /// </summary>
        /// <returns>The next token.</returns>
        protected Token PeekNextToken()
        {
            // There is only one token of lookahead. Repeated peeks return the same token until
            // ConsumeToken takes it.
            _nextToken = _nextToken ?? _lexer.Lex();
            return _nextToken;
        }

        /// <summary>
        /// Throws a compile exception object from within the parser.
        /// </summary>
        /// <param name="error">The error type to throw.</param>
        /// <param name="location">The source location of the error.</param>
        /// <param name="formatArgs">The message format arguments.</param>
        protected void ThrowParseException(ParseError error, SourceLocation location, params object[] formatArgs)
        {
            // For user input the exception carries no source location. Every path throws, so
            // callers can rely on nothing after the call running.
            if (Options.FromUserInput)
            {
                throw new CompileException(error, formatArgs);
            }
            else
            {
                throw new CompileException(error, location, formatArgs);
            }
        }

        /// <summary>
        /// Throws a compile exception object from within the parser for an invalid opcode argument.
        /// </summary>
        /// <param name="unexpectedToken">The token that is unexpected.</param>
        /// <param name="opcodeToken">The opcode token.</param>
        /// <param name="expectedMessage">The expected argument message.</param>
        protected internal void ThrowInvalidCommandArgumentException(Token unexpectedToken, Token opcodeToken, string expectedMessage)
        {
            if (unexpectedToken.Is(TokenKind.EndOfFile))
            {
                ThrowParseException(ParseError.CommandArgumentMissing, unexpectedToken.Location, opcodeToken.Value, expectedMessage);
            }
            else
            {
                ThrowParseException(ParseError.CommandArgumentInvalid, unexpectedToken.Location, unexpectedToken.Value, expectedMessage);
            }
        }
    }
}
