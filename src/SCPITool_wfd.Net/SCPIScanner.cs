/*
 * Breaks SCPI definition text from a StringReader into tokens and stamps each with its 1-based
 * line and column. GetNextToken and PeekNextToken share a one-token lookahead buffer, and both
 * fall through to ScanForNextToken when it is empty. The scanner skips whitespace, ';' and '#'
 * line comments and unknown characters. It reads runs of word characters as Command tokens and
 * returns the listed punctuation marks as single-character tokens. When the input runs out it
 * returns the shared SCPIToken.EofToken.
 */
using System;
using System.IO;
using System.Text;

namespace Agilent.Vee.SCPITool
{
    class SCPIScanner
    {
        /// <summary>
        /// Columns a tab advances; tabs are not aligned to stops, so a tab at column 3 moves the
        /// position to column 7.
        /// </summary>
        private const int TabSize = 4;

        private StringReader m_input;
        /// <summary>
        /// One-token lookahead filled by PeekNextToken and drained by GetNextToken; null means
        /// nothing is buffered.
        /// </summary>
        private SCPIToken m_nextToken;
        private int m_currentLine;
        private int m_currentColumn;

        public SCPIScanner(StringReader input)
        {
            m_input = input;
            m_currentLine = 1;
            m_currentColumn = 1;
        }


        /// <summary>
        /// Returns the buffered token if a peek left one, otherwise scans a fresh one, so a peek
        /// followed by a get yields the same token object.
        /// </summary>
        public SCPIToken GetNextToken()
        {
            SCPIToken token;

            if (m_nextToken != null)
            {
                token = m_nextToken;
                m_nextToken = null;
            }
            else
            {
                token = ScanForNextToken();
            }

            return token;
        }

        /// <summary>
        /// Scans at most once per lookahead: repeated peeks return the same buffered token until
        /// GetNextToken consumes it.
        /// </summary>
        public SCPIToken PeekNextToken()
        {
            if (m_nextToken == null)
            {
                m_nextToken = ScanForNextToken();
            }

            return m_nextToken;
        }

        /// <summary>
        /// Loops past characters that produce no token and returns on the first token found.
        /// </summary>
        private SCPIToken ScanForNextToken()
        {
           while (m_input.Peek() != -1)
            {
                SCPIToken retToken;
                char chr = (char)m_input.Peek();
                // A letter of either case, '_', '&' or '-' starts a word; its position is captured
                // before ReadCommand advances the column.
                if (IsValidStartCharForCommand(chr)) 
                {
                    retToken = CreateTokenHelper(SCPITokenType.Command, String.Empty, m_currentLine, m_currentColumn);
                    ReadCommand(retToken);
                    return retToken;
                }
                else if (IsInterger(chr))
                {
                    // A word starting with a digit is read by ReadCommand too, which sets the type
                    // to Command, so '2ND' comes back as a Command token with lexeme '2ND'.
                    retToken = CreateTokenHelper(SCPITokenType.Integer);
                    ReadCommand(retToken);
                    return retToken;
                }
                else
                {

                    // Anything else is consumed here; characters with no case below, '\r' among
                    // them, are dropped without moving the column.
                    char chr1 = (char)m_input.Read();

                    switch (chr1)
                    {

                        case '\t':
                            m_currentColumn += TabSize;
                            break;

                        case ' ':
                            m_currentColumn++;
                            break;

                        case '\n':
                            UpdateSourcePositionForNewLine();
                            break;

                        // ';' and '#' start a comment: the rest of the line, including its
                        // newline, is discarded and the position moves to the start of the next
                        // line.
                        case ';':
                        case '#':
                            m_input.ReadLine();
                            UpdateSourcePositionForNewLine();
                            break;

                        // Solo character tokens.
                        // Easy cases.
                        case '*':
                            // Each single-character token is stamped before the column advances,
                            // so in ':MEAS' starting at column 1 the Colon is at column 1 and the
                            // word MEAS at column 2.
                            retToken = CreateTokenHelper(SCPITokenType.Asterisk);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case '<':
                            retToken = CreateTokenHelper(SCPITokenType.LeftTriangleBrackets);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case '>':
                            retToken = CreateTokenHelper(SCPITokenType.RightTriangleBrackets);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case ':':
                            retToken = CreateTokenHelper(SCPITokenType.Colon);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case ',':
                            retToken = CreateTokenHelper(SCPITokenType.Comma);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case '?':
                            retToken = CreateTokenHelper(SCPITokenType.Query);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case '{':
                            retToken = CreateTokenHelper(SCPITokenType.LeftBraces);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case '}':
                            retToken = CreateTokenHelper(SCPITokenType.RightBraces);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case '[':
                            retToken = CreateTokenHelper(SCPITokenType.LeftSquareBracket);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case ']':
                            retToken = CreateTokenHelper(SCPITokenType.RightSquareBracket);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        case '|':
                            retToken = CreateTokenHelper(SCPITokenType.VerticalBar);
                            retToken.Lexeme = chr1.ToString();
                            m_currentColumn++;
                            return retToken;

                        default:
                            break;
                    }
                }
            }

            // Reached only once the input is exhausted; every later call returns this same
            // instance too.
            return SCPIToken.EofToken;
        }

        private SCPIToken CreateTokenHelper(SCPITokenType tokenType)
        {
            return CreateTokenHelper(tokenType, string.Empty);
        }

        private SCPIToken CreateTokenHelper(SCPITokenType tokenType, string lexeme)
        {
            return CreateTokenHelper(tokenType, lexeme, m_currentLine, m_currentColumn);
        }

        /// <summary>
        /// All tokens are built here; the shorter overloads stamp the scanner's current line and
        /// column.
        /// </summary>
        private static SCPIToken CreateTokenHelper(
                                        SCPITokenType tokenType, 
                                        string lexeme, 
                                        int line, int column)
        {
            SCPIToken newToken = new SCPIToken();
            newToken.TokenType = tokenType;
            newToken.Lexeme = lexeme;
            newToken.Line = line;
            newToken.Column = column;

            return newToken;
        }

        private void UpdateSourcePositionForNewLine()
        {
            m_currentLine++;
            m_currentColumn = 1;
        }

        /// <summary>
        /// The character is lowered first, so 'A' to 'Z' pass as well as 'a' to 'z', '_', '&amp;'
        /// and '-'.
        /// </summary>
        private static bool IsValidStartCharForCommand(char aChar)
        {
            char theChar = Char.ToLowerInvariant(aChar);
            if (theChar >= 'a' && theChar <= 'z'|| theChar == '_' || theChar == '&' || theChar =='-')
                return true;
            else return false;
        }

        private static bool IsInterger(char aChar)
        {
            if (aChar >= '0' && aChar <= '9')
                return true;
            else return false;
        }

        /// <summary>
        /// Word body characters are the start set plus digits, so 'CH1' reads as one word.
        /// </summary>
        private static bool IsValidCommandChar(char aChar)
        {
            if (aChar >= '0' && aChar <= '9')
                return true;
            return IsValidStartCharForCommand(aChar);

        }

        /// <summary>
        /// Read SCPI command string.
        /// </summary>
        /// <param name="token"></param>
        private void ReadCommand(SCPIToken token)
        {
            StringBuilder commandLiteral = new StringBuilder();
            token.TokenType = SCPITokenType.Command;

            int chr;
            while ((chr = m_input.Peek()) != -1)
            {
                if (!IsValidCommandChar((char)chr))
                    break;

                commandLiteral.Append((char)m_input.Read());
                m_currentColumn++;
            }
            token.Lexeme = commandLiteral.ToString();
        }

        /// <summary>
        /// Same scan as ReadCommand but types the token OptionalCommand; it reads straight from the
        /// reader and does not consult the lookahead buffer.
        /// </summary>
        public void ReadOptionalCommand(SCPIToken token)
        {
            StringBuilder commandLiteral = new StringBuilder();
            token.TokenType = SCPITokenType.OptionalCommand;

            int chr;
            while ((chr = m_input.Peek()) != -1)
            {
                if (!IsValidCommandChar((char)chr))
                    break;

                commandLiteral.Append((char)m_input.Read());
                m_currentColumn++;
            }
            token.Lexeme = commandLiteral.ToString();
        }

        /// <summary>
        /// Read quotes string.
        /// </summary>
        /// <returns></returns>
        private string ReadStringLiteral()
        {
            StringBuilder stringLiteral = new StringBuilder();
            char delimiter = (char)m_input.Read();
            m_currentColumn++;

            char prevChar = '\0';
            while (m_input.Peek() != -1)
            {
                char currentChar = (char)m_input.Read();
                m_currentColumn++;

                if (currentChar != '\n')
                {
                    if (currentChar == delimiter && prevChar != '\\')
                    {
                        break;
                    }

                    stringLiteral.Append(currentChar);
                }
                prevChar = currentChar;
            }

            return stringLiteral.ToString();
        }
    }
}
