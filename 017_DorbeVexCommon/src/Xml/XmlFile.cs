/*
 * Wraps an XML file that is loaded into memory at construction, with external references left
 * unresolved. It offers typed reads and string writes that log and return a default or do nothing
 * when an element is missing or a value can't be converted. Changes stay in memory until Save
 * writes the document to a given path. The protected constructor leaves the document null for
 * subclasses such as XmlFileNull, which override every member that uses it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using Operations.Logger;
using VALSAFEN.Client.Core;

namespace DorbeVex.Common.Xml
{
    public class XmlFile
    {
        protected XmlDocument xdoc;
        protected readonly ILog log;
        /// <summary>
        /// Stays empty when the protected constructor is used.
        /// </summary>
        protected readonly string filePath = String.Empty;

        protected XmlFile(ILog log)
        {
            Guard.AgainstNull(log, nameof(log));
            this.log = log;
        }

        public XmlFile(string filePath, ILog log)
        {
            Guard.AgainstNullOrEmpty(filePath, nameof(filePath));
            Guard.Against(!File.Exists(filePath)).With<FileNotFoundException>(String.Format("File not found: {0}", filePath));
            Guard.AgainstNull(log, nameof(log));
            
            this.filePath = filePath;
            this.log = log;

            // A null XmlResolver stops Load from fetching external DTDs or entities that the file
            // refers to.
            xdoc = new XmlDocument {XmlResolver = null};
            xdoc.Load(filePath);
        }
        /// <summary>
        /// Takes the first element with this tag anywhere in the document, at any depth, so a name
        /// used in several places reads only the first in document order. A missing element and a
        /// failed conversion both give default(T), for example 0 for int.
        /// </summary>
        public virtual T GetValue<T>(string elementName)
        {                       
            XmlNode xnode = xdoc.GetElementsByTagName(elementName).Item(0);
            if (xnode == null)
            {
                log.Warn("No such element '{0}' in xml. Continuing anyway.", elementName);
                return default(T);
            }
            try
            {
                // Conversion uses the invariant culture, so for example "1.5" read as double does not
                // depend on the machine's decimal separator.
                return (T) Convert.ChangeType(xnode.InnerText, typeof (T), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Couldn't get value '{0}' from xml as {1}. Continuing anyway.", xnode.InnerText, typeof (T).Name);
                return default(T);
            }                        
        }

        /// <summary>
        /// Walks down from the first config element, one level per name. At each level the last
        /// matching child wins, because the loop does not stop at a match. Example: ("db", "port")
        /// reads config/db/port; if db is missing, the warning names db and default(T) is returned.
        /// </summary>
        public virtual T GetValue<T>(params string[] elementNames)
        {
            XmlNode node = xdoc.GetElementsByTagName("config").Item(0);
            for (int i = 0; i < elementNames.Length; i++)
            {
                XmlNode childNode = null;
                foreach (var nextNode in node.ChildNodes)
                {
                    var actualNode = nextNode as XmlNode;
                    if (actualNode.Name == elementNames[i])
                        childNode = actualNode;
                }

                if (childNode == null)
                {
                    log.Warn("No such element '{0}' in xml. Continuing anyway.", elementNames[i]);
                    return default(T);
                }

                node = childNode;
            }

            try
            {
                return (T) Convert.ChangeType(node.InnerText, typeof (T), CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                log.Error(ex, "Couldn't get value '{0}' from xml as {1}. Continuing anyway.", node.InnerText, typeof (T).Name);
                return default(T);
            }
        }

        /// <summary>
        /// Changes only the first element with this tag, in memory; nothing reaches disk until
        /// Save. A missing element is logged and otherwise ignored.
        /// </summary>
        public virtual void SetValue(string elementName, string newValue)
        {
            XmlNode xnode = xdoc.GetElementsByTagName(elementName).Item(0);
            if (xnode == null)
            {
                log.Warn("No such element '{0}' in xml. Continuing anyway.", elementName);
                return;
            }
            xnode.InnerText = newValue;           
        }

        public virtual string FilePath
        {
            get { return filePath; }
        }

        /// <summary>
        /// Writes to the path given, which need not be FilePath, and does nothing when the document
        /// is null.
        /// </summary>
        public virtual void Save(string file)
        {
            xdoc?.Save(file);
        }
    }
}
