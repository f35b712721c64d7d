/*
 * Serializable snapshot of an operating system's platform, version and service pack that converts
 * implicitly to and from System.OperatingSystem. Serialization writes and reads the three values
 * under fixed keys, so GetObjectData and the deserializing constructor must keep the same key
 * names. Equality compares all three values, and the mixed == operators first convert the
 * OperatingSystem side to this type before comparing.
 */
namespace Jalderia.Common
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Информация об операционной системе компьютера
    /// </summary>
    [Serializable]
    public class ComputerOperatingSystem : ISerializable
    {
        public ComputerOperatingSystem(PlatformID platform, Version version)
        {
            Platform = platform;
            Version = version;
            ServicePack = string.Empty;
        }

        /// <summary>
        /// Called by the formatter; the keys must match those written in GetObjectData, and a
        /// missing key makes GetValue throw.
        /// </summary>
        public ComputerOperatingSystem(SerializationInfo info, StreamingContext context)
        {
            Version = (Version)info.GetValue("_version", typeof(Version));
            ServicePack = (string)info.GetValue("_servicePack", typeof(string));
            Platform = (PlatformID)info.GetValue("_platform", typeof(PlatformID));
        }

        /// <summary>
        /// Used only by the implicit conversion from OperatingSystem, whose object initializer then
        /// overwrites all three properties.
        /// </summary>
        private ComputerOperatingSystem()
        {
            Version = new Version();
        }

        /// <summary>
        /// Семейство операционных систем
        /// </summary>
        /// <returns>Платформа, на которой запущен компьютер.</returns>
        public PlatformID Platform { get; private set; }

        /// <summary>
        /// Пакет обновлений, установленный на данном компьютере
        /// </summary>
        /// <returns>Пакет обновлений, установленный на данном компьютере, или пустая строка (""), если пакет обновлений не установлен.</returns>
        public string ServicePack { get; private set; }

        /// <summary>
        /// Старшие и младшие номера версии, номер сборки системы и номер редакции
        /// </summary>
        /// <returns>Объект, который описывает номер версии.</returns>
        public Version Version { get; private set; }

        /// <summary>
        /// Строковое представление номера версии операционной системы Version
        /// </summary>
        public string VersionString
        {
            get
            {
                return Version.ToString();
            }
        }

        public static implicit operator ComputerOperatingSystem(OperatingSystem value)
        {
            // A null input converts to null instead of throwing.
            if (ReferenceEquals(null, value)) return null;
            return new ComputerOperatingSystem { Platform = value.Platform, ServicePack = value.ServicePack, Version = value.Version };
        }

        public static implicit operator OperatingSystem(ComputerOperatingSystem value)
        {
            if (ReferenceEquals(null, value)) return null;
            // ServicePack is not passed on, because this constructor takes only platform and
            // version, so the result reports no service pack.
            var operatingSystem = new OperatingSystem(value.Platform, value.Version);
            return operatingSystem;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
             {
                throw new ArgumentNullException("info");  
             }
            info.AddValue("_version", Version);
            info.AddValue("_servicePack", ServicePack);
            info.AddValue("_platform", Platform);
        }

        public override string ToString()
        {
            // Formats via the converted OperatingSystem, so the text shows Platform and Version
            // but never ServicePack.
            return ((OperatingSystem)this).ToString();
        }

        /// <summary>
        /// Expects a non-null other; Equals(object) and the == operators filter out null before
        /// calling it.
        /// </summary>
        protected bool Equals(ComputerOperatingSystem other)
        {
            return Platform == other.Platform && string.Equals(ServicePack, other.ServicePack) && Equals(Version, other.Version);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // For example, Win32NT (2) with null ServicePack and Version gives 2*397=794, then
                // 794*397=315218; unchecked lets larger products wrap instead of throwing.
                int hashCode = (int)Platform;
                hashCode = (hashCode * 397) ^ (ServicePack != null ? ServicePack.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Version != null ? Version.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match, so an instance of a derived type never equals a base instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((ComputerOperatingSystem)obj);
        }

        public static bool operator ==(OperatingSystem os, ComputerOperatingSystem cos)
        {
            // Returns false when either side is null, even when both are, so != then returns true
            // for two nulls.
            if (ReferenceEquals(null, os) || ReferenceEquals(null, cos))
            {
                return false;
            }
            // The OperatingSystem is copied into this type, including its ServicePack, before the
            // field-by-field comparison.
            ComputerOperatingSystem jalderiaOperatingSystem = os;
            return cos.Equals(jalderiaOperatingSystem);
        }

        public static bool operator !=(OperatingSystem os, ComputerOperatingSystem cos)
        {
            return !(os == cos);
        }

        public static bool operator ==(ComputerOperatingSystem cos, OperatingSystem os)
        {
            if (ReferenceEquals(null, os) || ReferenceEquals(null, cos))
            {
                return false;
            }
            ComputerOperatingSystem jalderiaOperatingSystem = os;
            return cos.Equals(jalderiaOperatingSystem);
        }

        public static bool operator !=(ComputerOperatingSystem cos, OperatingSystem os)
        {
            return !(cos == os);
        }

    }
}
