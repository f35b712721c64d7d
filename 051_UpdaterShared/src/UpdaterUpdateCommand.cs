/*
 * Describes one request to the updater process and moves it through an XML file. Write serializes
 * the request to a new GUID-named file in the temp "Updater" folder and returns its path, and Read
 * loads such a file back. XmlVersion and XmlUri store Version and Uri values as plain element
 * text. Their implicit conversions map null to null, so unset values are simply left out of the
 * file.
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
            // This is the same temp folder the factory copies the updater into. The GUID name
            // keeps concurrent commands from sharing a file.
            var commandFilePath = Path.Combine(Path.GetTempPath(), "Updater", $"{Guid.NewGuid()}.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(commandFilePath));
            // OpenWrite does not truncate an existing file, but the GUID name means the file is
            // always new.
            using (var writer = File.OpenWrite(commandFilePath))
            {
                var xmlSerializer = new XmlSerializer(typeof(UpdaterUpdateCommand));
                xmlSerializer.Serialize(writer, this);
            }

            return commandFilePath;
        }

        public static UpdaterUpdateCommand Read(string commandFilePath)
        {
            using (var stream = File.OpenRead(commandFilePath))
            {
                var xmlSerializer = new XmlSerializer(typeof(UpdaterUpdateCommand));
                return (UpdaterUpdateCommand)xmlSerializer.Deserialize(stream);
            }
        }
    }

    public class XmlVersion : IXmlSerializable
    {
        Version _value;

        public XmlVersion()
        {
        }

        public XmlVersion(Version source)
        {
            this._value = source;
        }

        public static implicit operator Version(XmlVersion o)
        {
            return o?._value;
        }

        public static implicit operator XmlVersion(Version o)
        {
            // A null Version gives a null property, which XmlSerializer leaves out, so reading it
            // back leaves the property null.
            if (o != null)
            {
                return new XmlVersion(o);
            }

            return null;
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // Version.Parse throws if the element is empty or not a version.
            this._value = Version.Parse(reader.ReadElementContentAsString());
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteValue(_value.Build < 0 ? (_value.ToString(2) + ".0.0") : _value.Revision <= 0 ? (_value.ToString(3) + ".0") : _value.ToString(4));
        }
    }

    public class XmlUri : IXmlSerializable
    {
        Uri _value;

        public XmlUri()
        {
        }

        public XmlUri(Uri source)
        {
            this._value = source;
        }

        public static implicit operator Uri(XmlUri o)
        {
            return o?._value;
        }

        public static implicit operator XmlUri(Uri o)
        {
            if (o != null)
            {
                return new XmlUri(o);
            }

            return null;
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            // The Uri constructor throws on relative or malformed text, so only absolute URIs read
            // back.
            this._value = new Uri(reader.ReadElementContentAsString());
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteValue(_value.ToString());
        }
    }
}
