/*
 * Translates time zone names between Windows ids and tz database ids using a windowsZones XML
 * table stored as a resource. The table is parsed once, on the first conversion, into MapZone
 * rows, each pairing a Windows id (other) and a territory with a single tz id (type).
 * ConvertFromLinuxStandartName first matches a standard name against the system's time zones and,
 * for GMT names, round-trips through both table lookups. Every public method rewraps failures in
 * an Exception whose message carries the argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Jalderia.Common.TimeZones
{
    internal static class TimeZoneConverter
    {
        private struct MapZone
        {
            public string other;
            public string territory;
            public string type;

            /// <summary>
            /// Attribute names match ignoring case and values are trimmed. A missing attribute
            /// stays an empty string, so lookups never meet null fields.
            /// </summary>
            public MapZone(XmlNode node)
            {
                other = string.Empty;
                territory = string.Empty;
                type = string.Empty;
                foreach (XmlAttribute attribute in node.Attributes)
                {
                    if (attribute.Name.Equals("other", StringComparison.InvariantCultureIgnoreCase))
                        other = attribute.Value.Trim();
                    if (attribute.Name.Equals("territory", StringComparison.InvariantCultureIgnoreCase))
                        territory = attribute.Value.Trim();
                    if (attribute.Name.Equals("type", StringComparison.InvariantCultureIgnoreCase))
                        type = attribute.Value.Trim();
                }
            }
        }

        private static readonly object latch = new object();
        /// <summary>
        /// volatile lets readers outside the lock see the list only after it is fully built.
        /// </summary>
        private static volatile List<MapZone> mapZones;

        public static string ConvertFromLinuxStandartName(string linuxStandartName)
        {
            string result;
            try
            {
                result = string.Empty;
                // StandardName is compared exactly, including case, and the first match's Id is
                // the result.
                result = TimeZoneInfo.GetSystemTimeZones().Where(c => c.StandardName.Equals(linuxStandartName)).Select(c => c.Id).FirstOrDefault();
                if (string.IsNullOrEmpty(result))
                {
                    // Names starting with GMT get the Etc/ prefix, are mapped to a Windows id, and
                    // are mapped back to that id's territory 001 tz id: "GMT+3" becomes
                    // "Etc/GMT+3", then the Windows id listed for it, then the 001 entry for that
                    // Windows id.
                    if (linuxStandartName.StartsWith("GMT", StringComparison.InvariantCultureIgnoreCase))
                    //GMT -->> Etc/GMT
                    {
                        result = ConvertToWindowsTimeZoneId("Etc/" + linuxStandartName);
                        result = ConverToLinuxTimeZoneId(result);
                    }
                    else
                    {
                        throw new Exception(string.Format("Unknown linux standart name '{0}'.", linuxStandartName));
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the unknown-name case above, is rewrapped with all
                // system StandardNames joined by ';' to show what could have matched.
                string systemTimeZones = string.Empty;
                TimeZoneInfo.GetSystemTimeZones().Select(c => c.StandardName).ToList().ForEach(c => systemTimeZones = systemTimeZones + c + ";");
                throw new Exception(string.Format("Error in ConvertFromLinuxStandartName. Argument '{0}'. GetSystemTimeZones.StandardName '{1}'", linuxStandartName, systemTimeZones), ex);
            }
            return result;
        }

        public static string ConverToLinuxTimeZoneId(string windoswTimeZoneId)
        {
            try
            {
                // Only rows with territory 001 qualify, so a Windows id yields a single default tz
                // id. First throws when none matches, and the catch rewraps that error.
                return MapZones.Where(c => c.other.Equals(windoswTimeZoneId, StringComparison.InvariantCultureIgnoreCase) && c.territory.Equals("001")).Select(c => c.type).First();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Error in ConverToLinuxTimeZoneId. Argument '{0}'", windoswTimeZoneId), ex);
            }
        }

        public static string ConvertToWindowsTimeZoneId(string linuxTimeZoneId)
        {
            try
            {
                // Any territory matches here: the first row whose tz id matches gives its Windows
                // id.
                return MapZones.Where(c => c.type.Equals(linuxTimeZoneId, StringComparison.InvariantCultureIgnoreCase)).Select(c => c.other).First();
            }
            catch (Exception ex)
            {
                throw new Exception(string.Format("Error in ConvertToWindowsTimeZoneId. Argument '{0}'", linuxTimeZoneId), ex);
            }
        }

        private static IEnumerable<MapZone> MapZones
        {
            get
            {
                // Double-checked: the outer test skips the lock once the table is loaded, and the
                // inner test stops a second thread from parsing it again.
                if (mapZones == null)
                {
                    lock (latch)
                    {
                        if (mapZones == null)
                        {
                            var parseMapZones = new List<MapZone>();
                            var xmlDocument = new XmlDocument();
                            xmlDocument.LoadXml(TimeZoneResources.windowsZones);
                            XmlElement root = xmlDocument.DocumentElement;
                            // GetElementsByTagName searches below the document element, and the
                            // first child of the windowsZones element it finds is taken as the
                            // mapTimezones list.
                            XmlNode mapZoneNodes =
                                root.GetElementsByTagName("windowsZones")[0].FirstChild; //first child = <mapTimezones>
                            foreach (XmlNode node in mapZoneNodes.ChildNodes)
                            {
                                // Comment nodes are skipped; every other child is read as a
                                // mapZone entry.
                                if (node.NodeType != XmlNodeType.Comment)
                                {
                                    var mapZone = new MapZone(node);
                                    // A type listing several tz ids, such as "A B", becomes one
                                    // row per id with the same other and territory, so each id can
                                    // be looked up on its own.
                                    if (mapZone.type.Contains(" "))
                                    {
                                        foreach (string type in
                                            mapZone.type.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries))
                                            parseMapZones.Add(new MapZone
                                            {
                                                other = mapZone.other,
                                                territory = mapZone.territory,
                                                type = type
                                            });
                                    }
                                    else
                                    {
                                        parseMapZones.Add(mapZone);
                                    }
                                }
                            }
                            // Assigned only after parsing ends, so no reader sees a partial list.
                            mapZones = parseMapZones;
                        }
                    }
                }
                return mapZones;
            }
        }
    }
}
