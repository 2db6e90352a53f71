/*
 * Lists the kinds of token a SCPI syntax string can break into: bracket and separator characters,
 * command and query words, literals, integers and end of input.
 */
namespace Agilent.Vee.SCPITool
{
    enum SCPITokenType
    {
        Undefined,
        Unrecognized,
        LeftBraces,
        RightBraces,
        LeftSquareBracket,
        RightSquareBracket,
        LeftTriangleBrackets,
        RightTriangleBrackets,
        VerticalBar,
        Colon,
        Comma,
        Command,
        OptionalCommand,
        Query,
        Asterisk,
        StringLiteral,
        Integer,
        Eof
    }
}
