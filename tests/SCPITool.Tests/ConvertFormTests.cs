/*
 * Checks the converter window's starting values and the XML definition built from reference text.
 * A three-block reference is converted, and the tests compare the root attributes, the
 * supported-instrument entry, the command tree, synopses, examples, parameters and shared enums
 * against fixed expectations. Further tests convert the same text without common commands and
 * check that a saved file reloads to the same XML as the shared static document.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using static Agilent.Vee.SCPITool.Tests.Conversion;

namespace Agilent.Vee.SCPITool.Tests
{
    public class ConvertFormTests
    {
        /// <summary>
        /// Blocks are separated by blank lines; the last block has a command and a query syntax
        /// line, and its second example sits on the line after "Example:".
        /// </summary>
        const string Reference =
            "Syntax: TRIGger:SOURce {BUS|IMMediate|EXTernal}\n" +
            "Description: Selects the trigger source.\n" +
            "Example: TRIG:SOUR BUS\n" +
            "\n" +
            "Syntax: MEASure:VOLTage?\n" +
            "Description: Measures the output voltage.\n" +
            "Response: Real\n" +
            "Example: MEAS:VOLT?\n" +
            "\n" +
            "Syntax: [SOURce:]VOLTage[:LEVel] <voltage>\n" +
            "        [SOURce:]VOLTage[:LEVel]?\n" +
            "Description: Sets the output voltage.\n" +
            "Example: VOLT 5\n" +
            "VOLT?\n";

        [Fact]
        public void WindowOpensWithSupportFieldsAndOption()
        {
            // Show creates the controls; the recursive Find followed by Single asserts each named
            // control exists exactly once.
            using (ConvertForm form = new ConvertForm())
            {
                form.Show();
                Assert.Equal("SelectForm", form.Text);
                Assert.Equal("AGxxx", form.Controls.Find("m_InstrumentTextBox", true).Single().Text);
                Assert.Equal("Instrumentco", form.Controls.Find("m_ManufacturerTextBox", true).Single().Text);
                Assert.Equal("1.0", form.Controls.Find("m_FirmwareLevelTextBox", true).Single().Text);
                CheckBox common = (CheckBox)form.Controls.Find("m_ifCommonCheckBox", true).Single();
                Assert.Equal("Include Common Commands?", common.Text);
                Assert.True(common.Checked);
                // Browse starts enabled while OK does not.
                Assert.True(form.Controls.Find("m_BrowseButton", true).Single().Enabled);
                Assert.False(form.Controls.Find("m_OKButton", true).Single().Enabled);
                form.Close();
            }
        }

        [Fact]
        public void ConvertsReferenceIntoOneScpidlDocument()
        {
            XmlDocument document = Convert(Reference).document;
            XmlElement root = document.DocumentElement;

            // The static document must be the very object the creator built, or later saves would
            // write a different tree.
            Assert.Same(document, ConvertForm.document);
            Assert.Equal("E3631A", root.GetAttribute("friendlyName"));
            Assert.Equal("Instrumentco", One(root, "s:Source/s:StandAloneDocument").GetAttribute("providerName"));
            XmlElement instrument = One(root, "s:SupportedInstruments/s:SupportedInstrument");
            Assert.Equal("Instrumentco", instrument.GetAttribute("Manufacturer"));
            Assert.Equal("E3631A", instrument.GetAttribute("Model"));
            Assert.Equal("1.0", instrument.GetAttribute("FirmwareLevel"));
            // Common commands are kept because includeCommon defaults to true.
            Assert.Equal(1, Select(root, "s:CommonCommands").Count);
            Assert.DoesNotContain(root.SelectNodes("//*").Cast<XmlElement>(), e => e.NamespaceURI != Ns);

            // SOURce is marked optional because the reference writes it as [SOURce:].
            Assert.Equal("MEASure SOURce(opt) TRIGger", Describe(Select(root, "s:SubsystemCommands/s:RootNode"), "mnemonic"));

            XmlElement trigger = One(root, "s:SubsystemCommands/s:RootNode[@mnemonic='TRIGger']/s:Node[@mnemonic='SOURce']/s:SubsystemCommand");
            Assert.Equal("CommandOnly", trigger.GetAttribute("commandForm"));
            Assert.Equal("Selects the trigger source.", One(trigger, "s:Synopsis").InnerText);
            Assert.Equal("TRIG:SOUR BUS", One(trigger, "s:Examples/s:Example[@targetCommandForm='CommandOnly']").InnerText);
            // The braced choice becomes an enum reference, and the enum's members keep the
            // mnemonics' case.
            Assert.Equal("BusImmExt", One(trigger, "s:CommandSyntaxes/s:CommandSyntax/s:Parameters/s:Parameter/s:Character/s:EnumRef").GetAttribute("name"));
            Assert.Equal("BUS IMMediate EXTernal", Describe(Select(root, "s:GlobalDefinitions/s:Enum[@name='BusImmExt']/s:Member"), "mnemonic"));

            XmlElement measure = One(root, "s:SubsystemCommands/s:RootNode[@mnemonic='MEASure']/s:Node[@mnemonic='VOLTage']/s:SubsystemCommand");
            Assert.Equal("QueryOnly", measure.GetAttribute("commandForm"));
            Assert.Equal("MEAS:VOLT?", One(measure, "s:Examples/s:Example[@targetCommandForm='QueryOnly']").InnerText);
            // The Response line of the block gives the query response type.
            Assert.Equal("Real", One(measure, "s:QuerySyntaxes/s:QuerySyntax/s:Responses/s:Response").GetAttribute("semanticType"));

            XmlElement level = One(root, "s:SubsystemCommands/s:RootNode[@mnemonic='SOURce']/s:Node[@mnemonic='VOLTage']/s:Node[@mnemonic='LEVel']/s:SubsystemCommand");
            // Both a command and a query syntax line in one block make the form CommandAndQuery.
            Assert.Equal("CommandAndQuery", level.GetAttribute("commandForm"));
            Assert.Equal("Sets the output voltage.", One(level, "s:Synopsis").InnerText);
            // "VOLT?" is filed as a query example and "VOLT 5" as a command example, in input
            // order.
            Assert.Equal(new[] { "CommandOnly:VOLT 5", "QueryOnly:VOLT?" },
                Select(level, "s:Examples/s:Example").Cast<XmlElement>().Select(e => e.GetAttribute("targetCommandForm") + ":" + e.InnerText));
            Assert.Equal("Real", One(level, "s:CommandSyntaxes/s:CommandSyntax/s:Parameters/s:Parameter[@name='voltage']").GetAttribute("semanticType"));
            // The <voltage> parameter is typed Real, and the query response carries the same name
            // and type.
            Assert.Equal("Real", One(level, "s:QuerySyntaxes/s:QuerySyntax/s:Responses/s:Response[@name='voltage']").GetAttribute("semanticType"));
        }

        [Fact]
        public void UntickedCommonCommandsAreLeftOut()
        {
            XmlDocument document = Convert(Reference, false).document;

            Assert.Empty(Select(document.DocumentElement, "s:CommonCommands"));
            // Dropping common commands leaves all three root nodes in place.
            Assert.Equal(3, Select(document.DocumentElement, "s:SubsystemCommands/s:RootNode").Count);
        }

        [Fact]
        public void SaveWritesTheShownDocument()
        {
            XMLCreater creater = Convert(Reference);
            // GetTempFileName creates an empty file, which Save overwrites; finally deletes it
            // even when an assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                creater.document.Save(file);
                XmlDocument saved = new XmlDocument();
                saved.Load(file);
                Assert.Equal(ConvertForm.document.OuterXml, saved.OuterXml);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
