/*
 * Reads the key/value pairs of an XML file's appSettings section into a Hashtable and serves them
 * as strings or as parsed bool, int, decimal and Color values. One shared instance is created
 * lazily through Instance, and until Load runs every read returns an empty string or a default.
 * The typed getters check a value with KeyIsValid before parsing it, and return false or 0 for a
 * missing or unparsable key instead of throwing.
 */
using System;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.Globalization;

namespace DorbeVex.Common
{
    public class ApplicationConfig
    {
        /// <summary>
        /// Element and attribute names of the &lt;appSettings&gt;&lt;add key="..." value="..."/&gt;
        /// layout that Load reads.
        /// </summary>
        private const string cs_SECTION_SETTINGS = "appSettings";

        private const string cs_NODE_KEY = "add";
        private const string cs_ATTR_KEY = "key";
        private const string cs_ATTR_VALUE = "value";

        protected enum TValidateResult
        {
            OK,
            Required,
            Empty,
            WrongFormat,
            Absent,
            NewNotCategorized
        }

        private string toStr(Object value)
        {
            string ret = "";

            // A null value, which is what an add element without a value attribute produces,
            // becomes the empty string.
            if(null != value)
            {
                ret = value.ToString();
            }

            return ret;
        }

        protected Hashtable keys = new Hashtable();
        /// <summary>
        /// Created on the first Instance access under syncRoot. The second null check inside the
        /// lock stops two racing threads from both creating an instance.
        /// </summary>
        protected static ApplicationConfig instance = null;
        protected static readonly object syncRoot = new Object();

        protected ApplicationConfig()
        {
        }

        public static ApplicationConfig Instance
        {
            get
            {
                if( instance == null )
                {
                    lock( syncRoot )
                    {
                        if( instance == null )
                            instance = new ApplicationConfig();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// A missing key and a key with no value both give the empty string, never null.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string ret = string.Empty;

                lock( syncRoot )
                {
                    if(keys.ContainsKey(key) ) ret = toStr(keys[key] );
                }

                return ret;
            }
        }

        /// <summary>
        /// required and canBeEmpty are both false here, so a missing key reports Absent and an
        /// empty string value reports Empty.
        /// </summary>
        protected TValidateResult KeyIsValid(string key, Type valueType)
        {
            return KeyIsValid(key, valueType, false, false);
        }

        protected TValidateResult KeyIsValid(string key, Type valueType, bool required, bool canBeEmpty)
        {
            TValidateResult res = TValidateResult.OK;

            if (keys.ContainsKey(key))
            {
                // Types other than string, int, bool and decimal are not checked and report OK
                // whenever the key is present.
                if (valueType.Equals(typeof(string)))
                {
                    if (this[key] == "" && !canBeEmpty)
                    {
                        res = TValidateResult.Empty;
                    }
                }
                else if (valueType.Equals(typeof(int)))
                {
                    try {int.Parse(this[key]);} catch {res = TValidateResult.WrongFormat; }
                }
                else if (valueType.Equals(typeof(bool)))
                {
                    // bool.Parse accepts "True" or "false" in any case, but not "1" or "yes".
                    try { bool.Parse(this[key]); } catch { res = TValidateResult.WrongFormat; }
                }
                else if (valueType.Equals(typeof(decimal)))
                {
                    try
                    {
                        // Parsing always uses en-US formatting, whatever the machine culture, so
                        // "1.5" means one and a half. GetDecimal parses with the same format.
                        Convert.ToDecimal(this[key],
                            new CultureInfo("en-US").NumberFormat);
                    }
                    catch
                    {
                        res = TValidateResult.WrongFormat;
                    }
                }
            }
            else
            {
                if (required)
                    res = TValidateResult.Required;
                else
                    res = TValidateResult.Absent;
            }

            return res;
        }

        public bool GetBool(string key)
        {
            if (KeyIsValid(key, typeof(bool)) != TValidateResult.OK) 
                return false;

            return bool.Parse(this[key]);
        }

        public int GetInt(string key)
        {
            if (KeyIsValid(key, typeof(int)) != TValidateResult.OK) 
                return 0;

            return int.Parse(this[key]);
        }

        public decimal GetDecimal(string key)
        {
            if (KeyIsValid(key, typeof(decimal)) != TValidateResult.OK) 
                return 0;

            return decimal.Parse(this[key], new CultureInfo("en-US").NumberFormat);
        }

        /// <summary>
        /// Unlike the other getters, this one skips KeyIsValid, so a missing key or unknown name
        /// gives an all-zero color rather than an exception.
        /// </summary>
        public Color GetColor(string key)
        {
            string colorName = this[key];
            return Color.FromName(colorName);
        }

        public virtual bool Load(string path)
        {
            XmlDocument file = new XmlDocument();
            // A null XmlResolver keeps the document from fetching external DTDs or entities while
            // it loads.
            file.XmlResolver = null;
            XmlNode xmlProcessFilters;

            try 
            {
                file.Load(path);

                // If the file has no appSettings element, Item(0) is null and the XmlNodeReader
                // constructor throws. The catch below logs that and rethrows it.
                xmlProcessFilters = file.GetElementsByTagName(cs_SECTION_SETTINGS).Item(0);

                using (XmlNodeReader reader = new XmlNodeReader(xmlProcessFilters))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == cs_NODE_KEY)
                        {
                            string key = reader.GetAttribute(cs_ATTR_KEY);
                            string val = reader.GetAttribute(cs_ATTR_VALUE);

                            // Assigning by index lets a repeated key overwrite its earlier value.
                            // The table is never cleared, so keys from an earlier Load remain.
                            keys[key] = val;
                        }
                    }
                }
            }
            catch(Exception e)
            {
                SysLog.Error(e, Resources.MB_ConfigurationFileErrorText);
                // After logging, throw; rethrows the original exception with its stack trace
                // intact.
                throw;
            }

            // True when the table holds any key at all, including keys kept from an earlier Load.
            return keys.Count > 0;
        }
    }
}
