/*
 * Converts syntax lines with parameter lists and checks the Parameter elements that result. One
 * test covers names, types and shapes: lists, repeats and nested optional parameters. The other
 * covers how braced choices become enums shared across commands or become parameter-type
 * references.
 */
using System.Xml;
using Xunit;
using static Agilent.Vee.SCPITool.Tests.Conversion;

namespace Agilent.Vee.SCPITool.Tests
{
    public class ParameterTests
    {
        static XmlElement Parameters(XmlDocument document, string rootNode)
        {
            return One(document.DocumentElement,
                "s:SubsystemCommands/s:RootNode[@mnemonic='" + rootNode + "']//s:SubsystemCommand/*/*/s:Parameters");
        }

        [Fact]
        public void NamesTypesAndShapesOfParameters()
        {
            XmlDocument document = Convert(
                "Syntax: APPLy <voltage>,<current>,<mode>,<integer>,<foo>\n" +
                "Syntax: ROUTe:CLOSe <ch_list>\n" +
                "Syntax: DATA <value>{,<value>}\n" +
                "Syntax: MEASure:VOLTage? [<range>[,<resolution>]]\n").document;

            // <integer> becomes a parameter named parameter of type Integer, while the
            // unrecognised <foo> stays String.
            Assert.Equal("voltage:Real current:Real mode:String parameter:Integer foo:String",
                Describe(Parameters(document, "APPLy").ChildNodes, "name"));
            XmlElement route = Parameters(document, "ROUTe");
            Assert.Equal("ChannelList:String", Describe(route.ChildNodes, "name"));
            // <ch_list> is renamed ChannelList and carries a ChannelList expression.
            Assert.Equal(1, Select(route, "s:Parameter/s:Expression/s:ChannelList").Count);
            // The <value>{,<value>} pattern collapses into one Parameter with repeat *.
            Assert.Equal("value:Real(*)", Describe(Parameters(document, "DATA").ChildNodes, "name"));
            // In nested brackets both parameters are optional; range is Real and resolution is
            // String.
            Assert.Equal("range:Real(opt) resolution:String(opt)", Describe(Parameters(document, "MEASure").ChildNodes, "name"));
        }

        [Fact]
        public void EnumeratedParametersShareAndNameEnums()
        {
            XmlDocument document = Convert(
                "Syntax: TRIGger:SOURce {BUS|IMMediate|EXTernal}\n" +
                "Syntax: ARM:SOURce {BUS|IMM|EXT}\n" +
                "Syntax: OUTPut {ON|OFF}\n" +
                "Syntax: DISPlay {ON|OFF|none}\n" +
                "Syntax: CHANnel {1|2}\n" +
                "Syntax: SLOT {1|2|none}\n" +
                "Syntax: POWer {ON|OFF}\n" +
                "        POWer?\n").document;
            XmlElement root = document.DocumentElement;

            // The expected enum names in document order.
            Assert.Equal("OnOff BusImmExt OnOff1 E12 E121",
                Describe(Select(root, "s:GlobalDefinitions/s:Enum"), "name"));
            foreach (string rootNode in new[] { "TRIGger", "ARM" })
            {
                // Long and short spellings of the same members share the one BusImmExt enum.
                Assert.Equal("BusImmExt", One(Parameters(document, rootNode), "s:Parameter[@semanticType='Enum']/s:Character/s:EnumRef").GetAttribute("name"));
            }
            Assert.Equal("OnOff1", One(Parameters(document, "DISPlay"), "s:Parameter/s:Character/s:EnumRef").GetAttribute("name"));
            Assert.Equal("E12", One(Parameters(document, "CHANnel"), "s:Parameter/s:Character/s:EnumRef").GetAttribute("name"));
            // A plain {ON|OFF} becomes a ParameterTypeRef to OnOff rather than an enum.
            Assert.Equal("OnOff", One(Parameters(document, "OUTPut"), "s:Parameter[@semanticType='ParameterType']/s:ParameterTypeRef").GetAttribute("name"));
            Assert.Equal("E121", One(Parameters(document, "SLOT"), "s:Parameter/s:Character/s:EnumRef").GetAttribute("name"));
            // The query of an {ON|OFF} command also responds through the OnOff parameter type.
            Assert.Equal("OnOff", One(root, "s:SubsystemCommands/s:RootNode[@mnemonic='POWer']/s:SubsystemCommand/s:QuerySyntaxes/s:QuerySyntax/s:Responses/s:Response[@semanticType='ParameterType']/s:ParameterTypeRef").GetAttribute("name"));
        }
    }
}
