using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace DorbeVex.Common
{
    /// <summary>
    /// The appSettings of the client's config file (ValleLin.exe.config), which AppSettings loads
    /// once and reads by key.
    /// </summary>
    public static class VALSAFENConfig
    {
        public static readonly ConfigKeys Keys = new ConfigKeys();

        public class ConfigKeys
        {
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            /// <summary>
            /// Reads every configuration/appSettings/add key="..." value="..." of the file; false
            /// when the file does not exist or holds no appSettings.
            /// </summary>
            public bool Load(string path)
            {
                if (!File.Exists(path))
                {
                    return false;
                }

                var doc = new XmlDocument();
                doc.Load(path);
                XmlNodeList nodes = doc.SelectNodes("/configuration/appSettings/add");
                lock (_values)
                {
                    _values.Clear();
                    foreach (XmlElement node in nodes)
                    {
                        _values[node.GetAttribute("key")] = node.GetAttribute("value");
                    }

                    return _values.Count > 0;
                }
            }

            /// <summary>
            /// The value of the key, or null when the file does not hold it.
            /// </summary>
            public string this[string key]
            {
                get
                {
                    lock (_values)
                    {
                        string value;
                        return _values.TryGetValue(key, out value) ? value : null;
                    }
                }
            }

            public int GetInt(string key)
            {
                int value;
                return int.TryParse(this[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
            }

            public decimal GetDecimal(string key)
            {
                decimal value;
                return decimal.TryParse(this[key], NumberStyles.Number, CultureInfo.InvariantCulture, out value) ? value : 0m;
            }

            public bool GetBool(string key)
            {
                bool value;
                return bool.TryParse(this[key], out value) && value;
            }
        }
    }
}
