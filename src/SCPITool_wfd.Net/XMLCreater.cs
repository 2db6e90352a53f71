/*
 * Builds an instrument definition document by loading an embedded XML template and grafting
 * elements onto its root. Initialize must run first because every other method uses document and
 * root. InsertSCPICommands must come before InsertCommandsNodes because it sets subSystemNode.
 * InsertCommandsNodes then merges each incoming command path into one shared tree. Lookups bind
 * the prefix 'default' to the definition namespace, because XPath can only match namespaced
 * elements through a prefix.
 */
using System;
using System.Xml;
using System.IO;
using System.Reflection;

namespace Agilent.Vee.SCPITool
{
    class XMLCreater
    {
        public XmlDocument document;
        public XmlElement root;
        /// <summary>
        /// Parent of merged command trees; set by InsertSCPICommands and required by
        /// InsertCommandsNodes.
        /// </summary>
        public XmlNode subSystemNode;
        static string m_namespace = SCPIkeyWords.c_SCPIDefineNamespace;

        public void Initialize(string friendlyName, string providerName)
        {
            // Each call replaces any previously built document with a fresh copy of the template.
            document = new XmlDocument();
            Assembly asm = Assembly.GetExecutingAssembly();
            // The resource name must match the manifest exactly; GetManifestResourceStream returns
            // null when it does not, and loading then fails.
            using (Stream inputStream = asm.GetManifestResourceStream("SCPITool.globalDefinitions.xml"))
            {
                document.Load(inputStream);
            }

            root = document.DocumentElement;
            root.SetAttribute("friendlyName", friendlyName);

            XmlElement sourceElement = document.CreateElement("Source", m_namespace);

            XmlElement standAloneDocumentElement = document.CreateElement("StandAloneDocument", m_namespace);
            standAloneDocumentElement.SetAttribute("providerName", providerName);
            // Short date format follows the current culture, so the text differs between machines.
            standAloneDocumentElement.SetAttribute("creationDate", DateTime.Today.ToShortDateString());

            sourceElement.AppendChild(standAloneDocumentElement);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("default", m_namespace);

            string selector = "default:GlobalDefinitions";
            XmlNode globalNodeNext = root.SelectSingleNode(selector, nsmgr);


            // Source goes directly before GlobalDefinitions; if the template has no such child,
            // InsertBefore with a null reference appends it at the end.
            root.InsertBefore(sourceElement, globalNodeNext);
        }

        public void RemoveCommonCommands()
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("default", m_namespace);

            string selectorCommon = "default:CommonCommands";
            XmlNode commonNode = root.SelectSingleNode(selectorCommon, nsmgr);

            root.RemoveChild(commonNode);
        }


        /// <summary>
        /// Also inserted directly before GlobalDefinitions, so after Initialize the root children
        /// run Source, SupportedInstruments, GlobalDefinitions.
        /// </summary>
        public void InsertSupportedInformation(string manufacturer, string model, string firmwareLevel)
        {
            XmlElement supportedInstrumentsElement = document.CreateElement("SupportedInstruments", m_namespace);
            XmlElement supportedInstrumentElement = document.CreateElement("SupportedInstrument", m_namespace);

            supportedInstrumentElement.SetAttribute("Manufacturer", manufacturer);
            supportedInstrumentElement.SetAttribute("Model", model);
            supportedInstrumentElement.SetAttribute("FirmwareLevel", firmwareLevel);

            supportedInstrumentsElement.AppendChild(supportedInstrumentElement);


            XmlNamespaceManager nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("default", m_namespace);

            string selectorGolbal = "default:GlobalDefinitions";
            XmlNode globalNode = root.SelectSingleNode(selectorGolbal, nsmgr);

            root.InsertBefore(supportedInstrumentsElement, globalNode);
        }

        public void InsertSCPICommands()
        {
            XmlElement subSystemElement = document.CreateElement("SubsystemCommands", m_namespace);
            // Appended as the root's last child, after the template content.
            root.AppendChild(subSystemElement);
            subSystemNode = subSystemElement;
        }

        /// <summary>
        /// The incoming item is a path whose first child is the next step. The walk matches steps
        /// against existing children, descends through each match, and appends the first unmatched
        /// step with its subtree. For example, with SENS/VOLT already present, an incoming
        /// SENS/CURR/Command matches SENS and then appends CURR and its Command under SENS. The
        /// item must belong to this document for AppendChild to accept it.
        /// </summary>
        public void InsertCommandsNodes(XmlElement scpiItem)
        {
            XmlElement parentNode = subSystemNode as XmlElement;
            // The walk stops without appending if the current step is not a Node, Command or Query
            // element.
            while (scpiItem.Name == "Node" || scpiItem.Name == "Command" || scpiItem.Name == "Query")
            {
                bool found = false;
                if (scpiItem.Name == "Node")
                {
                    foreach (XmlElement curNode in parentNode.ChildNodes)
                    {
                        // Node steps match an existing Node only when the mnemonic attributes are
                        // equal.
                        if (curNode.Name == "Node" && curNode.Attributes["mnemonic"].Value == scpiItem.Attributes["mnemonic"].Value)
                        {
                            scpiItem = scpiItem.ChildNodes[0] as XmlElement;
                            parentNode = curNode;
                            found = true;
                            break;
                        }
                    }
                    if (found)
                        continue;

                }
                else
                {
                    foreach (XmlElement curNode in parentNode.ChildNodes)
                    {
                        // Command and Query steps match by element name alone, so they merge into
                        // the first existing element of that name under the parent, whatever its
                        // attributes.
                        if (curNode.Name == scpiItem.Name)
                        {
                            scpiItem = scpiItem.ChildNodes[0] as XmlElement;
                            parentNode = curNode;
                            found = true;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    parentNode.AppendChild(scpiItem);
                    return;
                }
            }
        }
    }
}
