/*
 * Runs the converter's steps without opening its window. It seeds an XMLCreater, parses the
 * reference text with ConvertForm's private GetCommand and inserts each command with its private
 * InsertSCPICommand, both called through Call by reflection. Then it sorts the tree, and the tests
 * read the result with Select and One. The assembly attribute turns off parallel test runs so
 * conversions cannot overwrite each other's shared document.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.Vee.SCPITool.Tests
{
    // Takes the Browse handler's steps in its order; ConvertForm keeps its state in static fields.
    static class Conversion
    {
        public const string Ns = SCPIkeyWords.c_SCPIDefineNamespace;

        public static XMLCreater Convert(string text, bool includeCommon = true)
        {
            XMLCreater creater = new XMLCreater();
            creater.Initialize("E3631A", "Instrumentco");
            creater.InsertSupportedInformation("Instrumentco", "E3631A", "1.0");
            // With includeCommon false, only the CommonCommands part is dropped; the subsystem
            // commands still go in below.
            if (!includeCommon)
            {
                creater.RemoveCommonCommands();
            }
            creater.InsertSCPICommands();
            ConvertForm.document = creater.document;

            foreach (ConvertForm.SCPICommand command in GetCommand(text))
            {
                Call("InsertSCPICommand", command, creater.subSystemNode as XmlElement);
            }

            // Siblings end up ordered by mnemonic: TRIGger, MEASure, SOURce in the input come out
            // as MEASure, SOURce, TRIGger.
            ConvertForm.RecurselySortXML(creater.subSystemNode as XmlElement);
            return creater;
        }

        public static List<ConvertForm.SCPICommand> GetCommand(string text)
        {
            // The private GetCommand reads from a StreamReader, so the text is wrapped as UTF-8
            // bytes; the list is complete before the reader is disposed.
            using (StreamReader sr = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text))))
            {
                return (List<ConvertForm.SCPICommand>)Call("GetCommand", sr);
            }
        }

        public static object Call(string name, params object[] args)
        {
            // The lookup is by name only, so an overloaded name makes GetMethod throw
            // AmbiguousMatchException, and errors inside the call arrive wrapped in
            // TargetInvocationException.
            MethodInfo method = typeof(ConvertForm).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
            return method.Invoke(null, args);
        }

        public static XmlNodeList Select(XmlNode node, string xpath)
        {
            // A document has no OwnerDocument, so it supplies its own name table; each XPath step
            // needs the s prefix because unprefixed names match no namespaced element.
            XmlNamespaceManager nsmgr = new XmlNamespaceManager((node.OwnerDocument ?? (XmlDocument)node).NameTable);
            nsmgr.AddNamespace("s", Ns);
            return node.SelectNodes(xpath, nsmgr);
        }

        // One word an element: its key attribute, then its type, optional mark, suffix and repeat.
        public static string Describe(IEnumerable elements, string key)
        {
            // For example, an element with mnemonic OUTPut and suffix "1 2" gives OUTPut<1 2>, and
            // a repeat of * adds (*).
            return string.Join(" ", elements.Cast<XmlElement>().Select(e => e.GetAttribute(key)
                + (e.HasAttribute("semanticType") ? ":" + e.GetAttribute("semanticType") : "")
                + (e.HasAttribute("optional") ? "(opt)" : "")
                + (e.HasAttribute("suffix") ? "<" + e.GetAttribute("suffix") + ">" : "")
                + (e.HasAttribute("repeat") ? "(" + e.GetAttribute("repeat") + ")" : "")));
        }

        public static XmlElement One(XmlNode node, string xpath)
        {
            XmlNodeList nodes = Select(node, xpath);
            // Zero or several matches fail the test here, before the cast.
            Assert.Equal(1, nodes.Count);
            return (XmlElement)nodes[0];
        }
    }
}
