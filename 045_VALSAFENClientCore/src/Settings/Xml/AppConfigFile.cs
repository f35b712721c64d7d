/*
 * Reads key/value pairs from the appSettings section of an app.config-style file, which the
 * XmlFile base constructor loads. The first GetValue call scans that section's add elements into a
 * case-insensitive dictionary, and later calls reuse it. The value found is then converted to the
 * requested type with Convert.ChangeType. XmlDoc and ConfigPath expose the loaded document and its
 * path.
 */
using Operations.Logger;
using System;
using System.Collections.Generic;
using System.Xml;

namespace VALSAFEN.Client.Core.Settings.Xml
{
    /// <summary>
    /// Reads configuration from AppConfig style xml file.
    /// </summary>
    public class AppConfigFile : XmlFile
    {
        public AppConfigFile(string filePath, ILog log) : base(filePath, log)
        {
        }

        /// <summary>
        /// Gets applicable value from APP_NAME.exe.config Asumes appSettings seciton.
        /// </summary>
        /// <typeparam name="T">Type name of the setting.</typeparam>
        /// <param name="elementName">Element Name.</param>
        /// <returns>Setting.</returns>
        public override T GetValue<T>(string elementName)
        {
            // If the section is missing the cache stays null and the next call scans again; keys
            // is assigned before the scan, so if reading throws midway the partial dictionary is
            // kept.
            if (keys == null)
            {
                try
                {
                    // Only the first appSettings element in document order is read.
                    XmlNode section = xdoc.GetElementsByTagName(cs_SECTION_SETTINGS).Item(0);
                    if (section == null)
                    {
                        log.Error("Cannot find section [{0}]", cs_SECTION_SETTINGS);
                        return default(T);
                    }
                    keys = new Dictionary<String, String>(StringComparer.OrdinalIgnoreCase);

                    using (XmlNodeReader _readXmlNode = new XmlNodeReader(section))
                    {
                        while (_readXmlNode.Read())
                        {
                            // Only add elements are read; any other element in the section is
                            // ignored.
                            if (_readXmlNode.NodeType == XmlNodeType.Element && _readXmlNode.Name == cs_NODE_KEY)
                            {
                                var keyAttribute = _readXmlNode.GetAttribute(cs_ATTR_KEY);
                                var valueAttribute = _readXmlNode.GetAttribute(cs_ATTR_VALUE);
                                // Entries without a key are skipped, and a repeated key keeps the
                                // last value.
                                if (!string.IsNullOrEmpty(keyAttribute))
                                {
                                    keys[keyAttribute] = valueAttribute;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    log.Error(e);
                    return default(T);
                }

                
            }

            // A missing key leaves value null: converting null to a value type such as int throws
            // and is logged with default returned, while a reference type gets null silently.
            keys.TryGetValue(elementName, out string value);
            T result;

            try
            {
                // Uses the current culture; "30" as int gives 30, and "abc" is logged and gives 0.
                result = (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception exception)
            {
                log.Error(exception, "Could not cast value [{0}] to type [{1}]", value, typeof(T).Name);
                return default(T);
            }

            return result;
        }

        /// <summary>
        /// The parsed document, for callers that rewrite the file.
        /// </summary>
        public XmlDocument XmlDoc => xdoc;

        /// <summary>
        /// The path given to the constructor.
        /// </summary>
        public string ConfigPath => filePath;

        const String cs_SECTION_SETTINGS = "appSettings";
        const String cs_NODE_KEY = "add";
        const String cs_ATTR_KEY = "key";
        const String cs_ATTR_VALUE = "value";
        /// <summary>
        /// Null until the first scan finds the section.
        /// </summary>
        Dictionary<String, String> keys;
    }
}
