/*
 * Checks how the private GetCommand splits reference text into SCPICommand records. Blocks end at
 * blank lines. Continuation lines join the field above them, and examples are sorted into command
 * or query lists by whether they contain a question mark.
 */
using System.Collections.Generic;
using Xunit;
using static Agilent.Vee.SCPITool.Tests.Conversion;

namespace Agilent.Vee.SCPITool.Tests
{
    public class GetCommandTests
    {
        [Fact]
        public void ReadsBlocksIntoCommands()
        {
            List<ConvertForm.SCPICommand> commands = GetCommand(
                "Syntax: [SOURce:]VOLTage[:LEVel] <voltage>\n" +
                "        [SOURce:]VOLTage[:LEVel]?\n" +
                "Description: Sets the output\n" +
                "voltage in volts.\n" +
                "Example: VOLT 5\n" +
                "VOLT?\n" +
                "VOLT 6\n" +
                "Example: VOLT 7\n" +
                "Example: VOLT? MAX\n" +
                "\n" +
                "Syntax:\n" +
                "MEASure:CURRent?\n" +
                "Response: Real\n" +
                "Example: MEAS:CURR?\n" +
                "Example: MEAS:CURR? MAX\n");

            // The blank line splits the text into exactly two commands.
            Assert.Equal(2, commands.Count);

            ConvertForm.SCPICommand level = commands[0];
            Assert.Equal("CommandAndQuery", level.commandForm);
            Assert.Equal("[SOURce:]VOLTage[:LEVel] <voltage>", level.commandSyntax);
            Assert.Equal("[SOURce:]VOLTage[:LEVel]?", level.querySyntax);
            // The continued description line is joined to the first with one space.
            Assert.Equal("Sets the output voltage in volts.", level.description);
            // Examples gathered from separate Example lines and continuation lines are joined with
            // newlines: VOLT 5, 6 and 7 go to commands, and VOLT? and VOLT? MAX go to queries.
            Assert.Equal("VOLT 5\nVOLT 6\nVOLT 7", level.commandExample);
            Assert.Equal("VOLT?\nVOLT? MAX", level.queryExample);

            ConvertForm.SCPICommand current = commands[1];
            Assert.Equal("QueryOnly", current.commandForm);
            // An empty Syntax line takes its syntax from the next line.
            Assert.Equal("MEASure:CURRent?", current.querySyntax);
            // A missing command syntax is an empty string, not null.
            Assert.Equal("", current.commandSyntax);
            Assert.Equal("Real", current.response);
            Assert.Equal("MEAS:CURR?\nMEAS:CURR? MAX", current.queryExample);
        }
    }
}
