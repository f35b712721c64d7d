/*
 * Describes one update request and passes it between processes as an XML file. The request covers
 * the product, installed and target versions, account, paths and logging settings. Write
 * serializes it to a new file in an Updater folder under the temp directory and returns that path;
 * Read deserializes it from a given path. XmlVersion and XmlUri wrap Version and Uri so that each
 * is written as its text form. They convert implicitly both ways, and null maps to null.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Updater.Shared
{
    public class UpdaterUpdateCommand
    {
        public XmlUri BaseUri { get; set; }

        public string ProductName { get; set; }

        public XmlVersion InstalledClientVersion { get; set; }

        public XmlVersion InstalledProductVersion { get; set; }

        public string AccountName { get; set; }

        public int EntityId { get; set; }

        public string BuildType { get; set; }

        public string AppPath { get; set; }

        public string UpdateType { get; set; }

        public XmlVersion TargetVersion { get; set; }

        public string LogsFolder { get; set; }

        public string LogLevel { get; set; }

        public string Write()
        {
            // A fresh GUID name keeps concurrent writers from sharing a file, so the file opened
            // next is always new.
            var path = Path.Combine(Path.GetTempPath(), "Updater", $"{Guid.NewGuid()}.xml");
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fileStream = File.OpenWrite(path))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UpdaterUpdateCommand));
                serializer.Serialize(fileStream, this);
            }
            return path;
        }

        public static UpdaterUpdateCommand Read(string commandFilePath)
        {
            using (FileStream fileStream = File.OpenRead(commandFilePath))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UpdaterUpdateCommand));
                return (UpdaterUpdateCommand)serializer.Deserialize(fileStream);
            }
        }
    }

    public class XmlVersion : IXmlSerializable
    {
        private Version _value;

        public XmlVersion()
        {

        }

        public XmlVersion(Version source)
        {
            _value = source;
        }

        /// <summary>
        /// Both conversions are null-tolerant, so a missing element can round-trip as null.
        /// </summary>
        public static implicit operator Version(XmlVersion o)
        {
            if (o == null) return null;
            return o._value;
        }

        public static implicit operator XmlVersion(Version o)
        {
            if (o != null)
                return new XmlVersion(o);
            return (XmlVersion)null;
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Reads the element's text and moves past the element; Version.Parse throws on text
            // that is not a version.
            _value = Version.Parse(reader.ReadElementContentAsString());
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteValue(_value.Build < 0 ? _value.ToString(2) + ".0.0" : _value.Revision <= 0 ? _value.ToString(3) + ".0" : _value.ToString(4));
        }
    }

    public class XmlUri : IXmlSerializable
    {
        private Uri _value;

        public XmlUri()
        {

        }

        public XmlUri(Uri source)
        {
            _value = source;
        }

        public static implicit operator Uri(XmlUri o)
        {
            if (o == null) return null;
            return o._value;
        }

        public static implicit operator XmlUri(Uri o)
        {
            if (o != null)
                return new XmlUri(o);
            return (XmlUri)null;
        }

        public System.Xml.Schema.XmlSchema GetSchema()
            {
                return null;
            }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // The Uri(string) constructor throws UriFormatException for text that is not an
            // absolute URI.
            _value = new Uri(reader.ReadElementContentAsString());
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteValue(_value.ToString());
        }
    }
}
