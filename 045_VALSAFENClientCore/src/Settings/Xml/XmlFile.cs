/*
 * Wraps an XmlDocument loaded from a file, or supplied by a subclass, and reads or writes element
 * text by tag name. Reads convert text with Convert.ChangeType, and a missing element or failed
 * conversion is logged and returns default(T). SetValue changes only the document in memory, and
 * Save writes it to the path it is given. The protected log-only constructor leaves xdoc null for
 * subclasses to fill.
 */
using Operations.Logger;
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace VALSAFEN.Client.Core.Settings.Xml
{
    public class XmlFile
    {
        protected XmlDocument xdoc;
        protected readonly ILog log;
        /// <summary>
        /// Stays empty when the log-only constructor is used.
        /// </summary>
        protected readonly string filePath = string.Empty;

        /// <summary>
        /// Constructor without a file.
        /// </summary>
        protected XmlFile(ILog log)
        {
            Guard.AgainstNull(log, "log");

            this.log = log;
        }

        public XmlFile(string filePath, ILog log)
        {
            Guard.AgainstNullOrEmpty(filePath, "filePath");
            // A missing file is rejected before loading, but malformed XML still throws from Load.
            Guard.Against(!File.Exists(filePath)).With<FileNotFoundException>(string.Format("Could not find file [{0}]", filePath));
            Guard.AgainstNull(log, "log");

            this.filePath = filePath;
            this.log = log;

            // A null resolver stops external DTDs and entities from being fetched.
            xdoc = new XmlDocument { XmlResolver = null };
            xdoc.Load(filePath);
        }

        /// <summary>
        /// Gets the value of the first element with the given name.
        /// </summary>
        /// <typeparam name="T">Type name of the setting.</typeparam>
        /// <param name="elementName">Element Name.</param>
        /// <returns>Setting.</returns>
        public virtual T GetValue<T>(string elementName)
        {
            // Takes the first element with this name at any depth; InnerText joins the text of all
            // its descendants.
            XmlNode element = xdoc.GetElementsByTagName(elementName).Item(0);
            if (element == null)
            {
                log.Warn("Could not load element [{0}]", elementName);
                return default(T);
            }

            T result;
            try
            {
                result = (T)Convert.ChangeType(element.InnerText, typeof(T));
            }
            catch (Exception exception)
            {
                log.Error(exception, "Could not cast value [{0}] to type [{1}]", element.InnerText, typeof(T).Name);
                return default(T);
            }

            return result;
        }

        /// <summary>
        /// Starts at the first Rebranding element and walks direct children by exact,
        /// case-sensitive name: ("A", "B") reads Rebranding/A/B. The document must contain a
        /// Rebranding element whenever at least one name is given.
        /// </summary>
        public virtual T GetValue<T>(params string[] elementNames)
        {
            XmlNode xmlnode = xdoc.GetElementsByTagName("Rebranding").Item(0);

            for (int i = 0; i < elementNames.Length; i++)
            {
                XmlNode foundNode = null;

                foreach (XmlNode node in xmlnode.ChildNodes.Cast<XmlNode>())
                {
                    if (node.Name == elementNames[i])
                    {
                        // The loop does not stop, so when several siblings share the name, the
                        // last one is used.
                        foundNode = node;
                    }
                }

                if (foundNode == null)
                {
                    log.Warn("Could not load element [{0}]", elementNames[i]);
                    return default(T);
                }
                xmlnode = foundNode;
            }

            T result;
            try
            {
                result = (T)Convert.ChangeType(xmlnode.InnerText, typeof(T));
            }
            catch (Exception exception)
            {
                log.Error(exception, "Could not cast value [{0}] to type [{1}]", xmlnode.InnerText, typeof(T).Name);
                return default(T);
            }

            return result;
        }

        /// <summary>
        /// Only the in-memory document changes; Save must be called to write it.
        /// </summary>
        public virtual void SetValue(string elementName, string newValue)
        {
            XmlNode element = xdoc.GetElementsByTagName(elementName).Item(0);

            if (element == null)
            {
                log.Warn("Could not load element [{0}]", elementName);
                return;
            }

            // Setting InnerText replaces all the element's children with one text node.
            element.InnerText = newValue;
        }

        public virtual string FilePath
        {
            get { return filePath; }
        }

        /// <summary>
        /// Writes to the given path, which need not be filePath.
        /// </summary>
        public virtual void Save(string file)
        {
            if (xdoc != null)
            {
                xdoc.Save(file);
            }
        }
    }
}
