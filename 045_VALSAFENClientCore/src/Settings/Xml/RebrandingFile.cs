/*
 * Parses rebranding XML from a string into a case-insensitive map from element name to text,
 * preferring the product's own section. The constructor reads the product's element children first
 * and then the Rebranding element's direct children, and the first value seen for a name wins.
 * GetValue looks a name up in that map and converts it, returning default without logging when the
 * name is absent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DorbeVex.Common.Rebrand;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Settings.Xml
{
    public class RebrandingFile : XmlFile
    {
        /// <summary>
        /// Number of distinct names loaded, ignoring case.
        /// </summary>
        public int Count => keys.Count;
        private readonly Dictionary<string, string> keys;

        public RebrandingFile(string xml, RebrandingProduct product, ILog log) : base(log)
        {
            if (string.IsNullOrEmpty(xml))
            {
                // An empty string is rejected the same way as null.
                throw new ArgumentNullException("xml");
            }

            keys = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);
            xdoc = XmlDocFromString(xml);

            // Load the product's values first; the generic ones then fill only the names left
            FillValues(xdoc.SelectNodes(String.Format("//Rebranding/{0}", product)));
            // Example: with <Rebranding><P><Name>X</Name></P><Name>Y</Name></Rebranding> and
            // product P, Name is X and the generic Y is logged and skipped; the P element itself
            // has no leading text, so it is not stored.
            FillValues(xdoc.SelectNodes("//Rebranding"));
        }

        private XmlDocument XmlDocFromString(string xml)
        {
            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
            {
                stream.Flush();
                stream.Position = 0;
                // A null XmlResolver stops external DTDs and entities from being fetched.
                var ret = new XmlDocument { XmlResolver = null };
                ret.Load(stream);
                return ret;
            }
        }

        private void FillValues(XmlNodeList xmlNodes)
        {
            if (xmlNodes == null || xmlNodes.Count == 0)
            {
                return;
            }

            // Only the first matching node's direct children are read.
            foreach (XmlNode node in xmlNodes[0].ChildNodes)
            {
                // Empty elements, nested elements, and elements whose first child is CDATA or a
                // comment are skipped.
                if (node.NodeType == XmlNodeType.Element &&
                    node.FirstChild != null &&
                    node.FirstChild.NodeType == XmlNodeType.Text)
                {
                    // The comparer ignores case, so "Name" and "name" count as the same key.
                    if (!keys.ContainsKey(node.Name))
                    {
                        keys.Add(node.Name, node.FirstChild.Value);
                    }
                    else
                    {
                        log.Warn("Element [{0}] already loaded. Ignoring.", node.Name);
                    }
                }
            }
        }

        public override T GetValue<T>(string elementName)
        {
            string value;
            // An absent name returns default silently, unlike the base class, which logs a
            // warning.
            if (!keys.TryGetValue(elementName, out value))
            {
                return default(T);
            }

            try
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception exception)
            {
                // Only the exception message is logged.
                log.Error("Could not cast value [{0}] to type [{1}]. {2}", value, typeof(T).Name, exception.Message);
                return default(T);
            }
        }
    }
}
