/*
 * Converts a plain-text SCPI command listing into an XML command tree, shows it indented in the
 * rich text box, and lets the user save it. The Browse handler builds a base document through
 * XMLCreater, then GetCommand splits the text into SCPICommand records. InsertSCPICommand places
 * each record: SplitSyntax turns its header into mnemonic nodes, InsertNewSCPIXmlNode merges them
 * by short form, InsertSubsystemCommand adds synopsis and examples, and ParseParameters builds
 * Parameter elements while registering Enum definitions under GlobalDefinitions. The static fields
 * document, xmlCreater and m_scanner are shared by every helper, and the parsing helpers all
 * advance the same scanner. Each helper must therefore stop just past its own construct. After
 * insertion the tree is sorted by mnemonic before it is rendered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Agilent.Vee;

namespace Agilent.Vee.SCPITool
{
    public class ConvertForm : Form
    {

        /// <summary>
        /// One parsed listing entry as produced by GetCommand; commandForm holds exactly
        /// "CommandOnly", "QueryOnly" or "CommandAndQuery", or stays empty when no syntax line was
        /// seen.
        /// </summary>
        internal struct SCPICommand
        {
            public string commandForm;      // Command Only,Query Only ,CommandAndQuery
            /// <summary>
            /// Syntax line without a question mark; querySyntax holds the one containing "?".
            /// </summary>
            public string commandSyntax;
            public string querySyntax;
            public string description;
            /// <summary>
            /// Example lines joined with "\n" and trimmed when the record is flushed; lines
            /// containing "?" go to queryExample for CommandAndQuery entries.
            /// </summary>
            public string commandExample;
            public string queryExample;
            /// <summary>
            /// Text after "Response:" plus unlabeled continuation lines appended with no separator;
            /// InsertQueryonlyResponse uses it as the response semanticType.
            /// </summary>
            public string response;
        }

        /// <summary>
        /// One mnemonic level of a command header, produced by SplitSyntax and consumed by
        /// InsertNewSCPIXmlNode.
        /// </summary>
        internal struct SyntaxItem
        {
            public string item;
            /// <summary>
            /// True when the mnemonic sat inside square brackets, for example the LEV level of a
            /// header like VOLT[:LEV].
            /// </summary>
            public bool isOptional;
            /// <summary>
            /// Either a space-separated list of allowed suffix values or "*" when only a single
            /// value was found; empty when the header carried none.
            /// </summary>
            public string suffix;
        }

        /// <summary>
        /// Tells GetCommand which labeled section an unlabeled line continues; NewToken is the
        /// start state and the state right after a record is flushed.
        /// </summary>
        internal enum RetrieveCommandStatus
        {
            WaitForSyntax,
            WaitForDescription,
            WaitForResponse,
            WaitForExamples,
            NewToken,
        }

        /// <summary>
        /// Namespace URI given to every element this form creates, and bound to the prefix
        /// "default" in each XPath query so that lookups match those elements.
        /// </summary>
        private static string m_namespace = SCPIkeyWords.c_SCPIDefineNamespace;

        /// <summary>
        /// Created anew on each Browse; the Save handler writes its document, which is why Save
        /// stays disabled until Browse has run.
        /// </summary>
        static XMLCreater xmlCreater = null;

        /// <summary>
        /// Single shared token cursor: SplitSyntax and ParseParameters replace it, and GetSuffix,
        /// ParseLeftSquareBracket, ParseLeftBraces and the other helpers continue consuming from
        /// wherever the caller left it.
        /// </summary>
        private static SCPIScanner m_scanner;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button m_BrowseButton;
        private System.Windows.Forms.SaveFileDialog m_saveFileDialog;
        private System.Windows.Forms.OpenFileDialog m_openFileDialog;
        private System.Windows.Forms.Button m_OKButton;
        private System.Windows.Forms.RichTextBox m_richTextBox;
        private System.Windows.Forms.TextBox m_InstrumentTextBox;
        private System.Windows.Forms.Label m_InstrumentLabel;
        private System.Windows.Forms.GroupBox m_supportGroupBox;
        private System.Windows.Forms.Label m_ManufacturerLabel;
        private System.Windows.Forms.TextBox m_ManufacturerTextBox;
        private System.Windows.Forms.Label m_FirmwareLevelLabel;
        private System.Windows.Forms.TextBox m_FirmwareLevelTextBox;
        private System.Windows.Forms.CheckBox m_ifCommonCheckBox;
        private System.Windows.Forms.GroupBox m_optionGroupBox;

        public ConvertForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Releases designer-created components only on an explicit dispose, then lets the base
        /// form release its own handles.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: Save starts disabled, the instrument, manufacturer and firmware boxes
        /// get default text, and the common-commands option starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_BrowseButton = new System.Windows.Forms.Button();
            this.m_saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.m_openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.m_OKButton = new System.Windows.Forms.Button();
            this.m_richTextBox = new System.Windows.Forms.RichTextBox();
            this.m_InstrumentTextBox = new System.Windows.Forms.TextBox();
            this.m_InstrumentLabel = new System.Windows.Forms.Label();
            this.m_supportGroupBox = new System.Windows.Forms.GroupBox();
            this.m_FirmwareLevelLabel = new System.Windows.Forms.Label();
            this.m_FirmwareLevelTextBox = new System.Windows.Forms.TextBox();
            this.m_ManufacturerLabel = new System.Windows.Forms.Label();
            this.m_ManufacturerTextBox = new System.Windows.Forms.TextBox();
            this.m_ifCommonCheckBox = new System.Windows.Forms.CheckBox();
            this.m_optionGroupBox = new System.Windows.Forms.GroupBox();
            this.m_supportGroupBox.SuspendLayout();
            this.m_optionGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_BrowseButton
            // 
            this.m_BrowseButton.Location = new System.Drawing.Point(8, 104);
            this.m_BrowseButton.Name = "m_BrowseButton";
            this.m_BrowseButton.Size = new System.Drawing.Size(75, 23);
            this.m_BrowseButton.TabIndex = 0;
            this.m_BrowseButton.Text = "Browse...";
            this.m_BrowseButton.UseVisualStyleBackColor = true;
            this.m_BrowseButton.Click += new System.EventHandler(this.m_BrowseButton_Click);
            // 
            // m_saveFileDialog
            // 
            this.m_saveFileDialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
            // 
            // m_openFileDialog
            // 
            this.m_openFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            // 
            // m_OKButton
            // 
            this.m_OKButton.Enabled = false;
            this.m_OKButton.Location = new System.Drawing.Point(96, 104);
            this.m_OKButton.Name = "m_OKButton";
            this.m_OKButton.Size = new System.Drawing.Size(75, 23);
            this.m_OKButton.TabIndex = 1;
            this.m_OKButton.Text = "Save";
            this.m_OKButton.UseVisualStyleBackColor = true;
            this.m_OKButton.Click += new System.EventHandler(this.m_OKButton_Click);
            // 
            // m_richTextBox
            // 
            this.m_richTextBox.Location = new System.Drawing.Point(0, 136);
            this.m_richTextBox.Name = "m_richTextBox";
            this.m_richTextBox.Size = new System.Drawing.Size(696, 304);
            this.m_richTextBox.TabIndex = 2;
            this.m_richTextBox.Text = "";
            // 
            // m_InstrumentTextBox
            // 
            this.m_InstrumentTextBox.Location = new System.Drawing.Point(8, 40);
            this.m_InstrumentTextBox.Name = "m_InstrumentTextBox";
            this.m_InstrumentTextBox.Size = new System.Drawing.Size(100, 20);
            this.m_InstrumentTextBox.TabIndex = 3;
            this.m_InstrumentTextBox.Text = "AGxxx";
            // 
            // m_InstrumentLabel
            // 
            this.m_InstrumentLabel.AutoSize = true;
            this.m_InstrumentLabel.Location = new System.Drawing.Point(8, 16);
            this.m_InstrumentLabel.Name = "m_InstrumentLabel";
            this.m_InstrumentLabel.Size = new System.Drawing.Size(85, 13);
            this.m_InstrumentLabel.TabIndex = 4;
            this.m_InstrumentLabel.Text = "Instrument name";
            // 
            // m_supportGroupBox
            // 
            this.m_supportGroupBox.Controls.Add(this.m_FirmwareLevelLabel);
            this.m_supportGroupBox.Controls.Add(this.m_FirmwareLevelTextBox);
            this.m_supportGroupBox.Controls.Add(this.m_ManufacturerLabel);
            this.m_supportGroupBox.Controls.Add(this.m_ManufacturerTextBox);
            this.m_supportGroupBox.Controls.Add(this.m_InstrumentLabel);
            this.m_supportGroupBox.Controls.Add(this.m_InstrumentTextBox);
            this.m_supportGroupBox.Location = new System.Drawing.Point(8, 8);
            this.m_supportGroupBox.Name = "m_supportGroupBox";
            this.m_supportGroupBox.Size = new System.Drawing.Size(384, 80);
            this.m_supportGroupBox.TabIndex = 9;
            this.m_supportGroupBox.TabStop = false;
            this.m_supportGroupBox.Text = "Set Support Information";
            // 
            // m_FirmwareLevelLabel
            // 
            this.m_FirmwareLevelLabel.AutoSize = true;
            this.m_FirmwareLevelLabel.Location = new System.Drawing.Point(256, 16);
            this.m_FirmwareLevelLabel.Name = "m_FirmwareLevelLabel";
            this.m_FirmwareLevelLabel.Size = new System.Drawing.Size(75, 13);
            this.m_FirmwareLevelLabel.TabIndex = 12;
            this.m_FirmwareLevelLabel.Text = "FirmwareLevel";
            // 
            // m_FirmwareLevelTextBox
            // 
            this.m_FirmwareLevelTextBox.Location = new System.Drawing.Point(256, 40);
            this.m_FirmwareLevelTextBox.Name = "m_FirmwareLevelTextBox";
            this.m_FirmwareLevelTextBox.Size = new System.Drawing.Size(100, 20);
            this.m_FirmwareLevelTextBox.TabIndex = 11;
            this.m_FirmwareLevelTextBox.Text = "1.0";
            // 
            // m_ManufacturerLabel
            // 
            this.m_ManufacturerLabel.AutoSize = true;
            this.m_ManufacturerLabel.Location = new System.Drawing.Point(136, 16);
            this.m_ManufacturerLabel.Name = "m_ManufacturerLabel";
            this.m_ManufacturerLabel.Size = new System.Drawing.Size(70, 13);
            this.m_ManufacturerLabel.TabIndex = 10;
            this.m_ManufacturerLabel.Text = "Manufacturer";
            // 
            // m_ManufacturerTextBox
            // 
            this.m_ManufacturerTextBox.Location = new System.Drawing.Point(136, 40);
            this.m_ManufacturerTextBox.Name = "m_ManufacturerTextBox";
            this.m_ManufacturerTextBox.Size = new System.Drawing.Size(100, 20);
            this.m_ManufacturerTextBox.TabIndex = 9;
            this.m_ManufacturerTextBox.Text = "Instrumentco";
            // 
            // m_ifCommonCheckBox
            // 
            this.m_ifCommonCheckBox.AutoSize = true;
            this.m_ifCommonCheckBox.Checked = true;
            this.m_ifCommonCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_ifCommonCheckBox.Location = new System.Drawing.Point(24, 32);
            this.m_ifCommonCheckBox.Name = "m_ifCommonCheckBox";
            this.m_ifCommonCheckBox.Size = new System.Drawing.Size(166, 17);
            this.m_ifCommonCheckBox.TabIndex = 10;
            this.m_ifCommonCheckBox.Text = "Include Common Commands?";
            this.m_ifCommonCheckBox.UseVisualStyleBackColor = true;
            // 
            // m_optionGroupBox
            // 
            this.m_optionGroupBox.Controls.Add(this.m_ifCommonCheckBox);
            this.m_optionGroupBox.Location = new System.Drawing.Point(424, 8);
            this.m_optionGroupBox.Name = "m_optionGroupBox";
            this.m_optionGroupBox.Size = new System.Drawing.Size(216, 80);
            this.m_optionGroupBox.TabIndex = 11;
            this.m_optionGroupBox.TabStop = false;
            this.m_optionGroupBox.Text = "Option";
            // 
            // ConvertForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(698, 440);
            this.Controls.Add(this.m_optionGroupBox);
            this.Controls.Add(this.m_supportGroupBox);
            this.Controls.Add(this.m_richTextBox);
            this.Controls.Add(this.m_OKButton);
            this.Controls.Add(this.m_BrowseButton);
            this.Name = "ConvertForm";
            this.Text = "SelectForm";
            this.m_supportGroupBox.ResumeLayout(false);
            this.m_supportGroupBox.PerformLayout();
            this.m_optionGroupBox.ResumeLayout(false);
            this.m_optionGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Taken from xmlCreater in the Browse handler; every CreateElement and XPath helper below
        /// reads it, so none of them may run before Browse assigns it.
        /// </summary>
        public static XmlDocument document;

        /// <summary>
        /// Routes one record by commandForm. parentXmlNode is passed by ref, so
        /// InsertNewSCPIXmlNode moves it to the deepest mnemonic node and InsertSubsystemCommand
        /// moves it on to the SubsystemCommand element. Syntaxes and responses therefore land
        /// inside that element. A record with an empty or unknown form, such as the trailing record
        /// GetCommand adds for an empty file, inserts nothing.
        /// </summary>
        private static void InsertSCPICommand(SCPICommand command, XmlElement parentXmlNode)
        {
            string querySyntax = command.querySyntax;
            string commandSyntax = command.commandSyntax;
            string commandParameter = string.Empty;
            string queryParameter = string.Empty;
            List<SyntaxItem> commandSyntaxItems = new List<SyntaxItem>();
            List<SyntaxItem> querySyntaxItems = new List<SyntaxItem>();
            switch (command.commandForm)
            {
                case "CommandOnly":
                    // Splits the header from the parameter text; the header becomes tree nodes
                    // before the SubsystemCommand is added beneath the last of them.
                    SplitSyntax(commandSyntax, out commandSyntaxItems, out commandParameter);
                    InsertNewSCPIXmlNode(commandSyntaxItems, ref parentXmlNode);
                    InsertSubsystemCommand(command, ref parentXmlNode);

                    if (commandParameter != string.Empty)
                    {
                        // ParseParameters returns a CommandSyntaxes wrapper that holds one
                        // Parameters list; it is only built when text followed the header.
                        XmlElement commandSyntaxesNode = ParseParameters(commandParameter, false, ref parentXmlNode);
                        parentXmlNode.AppendChild(commandSyntaxesNode);
                    }
                    break;
                case "QueryOnly":

                    SplitSyntax(querySyntax, out querySyntaxItems, out queryParameter);
                    InsertNewSCPIXmlNode(querySyntaxItems, ref parentXmlNode);
                    InsertSubsystemCommand(command, ref parentXmlNode);

                    if (queryParameter != string.Empty)
                    {
                        XmlElement querySyntaxesNode = ParseParameters(queryParameter, true, ref parentXmlNode);
                        parentXmlNode.AppendChild(querySyntaxesNode);
                    }

                    // Runs after the query syntax is attached, so the response is placed into that
                    // QuerySyntax rather than into a fresh one.
                    InsertQueryonlyResponse(command, ref parentXmlNode);
                    break;
                case "CommandAndQuery":
                    // Both syntaxes are split, but only the command header builds the tree, so the
                    // query header is placed under the same mnemonic path.
                    SplitSyntax(commandSyntax, out commandSyntaxItems, out commandParameter);
                    SplitSyntax(querySyntax, out querySyntaxItems, out queryParameter);
                    InsertNewSCPIXmlNode(commandSyntaxItems, ref parentXmlNode);
                    InsertSubsystemCommand(command, ref parentXmlNode);

                    if (commandParameter != string.Empty)
                    {
                        XmlElement commandSyntaxesNode = ParseParameters(commandParameter, false, ref parentXmlNode);
                        parentXmlNode.AppendChild(commandSyntaxesNode);
                    }

                    if (queryParameter != string.Empty)
                    {
                        XmlElement querySyntaxesNode = ParseParameters(queryParameter, true, ref parentXmlNode);
                        parentXmlNode.AppendChild(querySyntaxesNode);
                    }
                    // Derives the query response from the first Parameter found beneath the
                    // SubsystemCommand, mirroring the setting type for the query.
                    InsertCommandAndQueryResponse(parentXmlNode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Line-based state machine over the listing. A "Syntax:" line starts a record, and the one
        /// being collected is flushed first. Unlabeled lines extend whichever section commandStatus
        /// names. For example, "Syntax: :OUTP &lt;bool&gt;" followed by a bare line ":OUTP?" gives
        /// one CommandAndQuery record. Two consecutive "Syntax:" lines instead give two records, a
        /// CommandOnly one and a QueryOnly one, and InsertSubsystemCommand later merges them.
        /// </summary>
        private static List<SCPICommand> GetCommand(StreamReader sr)
        {
            string description = string.Empty;
            string currentLine = string.Empty;
            string commandForm = string.Empty;
            string tempSyntex = string.Empty;
            string commandSyntax = string.Empty;
            string querySyntax = string.Empty;
            string commandExample = string.Empty;
            string queryExample = string.Empty;
            string response = string.Empty;
            RetrieveCommandStatus commandStatus = RetrieveCommandStatus.NewToken;
            List<SCPICommand> SCPICommands = new List<SCPICommand>();
            while ((currentLine = sr.ReadLine()) != null)
            {
                // Only truly empty lines are skipped here; whitespace-only lines fall through to
                // the state switch, where a description gains a trailing space.
                if (currentLine.Length == 0)
                {
                    continue;
                }
                // Labels are found with Contains, so they match anywhere in a line, and "Syntax:"
                // is tested before the other labels, so a line holding several labels is treated
                // as a syntax line.
                if ((currentLine.Contains("Syntax:")))
                {
                    // Any state but NewToken means a record is in progress; it is stored and every
                    // accumulator is reset before the new syntax is read.
                    if (commandStatus != RetrieveCommandStatus.NewToken)
                    {
                        SCPICommand command = new SCPICommand();
                        command.commandForm = commandForm;
                        command.commandSyntax = commandSyntax;
                        command.querySyntax = querySyntax;
                        command.description = description;
                        command.commandExample = commandExample.Trim();
                        command.queryExample = queryExample.Trim();
                        command.response = response;
                        SCPICommands.Add(command);
                        commandStatus = RetrieveCommandStatus.NewToken;
                        commandForm = string.Empty;
                        commandSyntax = string.Empty;
                        querySyntax = string.Empty;
                        description = string.Empty;
                        commandExample = string.Empty;
                        queryExample = string.Empty;
                        response = string.Empty;
                    }

                    // Text that follows the label on the same line; an empty remainder leaves the
                    // form unset so the next bare line supplies the syntax.
                    tempSyntex = currentLine.Replace("Syntax:", string.Empty).Trim();
                    if (!String.IsNullOrEmpty(tempSyntex))
                    {
                        // A question mark anywhere marks a query; a second syntax of either kind
                        // upgrades the form to CommandAndQuery.
                        if (tempSyntex.Contains("?"))
                        {
                            querySyntax = tempSyntex;
                            if (string.IsNullOrEmpty(commandForm))
                            {
                                commandForm = "QueryOnly";
                            }
                            else
                            {
                                commandForm = "CommandAndQuery";
                            }
                        }
                        else
                        {
                            commandSyntax = tempSyntex;
                            if (string.IsNullOrEmpty(commandForm))
                            {
                                commandForm = "CommandOnly";
                            }
                            else
                            {
                                commandForm = "CommandAndQuery";
                            }
                        }
                    }
                    // Bare lines that follow are read as further syntax forms of the same command.
                    commandStatus = RetrieveCommandStatus.WaitForSyntax;
                    continue;
                }
                else
                {
                    if ((currentLine.Contains("Response:")))
                    {
                        commandStatus = RetrieveCommandStatus.WaitForResponse;
                        // The labeled line replaces any earlier response text, while continuation
                        // lines append to it.
                        response = currentLine.Replace("Response:", string.Empty).Trim();
                        continue;
                    }

                    if ((currentLine.Contains("Description:")))
                    {
                        commandStatus = RetrieveCommandStatus.WaitForDescription;
                        // Appended rather than assigned, so a second "Description:" label in one
                        // record joins the earlier text with no separator.
                        description += currentLine.Replace("Description:", string.Empty).Trim();
                        continue;
                    }
                    if ((currentLine.Contains("Example:")))
                    {
                        commandStatus = RetrieveCommandStatus.WaitForExamples;
                        string example = currentLine.Replace("Example:", string.Empty).Trim();
                        // Examples are routed by the form known so far; an example that appears
                        // before any syntax line has an empty form and is dropped.
                        switch (commandForm)
                        {
                            case "CommandOnly":
                                if (String.IsNullOrEmpty(example))
                                {
                                    // This continue applies to the enclosing while loop, so an
                                    // empty "Example:" line only switches the state to
                                    // WaitForExamples.
                                    continue;
                                }
                                // The leading "\n" added to the first example is removed by Trim
                                // when the record is flushed.
                                commandExample = commandExample + "\n" + example;
                                break;
                            case "QueryOnly":
                                if (String.IsNullOrEmpty(example))
                                {
                                    continue;
                                }
                                queryExample = queryExample + "\n" + example;
                                break;
                            case "CommandAndQuery":
                                if (String.IsNullOrEmpty(example))
                                {
                                    continue;
                                }
                                // For dual-form commands the example's own question mark decides
                                // whether it belongs to the query or the command list.
                                if (example.Contains("?"))
                                {
                                    queryExample = queryExample + "\n" + example;
                                }
                                else
                                {
                                    commandExample = commandExample + "\n" + example;
                                }
                                break;
                            default:
                                break;
                        }
                        continue;
                    }
                    else
                    {
                        switch (commandStatus)
                        {
                            // Extra syntax line under a "Syntax:" label; the same question-mark
                            // rule as the labeled case decides its role.
                            case RetrieveCommandStatus.WaitForSyntax:
                                string strSyntax = currentLine.Trim();
                                if (String.IsNullOrEmpty(strSyntax))
                                {
                                    continue;
                                }
                                if (strSyntax.Contains("?"))
                                {
                                    querySyntax = strSyntax;
                                    if (string.IsNullOrEmpty(commandForm))
                                    {
                                        commandForm = "QueryOnly";
                                    }
                                    else
                                    {
                                        commandForm = "CommandAndQuery";
                                    }
                                }
                                else
                                {
                                    commandSyntax = strSyntax;
                                    if (string.IsNullOrEmpty(commandForm))
                                    {
                                        commandForm = "CommandOnly";
                                    }
                                    else
                                    {
                                        commandForm = "CommandAndQuery";
                                    }
                                }
                                break;
                            case RetrieveCommandStatus.WaitForDescription:
                                // Continuation lines are joined with a single space, so a wrapped
                                // description reads as one sentence.
                                description += " ";
                                description += currentLine.Trim();
                                break;
                            case RetrieveCommandStatus.WaitForResponse:
                                // Joined with no separator, unlike description continuation lines.
                                response += currentLine.Trim();
                                break;
                            // Continuation example lines follow the same routing and empty-line
                            // rule as the labeled example line.
                            case RetrieveCommandStatus.WaitForExamples:                            
                                switch (commandForm)
                                {
                                    case "CommandOnly":
                                        if (string.IsNullOrEmpty(currentLine.Trim()))
                                        {
                                            break;
                                        }
                                        commandExample = commandExample + "\n" + currentLine.Trim();
                                        break;
                                    case "QueryOnly":
                                        if (string.IsNullOrEmpty(currentLine.Trim()))
                                        {
                                            break;
                                        }
                                        queryExample = queryExample + "\n" + currentLine.Trim();
                                        break;
                                    case "CommandAndQuery":
                                        if (string.IsNullOrEmpty(currentLine.Trim()))
                                        {
                                            break;
                                        }
                                        if (currentLine.Trim().Contains("?"))
                                        {
                                            queryExample = queryExample + "\n" + currentLine.Trim();
                                        }
                                        else
                                        {
                                            commandExample = commandExample + "\n" + currentLine.Trim();
                                        }
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            // In NewToken state, unlabeled lines that come before the first
                            // "Syntax:" are ignored.
                            default :
                                break;                                                       
                        }
                    }
                }
            }

            // deal with the last command
            SCPICommand lastCommand = new SCPICommand();
            // The final record is flushed here because no later "Syntax:" line triggers it; it is
            // added even when the file held no commands, and then carries an empty form.
            lastCommand.commandForm = commandForm;
            lastCommand.commandSyntax = commandSyntax;
            lastCommand.querySyntax = querySyntax;
            lastCommand.description = description;
            lastCommand.commandExample = commandExample.Trim();
            lastCommand.queryExample = queryExample.Trim();
            lastCommand.response = response;
            SCPICommands.Add(lastCommand);

            return SCPICommands;
        }

        /// <summary>
        /// The first space separates the header from the parameter text: ":SOUR:VOLT[:LEV]
        /// &lt;voltage&gt;" gives header ":SOUR:VOLT[:LEV]" and parameter " &lt;voltage&gt;".
        /// Quotes are stripped from the parameter. The header is then scanned into SyntaxItems, one
        /// per mnemonic, and the last item is added even when empty.
        /// </summary>
        private static void SplitSyntax(string syntax,
                                 out List<SyntaxItem> syntaxItems, out string parameter)
        {
            SCPIToken token = null;
            parameter = string.Empty;
            string[] temp = syntax.Split(' ');
            if (temp.Length > 1)
            {
                // Removing the header text leaves the leading space before the parameters in
                // place.
                parameter = syntax.Replace(temp[0], string.Empty);
                parameter = parameter.Replace("\"", string.Empty);
            }

            StringReader sr = new StringReader(temp[0]);
            // Replaces the shared scanner, so any state left over from a previous command cannot
            // leak into this header.
            m_scanner = new SCPIScanner(sr);
            syntaxItems = new List<SyntaxItem>();

            bool isOptional = false;
            SyntaxItem syntaxItem = new SyntaxItem();
            // Each case consumes at least one token or a bracket before peeking again, which keeps
            // the loop moving toward end of input.
            while ((token = m_scanner.PeekNextToken()) != SCPIToken.EofToken)
            {
                switch (token.TokenType)
                {
                    case SCPITokenType.Colon:
                        token = m_scanner.GetNextToken();
                        break;
                    case SCPITokenType.Command:
                        // A new mnemonic closes the previous item; optionality comes from the
                        // bracket state that is current when the mnemonic is read.
                        if (!(String.IsNullOrEmpty(syntaxItem.item)))
                        {
                            syntaxItems.Add(syntaxItem);
                            syntaxItem = new SyntaxItem();
                        }
                        token = m_scanner.GetNextToken();
                        syntaxItem.item = token.Lexeme;
                        syntaxItem.isOptional = isOptional;
                        break;

                    // The token after "[" decides the meaning: a colon opens an optional mnemonic
                    // level, while a brace, number or word is either an optional leading mnemonic
                    // or a numeric suffix of the current one.
                    case SCPITokenType.LeftSquareBracket:

                        token = m_scanner.GetNextToken();
                        token = m_scanner.PeekNextToken();
                        if (token.TokenType == SCPITokenType.Colon)
                        {
                            // Stays set for every mnemonic read until the matching "]" resets it.
                            isOptional = true;
                        }
                        else if ((token.TokenType == SCPITokenType.LeftBraces) ||
                            (token.TokenType == SCPITokenType.Integer) ||
                            (token.TokenType == SCPITokenType.Command))
                        {
                            if (string.IsNullOrEmpty(syntaxItem.item))
                            {
                                // No mnemonic read yet, as in a header that starts with a
                                // bracketed word, so the bracketed word itself becomes an optional
                                // item.
                                token = m_scanner.GetNextToken();
                                syntaxItem.item = token.Lexeme;
                                syntaxItem.isOptional = true;
                            }
                            else
                            {
                                // GetSuffix consumes through the closing "]", so the
                                // RightSquareBracket case below does not see that bracket.
                                syntaxItem.suffix = GetSuffix();
                            }
                        }
                        break;

                    case SCPITokenType.LeftTriangleBrackets:
                        token = m_scanner.GetNextToken();
                        // An angle-bracketed suffix attaches to the mnemonic just read; the "<"
                        // was consumed above and the helper consumes the ">".
                        syntaxItem.suffix = GetSuffixFromTriangleBrackets();
                        break;

                    // Ends an optional level opened by "[:", so later mnemonics are required
                    // again.
                    case SCPITokenType.RightSquareBracket:
                        token = m_scanner.GetNextToken();
                        isOptional = false;
                        break;
                    case SCPITokenType.Query:
                        token = m_scanner.GetNextToken();
                        break;
                    default:
                        token = m_scanner.GetNextToken();
                        break;
                }
            }
            // The last item has no following mnemonic to close it, so it is added after the loop.
            syntaxItems.Add(syntaxItem);
        }

        /// <summary>
        /// Concatenates token lexemes after "&lt;" until "&gt;" is consumed, replaces "-" with ":",
        /// and returns "*" unless the collected text contains a space. If the tokens were 1, - and
        /// 4, the text would become "1:4", which has no space, so "*" is returned.
        /// </summary>
        private static string GetSuffixFromTriangleBrackets()
        {
            SCPIToken token = null;
            string suffix = string.Empty;
            // The first token inside the brackets is read before the loop, so it is appended even
            // when it is the closing ">" itself.
            token = m_scanner.GetNextToken();
            while (token != SCPIToken.EofToken)
            {
                suffix += token.Lexeme;
                token = m_scanner.GetNextToken();
                if (token.TokenType == SCPITokenType.RightTriangleBrackets)
                {
                    break;
                }
            }
            suffix = suffix.Replace("-", ":");
            if ((suffix.Split(' ').Length) == 1)
            {
                suffix = "*";
            }
            return suffix;
        }

        /// <summary>
        /// Reads a bracketed suffix list such as "[{1|2}]". Braces and colons are skipped, runs of
        /// words, numbers, bars and commas are concatenated, and reading stops after "]". Bars and
        /// commas then become spaces: "1|2" gives "1 2". A lone value such as "[1]" gives "1",
        /// which has no space and so becomes "*".
        /// </summary>
        private static string GetSuffix()
        {
            SCPIToken token = null;
            string suffix = string.Empty;
            bool isFinished = false;
            while ((token = m_scanner.PeekNextToken()) != SCPIToken.EofToken)
            {
                switch (token.TokenType)
                {
                    case SCPITokenType.LeftBraces:
                    case SCPITokenType.Colon:
                        token = m_scanner.GetNextToken();
                        break;
                    case SCPITokenType.Command:
                    case SCPITokenType.Integer:
                        // The peeked token is the same word or number that triggered this case, so
                        // the inner loop always consumes it plus the run that follows.
                        SCPIToken nextToken = m_scanner.PeekNextToken();
                        while ((nextToken.TokenType == SCPITokenType.Command)
                                || (nextToken.TokenType == SCPITokenType.VerticalBar)
                                || (nextToken.TokenType == SCPITokenType.Integer)
                                || (nextToken.TokenType == SCPITokenType.Comma))
                        {
                            token = m_scanner.GetNextToken();
                            suffix += token.Lexeme;
                            nextToken = m_scanner.PeekNextToken();
                        }
                        break;
                    case SCPITokenType.RightBraces:
                        token = m_scanner.GetNextToken();
                        break;
                    case SCPITokenType.RightSquareBracket:
                        token = m_scanner.GetNextToken();
                        isFinished = true;
                        break;
                    default:
                        token = m_scanner.GetNextToken();
                        break;
                }
                if (isFinished)
                {
                    break;
                }
            }
            suffix = suffix.Replace("|", " ");
            suffix = suffix.Replace(",", " ");
            if ((suffix.Split(' ').Length) == 1)
            {
                suffix = "*";
            }
            return suffix;
        }

        /// <summary>
        /// Builds a Response from the first Parameter in document order beneath the
        /// SubsystemCommand, copying its name, semanticType and Character or ParameterTypeRef
        /// child. Without any Parameter no response is added. The Response goes into the first
        /// QuerySyntax found, or into a new QuerySyntaxes wrapper when the query form had no
        /// parameters.
        /// </summary>
        private static void InsertCommandAndQueryResponse(XmlElement parentXmlNode)
        {

            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("default", m_namespace);
            string xpathExpret = "descendant::default:Parameters/descendant::default:Parameter";
            XmlElement parameterNode = parentXmlNode.SelectSingleNode(xpathExpret, ns) as XmlElement;
            if (parameterNode == null)
            {
                return;
            }
            string name = parameterNode.GetAttribute("name");
            string semanticType = parameterNode.GetAttribute("semanticType");
            xpathExpret = "descendant::default:QuerySyntaxes/descendant::default:QuerySyntax";
            XmlElement querySyntaxNode = parentXmlNode.SelectSingleNode(xpathExpret, ns) as XmlElement;

            XmlElement responsesNode = document.CreateElement("Responses", m_namespace);
            XmlElement responseNode = document.CreateElement("Response", m_namespace);
            responseNode.SetAttribute("name", name);
            responseNode.SetAttribute("semanticType", semanticType);
            XmlElement characterNode = parameterNode.SelectSingleNode("default:Character | default:ParameterTypeRef", ns) as XmlElement;
            if (characterNode != null)
            {
                // Cloned because appending the original node would move it out of its Parameter; a
                // deep clone keeps the EnumRef or type reference under both.
                responseNode.AppendChild(characterNode.CloneNode(true));
            }

            responsesNode.AppendChild(responseNode);
            if (querySyntaxNode != null)
            {
                querySyntaxNode.AppendChild(responsesNode);
            }
            else
            {
                XmlElement newQuerySyntaxesNode = document.CreateElement("QuerySyntaxes", m_namespace);
                XmlElement newQuerySyntaxNode = document.CreateElement("QuerySyntax", m_namespace);
                newQuerySyntaxNode.AppendChild(responsesNode);
                newQuerySyntaxesNode.AppendChild(newQuerySyntaxNode);
                parentXmlNode.AppendChild(newQuerySyntaxesNode);
            }
        }

        /// <summary>
        /// Adds a Response named "response" whose semanticType is the text after "Response:", or
        /// "String" when none was given. It goes into the first QuerySyntax below the
        /// SubsystemCommand, and a QuerySyntaxes/QuerySyntax wrapper is created when none exists
        /// yet.
        /// </summary>
        private static void InsertQueryonlyResponse(SCPICommand command, ref XmlElement parentXmlNode)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("default", m_namespace);
            string xpathExpret = "descendant::default:QuerySyntaxes/descendant::default:QuerySyntax";
            XmlElement querySyntaxNode = parentXmlNode.SelectSingleNode(xpathExpret, ns) as XmlElement;
            XmlElement querySyntaxesNode = null;
            XmlElement querySyntax = null;
            XmlElement responsesNode = null;
            XmlElement responseNode = null;
            if (querySyntaxNode == null)
            {
                querySyntaxesNode = document.CreateElement("QuerySyntaxes", m_namespace);
                querySyntax = document.CreateElement("QuerySyntax", m_namespace);
                responsesNode = document.CreateElement("Responses", m_namespace);
                responseNode = document.CreateElement("Response", m_namespace);
                responseNode.SetAttribute("name", "response");
                if (!string.IsNullOrEmpty(command.response))
                {
                    responseNode.SetAttribute("semanticType", command.response);
                }
                else
                {
                    responseNode.SetAttribute("semanticType", "String");
                }

                responsesNode.AppendChild(responseNode);
                querySyntax.AppendChild(responsesNode);
                querySyntaxesNode.AppendChild(querySyntax);
                parentXmlNode.AppendChild(querySyntaxesNode);
            }
            else
            {
                responsesNode = document.CreateElement("Responses", m_namespace);
                responseNode = document.CreateElement("Response", m_namespace);
                responseNode.SetAttribute("name", "response");
                if (!string.IsNullOrEmpty(command.response))
                {
                    responseNode.SetAttribute("semanticType", command.response);
                }
                else
                {
                    responseNode.SetAttribute("semanticType", "String");
                }

                responsesNode.AppendChild(responseNode);
                querySyntaxNode.AppendChild(responsesNode);
            }
        }

        /// <summary>
        /// Scans the parameter text with a fresh scanner and turns each construct into one or more
        /// Parameter elements: a bare word, an angle-bracketed name, a bracketed optional group or
        /// a braced alternative list. Commas and stray tokens are skipped. The elements are wrapped
        /// as Parameters inside CommandSyntax or QuerySyntax inside the matching plural element,
        /// and the wrapper is returned for the caller to append.
        /// </summary>
        private static XmlElement ParseParameters(string parameter, bool isQuery,
                                                     ref XmlElement parentXmlNode)
        {
            // Never changed here, so top-level parameters are required; only
            // ParseLeftSquareBracket marks parameters optional.
            bool isOptionalParameter = false;
            StringReader temp = new StringReader(parameter);
            m_scanner = new SCPIScanner(temp);
            SCPIToken tempToken = null;
            List<XmlElement> parameterList = new List<XmlElement>();
            while ((tempToken = m_scanner.PeekNextToken()) != SCPIToken.EofToken)
            {
                switch (tempToken.TokenType)
                {
                    case SCPITokenType.Command:
                        tempToken = m_scanner.GetNextToken();
                        // A bare word is a fixed value, stored as a single-member enum parameter.
                        parameterList.Add(GetFixedParameter(tempToken.Lexeme));
                        break;
                    case SCPITokenType.Colon:
                        tempToken = m_scanner.GetNextToken();
                        break;
                    case SCPITokenType.LeftTriangleBrackets:
                        // The helper consumes from "<" through ">" and any repeat braces that
                        // follow.
                        parameterList.Add(ParseSingleParameterFromTriangle(isOptionalParameter));
                        break;
                    case SCPITokenType.LeftSquareBracket:
                        // Recurses through nested brackets and returns every parameter found
                        // inside them, all marked optional.
                        parameterList.AddRange(ParseLeftSquareBracket(parameter, ref parentXmlNode));
                        break;
                    case SCPITokenType.LeftBraces:
                        parameterList.Add(ParseLeftBraces(isOptionalParameter));
                        break;
                    case SCPITokenType.Comma:
                        tempToken = m_scanner.GetNextToken();
                        break;
                    default:
                        tempToken = m_scanner.GetNextToken();
                        break;
                }
            }

            string divisionNode = string.Empty;
            string parameterNodeName = string.Empty;
            string parametersNode = "Parameters";

            if (isQuery)
            {
                divisionNode = "QuerySyntaxes";
                parameterNodeName = "QuerySyntax";
            }
            else
            {
                divisionNode = "CommandSyntaxes";
                parameterNodeName = "CommandSyntax";
            }
            XmlElement syntaxesNode = document.CreateElement(divisionNode, m_namespace);
            XmlElement syntaxNode = document.CreateElement(parameterNodeName, m_namespace);
            XmlElement parametersNodee = document.CreateElement(parametersNode, m_namespace);
            foreach (XmlElement currentElement in parameterList)
            {
                parametersNodee.AppendChild(currentElement);
            }

            syntaxNode.AppendChild(parametersNodee);
            syntaxesNode.AppendChild(syntaxNode);
            return syntaxesNode;
        }

        /// <summary>
        /// Builds a Parameter named "parameter" for a single fixed value. Its EnumRef points at the
        /// enum that GetEnumType finds or creates for that one value. semanticType is written as
        /// Enum whatever definitionType GetEnumType returns.
        /// </summary>
        private static XmlElement GetFixedParameter(string value)
        {
            XmlElement resultNode = document.CreateElement("Parameter", m_namespace);
            List<string> parametersList = new List<string>();
            parametersList.Add(value);
            string definitionType = string.Empty;
            string definitionName = string.Empty;
            GetEnumType(parametersList, out definitionType, out definitionName);
            resultNode.SetAttribute("name", "parameter");
            resultNode.SetAttribute("semanticType", "Enum");

            XmlElement characterNode = document.CreateElement("Character", m_namespace);
            XmlElement referenceNode = document.CreateElement("EnumRef", m_namespace);
            referenceNode.SetAttribute("name", definitionName);
            characterNode.AppendChild(referenceNode);
            resultNode.AppendChild(characterNode);
            return resultNode;
        }

        /// <summary>
        /// Walks the header items from the current parent downward, with the first item as a
        /// RootNode and the rest as Node elements. At each level an existing child whose short form
        /// matches is reused instead of adding a duplicate. parentXmlNode ends on the deepest node.
        /// For example, with "VOLT" already present, "VOLTage" renames it to the long form. With
        /// "VOLTage" present, "VOLT" or "VOLTage" simply descends into it.
        /// </summary>
        private static void InsertNewSCPIXmlNode(List<SyntaxItem> syntaxItems, ref XmlElement parentXmlNode)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("default", m_namespace);
            bool isRootNode = true;
            foreach (SyntaxItem item in syntaxItems)
            {
                XmlElement resultNode = null;
                if (isRootNode)
                {
                    // Built in advance but used only when no existing child can be merged; on a
                    // merge its optional and suffix attributes are discarded.
                    resultNode = document.CreateElement("RootNode", m_namespace);
                }
                else
                {
                    resultNode = document.CreateElement("Node", m_namespace);
                }
                resultNode.SetAttribute("mnemonic", item.item);
                if (item.isOptional)
                {
                    resultNode.SetAttribute("optional", "true");
                }
                if (!String.IsNullOrEmpty(item.suffix))
                {
                    resultNode.SetAttribute("suffix", item.suffix);
                }
                string xpathExpret = string.Empty;
                if (isRootNode)
                {
                    xpathExpret = "default:RootNode";
                }
                else
                {
                    xpathExpret = "default:Node";
                }

                // Only direct children are searched, so equal mnemonics under different parents
                // stay separate.
                XmlNodeList nodeList = parentXmlNode.SelectNodes(xpathExpret, ns);
                bool isCombined = false;
                foreach (XmlNode node in nodeList)
                {
                    XmlElement currentNode = node as XmlElement;
                    string mnemonic = currentNode.GetAttribute("mnemonic");
                    if (string.Equals(GetShorForm(mnemonic), GetShorForm(item.item)))
                    {

                        // A longer spelling replaces an existing pure short form; if the existing
                        // mnemonic is already a long form, this child is skipped and the search
                        // continues with other children.
                        if (item.item.Length > mnemonic.Length)
                        {
                            if (mnemonic.Length != GetShorForm(mnemonic).Length)
                            {
                                continue;
                            }
                            currentNode.SetAttribute("mnemonic", item.item);
                            parentXmlNode = currentNode;
                            isCombined = true;
                            break;
                        }
                        else if (item.item.Length == mnemonic.Length)
                        {
                            parentXmlNode = currentNode;
                            isCombined = true;
                            break;
                        }
                        else if (item.item.Length == GetShorForm(item.item).Length)
                        {
                            parentXmlNode = currentNode;
                            isCombined = true;
                            break;
                        }
                    }
                }
                if (!isCombined)
                {
                    // Nothing merged, so the prepared node is added and becomes the parent for the
                    // next level.
                    parentXmlNode.AppendChild(resultNode);
                    parentXmlNode = resultNode;
                }
                if (isRootNode)
                {
                    isRootNode = false;
                }
            }
        }

        /// <summary>
        /// Reuses the SubsystemCommand already under the deepest mnemonic node, or creates one with
        /// the record's form. A reused one is set to CommandAndQuery, which merges separate command
        /// and query records with the same header. The description is appended to the Synopsis only
        /// when it differs after trimming. Examples are added with a targetCommandForm tag, and
        /// parentXmlNode ends on this element.
        /// </summary>
        private static void InsertSubsystemCommand(SCPICommand command, ref XmlElement parentXmlNode)
        {
            XmlText text = null;
            XmlElement resultNode = null;
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("default", m_namespace);
            string xpathExpret = "default:SubsystemCommand";
            resultNode = parentXmlNode.SelectSingleNode(xpathExpret, ns) as XmlElement;
            if (resultNode == null)
            {
                resultNode = document.CreateElement("SubsystemCommand", m_namespace);
                switch (command.commandForm)
                {
                    case "QueryOnly":
                        resultNode.SetAttribute("commandForm", "QueryOnly");
                        break;
                    case "CommandOnly":
                        resultNode.SetAttribute("commandForm", "CommandOnly");
                        break;
                    case "CommandAndQuery":
                        resultNode.SetAttribute("commandForm", "CommandAndQuery");
                        break;

                    default:
                        break;
                }
            }
            else
            {
                // A second record on the same path means both forms now exist, whatever form that
                // record had.
                resultNode.SetAttribute("commandForm", "CommandAndQuery");
            }

            XmlElement synopsisNode = null;
            xpathExpret = "default:Synopsis";
            synopsisNode = resultNode.SelectSingleNode(xpathExpret, ns) as XmlElement;
            if (synopsisNode == null)
            {
                synopsisNode = document.CreateElement("Synopsis", m_namespace);
                text = document.CreateTextNode(command.description);
                synopsisNode.AppendChild(text);
                resultNode.AppendChild(synopsisNode);
            }
            else
            {
                // Trimmed comparison keeps one copy when both records share a description;
                // different descriptions are kept on separate lines.
                if (!string.Equals(synopsisNode.InnerText.Trim(), 
                    command.description.Trim()))
                {
                    synopsisNode.InnerText = synopsisNode.InnerText +
                    "\n" + command.description;
                }
            }

            

            XmlElement remarksNode = null;
            xpathExpret = "default:Remarks";
            remarksNode = resultNode.SelectSingleNode(xpathExpret, ns) as XmlElement;
            // Remarks is created empty, and only once per SubsystemCommand.
            if (remarksNode == null)
            {
                remarksNode = document.CreateElement("Remarks", m_namespace);
                resultNode.AppendChild(remarksNode);
            }

            XmlElement examplesNode = null;
            xpathExpret = "default:Examples";
            examplesNode = resultNode.SelectSingleNode(xpathExpret, ns) as XmlElement;
            if (examplesNode == null)
            {
                examplesNode = document.CreateElement("Examples", m_namespace);
                resultNode.AppendChild(examplesNode);
            }

            switch (command.commandForm)
            {
                case "QueryOnly":
                    if (string.IsNullOrEmpty(command.queryExample))
                    {
                        break;
                    }
                    XmlElement example1 = document.CreateElement("Example", m_namespace);
                    example1.SetAttribute("targetCommandForm", "QueryOnly");
                    text = document.CreateTextNode(command.queryExample);
                    example1.AppendChild(text);
                    examplesNode.AppendChild(example1);
                    break;
                case "CommandOnly":
                    if (string.IsNullOrEmpty(command.commandExample))
                    {
                        break;
                    }
                    XmlElement example2 = document.CreateElement("Example", m_namespace);
                    example2.SetAttribute("targetCommandForm", "CommandOnly");
                    text = document.CreateTextNode(command.commandExample);
                    example2.AppendChild(text);
                    examplesNode.AppendChild(example2);
                    break;
                case "CommandAndQuery":
                    if (!string.IsNullOrEmpty(command.commandExample))
                    {
                        XmlElement example3 = document.CreateElement("Example", m_namespace);
                        text = document.CreateTextNode(command.commandExample);
                        example3.AppendChild(text);
                        example3.SetAttribute("targetCommandForm", "CommandOnly");
                        examplesNode.AppendChild(example3);
                    }
                    if (!string.IsNullOrEmpty(command.queryExample))
                    {
                        XmlElement example4 = document.CreateElement("Example", m_namespace);
                        text = document.CreateTextNode(command.queryExample);
                        example4.AppendChild(text);
                        example4.SetAttribute("targetCommandForm", "QueryOnly");
                        examplesNode.AppendChild(example4);
                    }
                    break;
                default:
                    break;
            }

            // When the element already existed, AppendChild moves it to the end of its parent's
            // children instead of duplicating it.
            parentXmlNode.AppendChild(resultNode);
            parentXmlNode = resultNode;
        }

        /// <summary>
        /// Consumes "[" and reads to its matching "]", recursing for nested brackets, and returns
        /// the parameters found, each marked optional. A word followed by "|" starts an alternative
        /// list. For "[ON|OFF]" this gives one Parameter whose EnumRef names an enum "OnOff" with
        /// members ON and OFF. A lone word becomes a fixed single-value enum parameter.
        /// </summary>
        private static List<XmlElement> ParseLeftSquareBracket(string parameter, ref XmlElement parentXmlNode)
        {
            bool isOptionalParameter = true;
            SCPIToken currentToken;
            List<XmlElement> parameterList = new List<XmlElement>();
            // get left square bracket;
            currentToken = m_scanner.GetNextToken();
            bool isFinished = false;
            while ((currentToken = m_scanner.PeekNextToken()) != SCPIToken.EofToken)
            {

                switch (currentToken.TokenType)
                {
                    case SCPITokenType.Colon:
                        currentToken = m_scanner.GetNextToken();
                        break;
                    case SCPITokenType.LeftBraces:
                        parameterList.Add(ParseLeftBraces(isOptionalParameter));
                        break;
                    case SCPITokenType.Comma:
                        currentToken = m_scanner.GetNextToken();
                        break;
                    case SCPITokenType.LeftSquareBracket:
                        parameterList.AddRange(ParseLeftSquareBracket(parameter, ref parentXmlNode));
                        break;
                    case SCPITokenType.RightSquareBracket:
                        currentToken = m_scanner.GetNextToken();
                        isFinished = true;
                        break;
                    case SCPITokenType.LeftTriangleBrackets:
                        parameterList.Add(ParseSingleParameterFromTriangle(isOptionalParameter));
                        break;
                    case SCPITokenType.Command:
                    case SCPITokenType.Integer:
                        XmlElement parameterNode = document.CreateElement("Parameter", m_namespace);
                        currentToken = m_scanner.GetNextToken();
                        SCPIToken nextToken = m_scanner.PeekNextToken();
                        if ((nextToken.TokenType == SCPITokenType.VerticalBar))
                        {
                            // Consumes the rest of the alternative list and fills in name,
                            // semanticType and the enum or type reference.
                            InsertOptionalParameters(parameterNode, currentToken);
                            if (isOptionalParameter)
                            {
                                parameterNode.SetAttribute("optional", "true");
                            }
                            parameterList.Add(parameterNode);
                        }
                        else
                        {
                            XmlElement newParameterNode = GetFixedParameter(currentToken.Lexeme);
                            // Marked optional directly because GetFixedParameter never sets the
                            // flag.
                            newParameterNode.SetAttribute("optional", "true");
                            parameterList.Add(newParameterNode);
                        }

                        break;
                    default:
                        currentToken = m_scanner.GetNextToken();
                        break;
                }
                if (isFinished)
                {
                    break;
                }
            }
            return parameterList;
        }

        // is optional Parameter suppoort
        private static XmlElement ParseSingleParameterFromTriangle(bool isOptionalParameter)
        {
            // Consumes the "<"; the loop then reads the name up to ">".
            SCPIToken currentToken = m_scanner.GetNextToken();
            XmlElement parameterNode = null;
            bool isToken = true;
            bool isFinished = false;
            string parameterName = string.Empty;
            while ((currentToken = m_scanner.PeekNextToken()) != SCPIToken.EofToken)
            {
                switch (currentToken.TokenType)
                {
                    case SCPITokenType.LeftTriangleBrackets:
                        if (isToken)
                        {
                            currentToken = m_scanner.GetNextToken();
                        }
                        break;
                    // Each word inside the brackets creates a new Parameter, so with several words
                    // the last one is the element returned.
                    case SCPITokenType.Command:
                        currentToken = m_scanner.GetNextToken();
                        parameterNode = document.CreateElement("Parameter", m_namespace);
                        parameterName = currentToken.Lexeme;
                        switch (currentToken.Lexeme)
                        {
                            // These channel-list names become a String parameter named ChannelList
                            // carrying an Expression/ChannelList child instead of a plain type.
                            case "chanlist":
                            case "channel":
                            case "ch_list":
                            case "scan_list":
                                parameterNode.SetAttribute("name", "ChannelList");
                                parameterNode.SetAttribute("semanticType", "String");
                                XmlElement expressionNode = document.CreateElement("Expression", m_namespace);
                                XmlElement channelListNode = document.CreateElement("ChannelList", m_namespace);
                                expressionNode.AppendChild(channelListNode);
                                parameterNode.AppendChild(expressionNode);
                                break;
                            default:
                                string name = string.Empty;
                                string semanticType = string.Empty;
                                // Other names are mapped to a name and semantic type by
                                // GetSemanticType, for example "voltage" to Real.
                                GetSemanticType(currentToken.Lexeme, out name, out semanticType);
                                parameterNode.SetAttribute("name", name);
                                parameterNode.SetAttribute("semanticType", semanticType);
                                break;
                        }
                        break;
                    case SCPITokenType.RightTriangleBrackets:
                        currentToken = m_scanner.GetNextToken();
                        isFinished = true;
                        break;

                    default:
                        currentToken = m_scanner.GetNextToken();
                        break;
                }
                if (isFinished)
                {
                    break;
                }
            }
            currentToken = m_scanner.PeekNextToken();

            // if the paramenter is repeatable
            if (currentToken.TokenType == SCPITokenType.LeftBraces)
            {
                isFinished = false;
                while ((currentToken = m_scanner.PeekNextToken()) != SCPIToken.EofToken)
                {
                    switch (currentToken.TokenType)
                    {
                        case SCPITokenType.LeftBraces:
                            currentToken = m_scanner.GetNextToken();
                            break;
                        case SCPITokenType.RightBraces:
                            currentToken = m_scanner.GetNextToken();
                            isFinished = true;
                            break;
                        case SCPITokenType.Command:
                            currentToken = m_scanner.GetNextToken();
                            if (parameterNode != null)
                            {
                                if (string.Equals(parameterName, currentToken.Lexeme))
                                {
                                    parameterNode.SetAttribute("repeat", "*");
                                }
                            }
                            break;
                        default:
                            currentToken = m_scanner.GetNextToken();
                            break;
                    }
                    if (isFinished)
                    {
                        break;
                    }
                }
            }
            if (isOptionalParameter)
            {
                parameterNode.SetAttribute("optional", "true");
            }
            return parameterNode;
        }

        /// <summary>
        /// Maps a parameter word, compared in lower case, to a semantic type while keeping the
        /// original spelling as the name. "Voltage" gives Real and "count_value" gives Integer.
        /// Generic type words such as "real" become the capitalized type "Real" with name
        /// "parameter". Any unlisted word falls back to String.
        /// </summary>
        private static void GetSemanticType(string parameter, out string name, out string semanticType)
        {
            semanticType = string.Empty;
            name = parameter;
            switch (parameter.ToLower())
            {
                case "bool":
                    semanticType = "Boolean";
                    break;
                case "time":
                case "voltage":
                case "current":
                case "range":
                case "value":
                case "amplitude":
                case "offset":
                    semanticType = "Real";
                    break;
                case "clock":
                case "bit":
                case "count_value":
                case "percent":
                    semanticType = "Integer";
                    break;
                case "polarity":
                case "mode":
                case "header":
                case "binaryblock":
                case "new_code":
                case "code":
                    semanticType = "String";
                    break;
                case "array":
                case "enum":
                case "boolean":
                case "integer":
                case "real":
                case "string":
                    semanticType = generateName(parameter);
                    name = "parameter";
                    break;
                default:
                    semanticType = "String";
                    break;
            }
        }

        /// <summary>
        /// Searches the ParameterType definitions under GlobalDefinitions for one whose last
        /// child's first child carries a name equal to semanticType. When one is found it returns
        /// ParameterType with that name, otherwise both outputs stay empty. Each ParameterType must
        /// have that nested element, since the code reads it without checking.
        /// </summary>
        private static void GetParamterType(string semanticType, out string definitionType, out string definitionName)
        {
            definitionType = string.Empty;
            definitionName = string.Empty;
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("default", m_namespace);
            string xpathExpret = "default:GlobalDefinitions";
            XmlElement parentNode = document.DocumentElement;
            XmlElement parentXmlNode = parentNode.SelectSingleNode(xpathExpret, ns) as XmlElement;
            XmlNodeList xmlNodeList = parentXmlNode.SelectNodes("default:ParameterType", ns);
            foreach (XmlNode node in xmlNodeList)
            {
                XmlElement resultNode = node.LastChild.FirstChild as XmlElement;
                string currentName = resultNode.GetAttribute("name");
                if (currentName == semanticType)
                {
                    definitionType = "ParameterType";
                    definitionName = semanticType;
                    return;
                }
            }
        }

        /// <summary>
        /// Only CommandOnly records get a Command element with a Description; the parent moves to
        /// that element, and any other form leaves the tree untouched.
        /// </summary>
        private static void InsertCommandNode(SCPICommand command, ref XmlElement parentXmlNode)
        {
            bool isCommandAndQuery = !(String.Equals(command.commandForm,"CommandOnly"));
            
            if(!isCommandAndQuery)
            {
                XmlElement resultNode = document.CreateElement("Command", m_namespace);
                parentXmlNode.AppendChild(resultNode);
                parentXmlNode = resultNode;

                XmlElement discriptionNode = document.CreateElement("Description", m_namespace);
                XmlText discriptionText = document.CreateTextNode(command.description);
                discriptionNode.AppendChild(discriptionText);
                parentXmlNode.AppendChild(discriptionNode);
            }
        }

        /// <summary>
        /// Looks for any RootNode with exactly this mnemonic anywhere beneath the parent and
        /// returns it. When none is found, the supplied node is appended and returned instead. The
        /// mnemonic is placed inside a single-quoted XPath literal, so it must not contain an
        /// apostrophe.
        /// </summary>
        private static XmlElement InsertRootNode(XmlElement parentXmlNode, string command, XmlElement node)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("default", m_namespace);
            string xpathExpret = "descendant::default:RootNode[@mnemonic = '" + command + "']";
            XmlNode xmlNode = parentXmlNode.SelectSingleNode(xpathExpret, ns);
            XmlElement rootNode = xmlNode as XmlElement;
            if (rootNode == null)
            {
                parentXmlNode.AppendChild(node);
                parentXmlNode = node;
            }
            else
            {
                parentXmlNode = rootNode;
            }
            return parentXmlNode;
        }

        /// <summary>
        /// Builds one Parameter from a braced group such as "{ON|OFF|&lt;value&gt;}". Alternative
        /// words and numbers go to InsertOptionalParameters, a "&lt;name&gt;" inside sets the
        /// parameter name, and reading stops after "}". A single word with no bar adds no type
        /// information.
        /// </summary>
        private static XmlElement ParseLeftBraces(bool isOptionalParameter)
        {
            SCPIToken tempToken;
            XmlElement parameterNode = document.CreateElement("Parameter", m_namespace);
            bool isFinished = false;

            while ((tempToken = m_scanner.PeekNextToken()) != SCPIToken.EofToken)
            {
                switch (tempToken.TokenType)
                {
                    case SCPITokenType.LeftBraces:
                        tempToken = m_scanner.GetNextToken();
                        break;
                    case SCPITokenType.RightBraces:
                        tempToken = m_scanner.GetNextToken();
                        isFinished = true;
                        break;
                    case SCPITokenType.VerticalBar:
                        tempToken = m_scanner.GetNextToken();
                        // The bar itself is not a word, so InsertOptionalParameters starts with an
                        // empty list and gathers the words that follow.
                        InsertOptionalParameters(parameterNode, tempToken);
                        break;
                    case SCPITokenType.Command:
                    case SCPITokenType.Integer:
                        tempToken = m_scanner.GetNextToken();
                        SCPIToken nextToken = m_scanner.PeekNextToken();
                        if ((nextToken.TokenType == SCPITokenType.VerticalBar))
                        {
                            InsertOptionalParameters(parameterNode, tempToken);
                        }
                        break;
                    case SCPITokenType.LeftTriangleBrackets:
                        tempToken = m_scanner.GetNextToken();
                        // Consumes through ">" or end of input; the last word inside becomes the
                        // parameter name.
                        while (tempToken.TokenType != SCPITokenType.RightTriangleBrackets && tempToken != SCPIToken.EofToken)
                        {
                            tempToken = m_scanner.GetNextToken();
                            if (tempToken.TokenType == SCPITokenType.Command)
                            {
                                parameterNode.SetAttribute("name", tempToken.Lexeme);
                            }
                        }
                        break;
                    default:
                        tempToken = m_scanner.GetNextToken();
                        break;
                }
                if (isFinished)
                {
                    break;
                }
            }
            if (isOptionalParameter)
            {
                parameterNode.SetAttribute("optional", "true");
            }
            return parameterNode;
        }

        /// <summary>
        /// Gathers the given word plus the following run of bars, words and numbers into a value
        /// list and resolves it with GetEnumType. The parameter is named "parameter" unless a name
        /// was already set. A ParameterTypeRef or a Character/EnumRef child is then attached,
        /// according to the definition type returned.
        /// </summary>
        private static void InsertOptionalParameters(XmlElement parameter, SCPIToken token)
        {
            List<string> parameterList = new List<string>();
            if ((token.TokenType == SCPITokenType.Command) || (token.TokenType == SCPITokenType.Integer))
            {
                parameterList.Add(token.Lexeme);
            }
            SCPIToken nextToken = m_scanner.PeekNextToken();
            while ((nextToken.TokenType == SCPITokenType.VerticalBar)
                || (nextToken.TokenType == SCPITokenType.Command)
                || (nextToken.TokenType == SCPITokenType.Integer))
            {
                token = m_scanner.GetNextToken();
                if ((token.TokenType == SCPITokenType.Command)
                    || (token.TokenType == SCPITokenType.Integer))
                {
                    parameterList.Add(token.Lexeme);
                }
                nextToken = m_scanner.PeekNextToken();
            }
            string definitionType = string.Empty;
            string definitionName = string.Empty;
            GetEnumType(parameterList, out definitionType, out definitionName);
            if (string.IsNullOrEmpty(parameter.GetAttribute("name")))
            {
                parameter.SetAttribute("name", "parameter");
            }
            parameter.SetAttribute("semanticType", definitionType);
            switch (definitionType)
            {
                case "ParameterType":
                    XmlElement parameterTypeRefNode = document.CreateElement("ParameterTypeRef", m_namespace);
                    parameterTypeRefNode.SetAttribute("name", definitionName);
                    parameter.AppendChild(parameterTypeRefNode);
                    break;
                case "Enum":
                    XmlElement characterNode = document.CreateElement("Character", m_namespace);
                    XmlElement referenceNode = document.CreateElement("EnumRef", m_namespace);
                    referenceNode.SetAttribute("name", definitionName);
                    characterNode.AppendChild(referenceNode);
                    parameter.AppendChild(characterNode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Finds an Enum under GlobalDefinitions with the same member count as the list, where
        /// every member's short form matches the short form of some list value, in any order. For
        /// example, an enum with members ON and OFF matches ["ON","OFF"] and ["OFF","ON"]. If none
        /// matches, a new Enum is created with a generated name and the values as members, and Enum
        /// is returned. A matched name that also names a ParameterType returns ParameterType
        /// instead.
        /// </summary>
        private static void GetEnumType(List<string> parametersList, out string definitionType, out string definitionName)
        {
            XmlNamespaceManager ns = new XmlNamespaceManager(document.NameTable);
            ns.AddNamespace("default", m_namespace);
            string xpathExpret = "default:GlobalDefinitions";
            XmlElement parentNode = document.DocumentElement;
            XmlElement parentXmlNode = parentNode.SelectSingleNode(xpathExpret, ns) as XmlElement;
            string currentName = string.Empty;
            XmlNodeList xmlNodeList = parentXmlNode.SelectNodes("default:Enum", ns);
            foreach (XmlNode node in xmlNodeList)
            {
                XmlElement resultNode = node as XmlElement;
                // Child nodes are read as elements, so every child of an Enum must be an element
                // for this comparison.
                if (resultNode.ChildNodes.Count == parametersList.Count)
                {
                    int currentLength = 0;
                    foreach (XmlElement xmlNode in resultNode.ChildNodes)
                    {
                        string existingMnemonic = GetShorForm(xmlNode.GetAttribute("mnemonic"));
                        foreach (string currentParameter in parametersList)
                        {
                            if (string.Equals(GetShorForm(currentParameter), existingMnemonic))
                            {
                                currentLength++;
                                break;
                            }
                        }
                    }
                    if (currentLength == parametersList.Count)
                    {
                        currentName = resultNode.GetAttribute("name");
                        break;
                    }
                }
            }
            if (currentName == string.Empty)
            {
                // The new name is made unique against the names of every GlobalDefinitions child.
                currentName = generateName(parametersList, parentXmlNode);
                XmlElement resultNode = document.CreateElement("Enum", m_namespace);
                resultNode.SetAttribute("name", currentName);
                resultNode.SetAttribute("langMemberName", currentName);
                foreach (string currentParameter in parametersList)
                {
                    XmlElement memberNode = document.CreateElement("Member", m_namespace);
                    memberNode.SetAttribute("mnemonic", currentParameter);
                    memberNode.SetAttribute("langMemberName", generateName(currentParameter));
                    resultNode.AppendChild(memberNode);
                }
                parentXmlNode.AppendChild(resultNode);
                definitionType = "Enum";
                definitionName = currentName;
                // Returns early, so a newly created enum is never checked against the
                // ParameterType definitions.
                return;
            }
            definitionType = "Enum";
            definitionName = currentName;
            xmlNodeList = parentXmlNode.SelectNodes("default:ParameterType", ns);
            foreach (XmlNode node in xmlNodeList)
            {
                XmlElement resultNode = node.LastChild.FirstChild as XmlElement;
                string parameterTypeName = resultNode.GetAttribute("name");
                if (parameterTypeName == currentName)
                {
                    definitionType = "ParameterType";
                    definitionName = currentName;
                    break;
                }
            }
        }

        /// <summary>
        /// Concatenates the capitalized short forms of the values, so ["ON","OFF"] gives "OnOff".
        /// When every short form is empty, as for all-lowercase values, the full values are used
        /// instead. A first character other than a letter, "_", "&amp;" or "-" gets an "E" prefix,
        /// so ["1","2"] gives "E12". Then "1" is appended until no child of parentNode has that
        /// name: "OnOff", then "OnOff1", then "OnOff11".
        /// </summary>
        private static string generateName(List<string> parametersList, XmlNode parentNode)
        {
            string resultName = string.Empty;
            foreach (string currentParameter in parametersList)
            {
                resultName += generateName(GetShorForm(currentParameter));
            }

            if (string.IsNullOrEmpty(resultName))
            {
                foreach (string currentParameter in parametersList)
                {
                    resultName += generateName(currentParameter);
                }
            }
            // The list must yield at least one character, since the first character is read
            // directly.
            if (!IsValidStartCharForCommand(resultName[0]))
            {
                resultName = "E" + resultName;
            }
            bool isDuplicated = false;

            do
            {
                isDuplicated = false;
                foreach (XmlNode node in parentNode.ChildNodes)
                {
                    string name = (node as XmlElement).GetAttribute("name");
                    if (string.Equals(resultName, name))
                    {
                        isDuplicated = true;
                        resultName += "1";
                        break;
                    }
                }
            } while (isDuplicated);
            return resultName;
        }

        /// <summary>
        /// Accepts a-z in either case plus "_", "&amp;" and "-"; digits and every other character
        /// fail, which triggers the "E" prefix.
        /// </summary>
        private static bool IsValidStartCharForCommand(char aChar)
        {
            Char lowerChar = char.ToLowerInvariant(aChar);
            if (lowerChar >= 'a' && lowerChar <= 'z')
            {
                return true;
            }
            else if (lowerChar == '_' || lowerChar == '&' || lowerChar == '-')
            {
                return true;
            }
            return false;
        }

        private static string generateName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            // Capitalizes only the first character and lowers the rest: "VOLTage" gives "Voltage"
            // and "ON" gives "On".
            name = name[0].ToString().ToUpper() + name.Substring(1).ToLower();
            return name;
        }

        /// <summary>
        /// Returns the prefix before the first lowercase letter: "VOLTage" gives "VOLT", "ON" has
        /// no lowercase and is returned whole, and "voltage" gives an empty string. Comparisons
        /// between spellings all go through this prefix.
        /// </summary>
        private static string GetShorForm(string mnemonic)
        {
            for (int i = 0; i < mnemonic.Length; i++)
            {
                if (Char.IsLower(mnemonic[i]))
                {
                    return mnemonic.Substring(0, i);
                }
            }
            return mnemonic;
        }

        /// <summary>
        /// Sorts the tree bottom-up: every child is sorted first, then this element's children are
        /// reordered by their mnemonic attribute. Elements without the attribute sort as an empty
        /// string, so they come first and keep their relative order. Elements with one child, such
        /// as a Synopsis holding only text, return before the element cast below.
        /// </summary>
        public static void RecurselySortXML(XmlNode root)
        {
            if (root == null)
            {
                return;
            }

            if (root is XmlElement)
            {
                foreach(XmlNode node in root.ChildNodes)
                {
                    RecurselySortXML(node);
                }

                if (root.ChildNodes.Count <= 1)
                {
                    return;
                }

                // OrderBy buffers every child before yielding the first, so removing and
                // re-appending children during the loop leaves the sorted sequence intact.
                foreach (var child in
                    from XmlElement e in root.ChildNodes
                    orderby e.GetAttribute("mnemonic") select e)
                {
                    root.RemoveChild(child);
                    root.AppendChild(child);
                }
            }
        }

        /// <summary>
        /// Builds the base document from the support fields and the common-commands option, parses
        /// the chosen file, and inserts each command. A command that throws is reported in a
        /// message box and skipped, while any elements it appended before the failure remain. The
        /// result is then sorted and shown.
        /// </summary>
        private void m_BrowseButton_Click(object sender, EventArgs e)
        {
            if (m_openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The support and option fields feed only the base document, so they are locked
                // once it is built; Save becomes available because xmlCreater now exists.
                m_supportGroupBox.Enabled = false;
                m_optionGroupBox.Enabled = false;
                m_OKButton.Enabled = true;

                string file = m_openFileDialog.FileName;
                List<SCPICommand> SCPICommands = null;

                xmlCreater = new XMLCreater();
                xmlCreater.Initialize(m_InstrumentTextBox.Text, m_ManufacturerTextBox.Text);
                xmlCreater.InsertSupportedInformation(m_ManufacturerTextBox.Text,
                                                        m_InstrumentTextBox.Text,
                                                        m_FirmwareLevelTextBox.Text);
                if (!m_ifCommonCheckBox.Checked)
                {
                    xmlCreater.RemoveCommonCommands();
                }
                xmlCreater.InsertSCPICommands();
                // Must be assigned before any insertion, since every helper builds elements and
                // runs XPath through this static field.
                document = xmlCreater.document;

                // retrieve all SCPI commands using SCPIScanner
                using (StreamReader sr = new StreamReader(file))
                {
                    SCPICommands = GetCommand(sr);
                }

                // insert all SCPI commands
                foreach (SCPICommand command in SCPICommands)
                {
                    try
                    {
                        // Each record starts from the subsystem root, because parentXmlNode is
                        // passed by ref and the callee moves its own copy down the tree.
                        InsertSCPICommand(command, xmlCreater.subSystemNode as XmlElement);
                    }
                    catch (Exception ex)
                    {
                        string commandSytx = command.commandSyntax + "    " + command.querySyntax;
                        string message = string.Format("convert command {0} failed\n{1}", commandSytx, ex.Message);
                        MessageBox.Show(message, "Convertion failed");
                    }
                }

                // Sorting runs after every command is inserted, so merged nodes end up in mnemonic
                // order in both the view and the saved file.
                RecurselySortXML(xmlCreater.subSystemNode as XmlElement);

                // Render converted SCPI file
                StringWriter result = new StringWriter();
	            using ( XmlTextWriter writer = new XmlTextWriter(result) )
	            {
		            // Four-space indented output is only for display; the saved file comes from
		            // the document itself.
		            writer.Formatting = Formatting.Indented;
		            writer.Indentation = 4;
		            document.WriteTo(writer);
		            writer.Flush();
	            }
                string resultString = result.ToString();
                // Carriage returns are stripped and the text split on "\n", so each rich text box
                // line holds one XML line.
                resultString = resultString.Replace("\r", "");
                string[] contents = resultString.Split('\n');
                m_richTextBox.Lines = contents;
            }
        }

        /// <summary>
        /// Writes the same document instance that was rendered, including the sorting applied after
        /// conversion.
        /// </summary>
        private void m_OKButton_Click(object sender, EventArgs e)
        {
            if (m_saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string filename = m_saveFileDialog.FileName;
                xmlCreater.document.Save(filename);
            }
        }
    }
}
