/*
 * Feeds the SCPI scanner one line of syntax symbols plus two comment lines and checks every
 * token's type and text up to end of input. It also checks that peeking and reading return the
 * same token object.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using T = Agilent.Vee.SCPITool.SCPITokenType;

namespace Agilent.Vee.SCPITool.Tests
{
    public class ScannerTests
    {
        [Fact]
        public void TokenizesSyntaxSkipsCommentsAndEndsInEof()
        {
            SCPIScanner scanner = new SCPIScanner(new StringReader(
                "[SOURce:]VOLTage{ON|OFF},<n>? * ; skipped {\n# skipped too <\nEND"));

            List<SCPIToken> tokens = new List<SCPIToken>();
            SCPIToken token;
            do
            {
                SCPIToken peeked = scanner.PeekNextToken();
                token = scanner.GetNextToken();
                // Peeking does not consume: the token peeked is the same object the next read
                // returns.
                Assert.Same(peeked, token);
                tokens.Add(token);
            }
            while (token != SCPIToken.EofToken);

            Assert.Equal(new[]
            {
                T.LeftSquareBracket, T.Command, T.Colon, T.RightSquareBracket, T.Command,
                T.LeftBraces, T.Command, T.VerticalBar, T.Command, T.RightBraces, T.Comma,
                T.LeftTriangleBrackets, T.Command, T.RightTriangleBrackets, T.Query, T.Asterisk,
                T.Command, T.Eof
            }, tokens.Select(t => t.TokenType).ToArray());
            // Take(17) leaves out the end-of-input token; END on the last line scans as a Command.
            Assert.Equal("[ SOURce : ] VOLTage { ON | OFF } , < n > ? * END",
                string.Join(" ", tokens.Take(17).Select(t => t.Lexeme)));
            // Reading past the end keeps returning the shared EofToken.
            Assert.Same(SCPIToken.EofToken, scanner.GetNextToken());
        }
    }
}
