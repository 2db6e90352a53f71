/*
 * Converts seven syntax lines and checks the node tree they form. Short and long spellings merge
 * into one node, brackets make a node optional, and [1|2] or <n> suffixes land on the node.
 */
using System.Xml;
using Xunit;
using static Agilent.Vee.SCPITool.Tests.Conversion;

namespace Agilent.Vee.SCPITool.Tests
{
    public class NodeTreeTests
    {
        [Fact]
        public void BuildsOptionalSuffixedAndMergedNodes()
        {
            XmlNode commands = Convert(
                "Syntax: [SOURce:]VOLTage[:LEVel] <voltage>\n" +
                "Syntax: SOUR:VOLT:PROTection <voltage>\n" +
                "Syntax: OUTP[1|2]:STATe\n" +
                "Syntax: OUTPut[1|2]:PROTection:CLEar\n" +
                "Syntax: CALCulate<n>:AVERage\n" +
                "Syntax: MEASure:CURRent:DC?\n" +
                "Syntax: MEASure:CURRent:AC?\n").subSystemNode;

            // OUTP[1|2] and OUTPut[1|2] merge into one OUTPut with suffix "1 2", <n> becomes
            // suffix *, and SOUR in the second line joins the optional SOURce.
            Assert.Equal("CALCulate<*> MEASure OUTPut<1 2> SOURce(opt)", Describe(Select(commands, "s:RootNode"), "mnemonic"));
            Assert.Equal("AVERage", Describe(Select(commands, "s:RootNode[@mnemonic='CALCulate']/s:Node"), "mnemonic"));
            Assert.Equal("PROTection STATe", Describe(Select(commands, "s:RootNode[@mnemonic='OUTPut']/s:Node"), "mnemonic"));
            Assert.Equal("VOLTage", Describe(Select(commands, "s:RootNode[@mnemonic='SOURce']/s:Node"), "mnemonic"));
            // Only SOURce has a VOLTage child, so this path reaches one set of children.
            Assert.Equal("LEVel(opt) PROTection", Describe(Select(commands, "s:RootNode/s:Node[@mnemonic='VOLTage']/s:Node"), "mnemonic"));
            Assert.Equal("AC DC", Describe(Select(commands, "s:RootNode[@mnemonic='MEASure']/s:Node/s:Node"), "mnemonic"));
            // Merged nodes do not merge commands: each of the seven syntax lines yields its own
            // SubsystemCommand.
            Assert.Equal(7, Select(commands, "//s:SubsystemCommand").Count);
        }
    }
}
