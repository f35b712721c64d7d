/*
 * Describes one storage: its identity, owning computer, address, medium, role and state, plus a
 * Hashtable of extra properties keyed by JalderiaStorageProperty names. It also implements custom
 * serialization by named entries. GetObjectData writes each field under its own name. The
 * serialization constructor reads the same names back through SerializationHelpers.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Text;
using Jalderia.Base;
using Jalderia.Base.Storage;

namespace Jalderia.Common
{
    /// <summary>
    /// The version attribute sets current version 2 and, through its one-argument constructor,
    /// minimal supported version 0.
    /// </summary>
    [Serializable]
    [StorageDataVersion(2)]
    public struct JalderiaStorageInfo : ISerializable
    {
        public Guid id;
        public string name;
        public Guid computerId;
        public string address;
        public JalderiaStorageMediumType mediumType;
        public DateTime creationTime;
        public DateTime modificationTime;
        /// <summary>
        /// Keys are the string names of JalderiaStorageProperty members. ToString and GetLogId look
        /// values up by those names, so a key stored under another spelling is not found.
        /// </summary>
        public Hashtable properties;
        public JalderiaStorageRole role;

        /// <summary>
        /// Fields marked IgnoreFieldOnCompare are runtime or bookkeeping data. They are meant to be
        /// skipped when two storage infos are compared.
        /// </summary>
        [IgnoreFieldOnCompare]
        public StorageState state;

        [IgnoreFieldOnCompare]
        public CheckCode checkResult;

        // metadata directory relative path to some source directory
        [IgnoreFieldOnCompare]
        public string MetadataPathname;

        // fil in for readonly storage's created by Capture task
        [IgnoreFieldOnCompare]
        public Guid CaptureTaskId;

        /// <summary>
        /// Nullable so that "no version recorded" differs from version 0. GetObjectData writes this
        /// entry only when it has a value.
        /// </summary>
        [IgnoreFieldOnCompare]
        public int? storageVersion;

        [IgnoreFieldOnCompare]
        public string jalderiaVersion;

        [IgnoreFieldOnCompare]
        public Guid OffsiteEndpointId;

        /// <summary>
        /// state is printed from the struct field, and version prints empty when storageVersion is
        /// null. checkResult, MetadataPathname, CaptureTaskId, jalderiaVersion and
        /// OffsiteEndpointId are not part of the text.
        /// </summary>
        public override string ToString()
        {
            var propertiesStr = string.Empty;
            if (properties != null)
            {
                var sb = new StringBuilder();
                // Only keys named in JalderiaStorageProperty are printed, in enum order. Other
                // keys in the table are left out.
                foreach (var key in Enum.GetNames(typeof(JalderiaStorageProperty)))
                {
                    if (properties.ContainsKey(key))
                    {
                        // Each value goes through JalderiaEventObjectInfo, so a string prints
                        // quoted, for example ReadOnly = True ; for a bool and Name = 'x' ; for a
                        // string.
                        sb.Append(string.Format("{0} = {1} ; ", key, new JalderiaEventObjectInfo(properties[key])));
                    }
                }
                propertiesStr = sb.ToString();
            }

            return string.Format(
                @"JalderiaStorageInfo{{" +
                @"address = '{0}', computerId = {1}, creationTime = {2}, id = {3}, mediumType = '{4}', modificationTime = {5}, name = '{6}', role = '{7}', state = '{8}'" +
                @",version = '{9}', properties = <{10}>}}",
                address, computerId.ToString(), creationTime.ToString(), id.ToString(), mediumType.ToString(), modificationTime.ToString(), name, role.ToString(), state, storageVersion, propertiesStr
            );
        }

        /// <summary>
        /// Builds name|RO-or-RW|id/temp. For example, a storage "S1" with ReadOnly = true and no
        /// TemporaryStorageId gives S1|RO|&lt;id&gt;/P. A missing properties table gives RW and P.
        /// The ReadOnly value is cast to bool directly.
        /// </summary>
        public string GetLogId()
        {
            return string.Format("{0}|{1}|{2}/{3}",
                                 name,
                                 this.properties != null && this.properties.ContainsKey(JalderiaStorageProperty.ReadOnly.ToString()) && (bool)this.properties[JalderiaStorageProperty.ReadOnly.ToString()] ? "RO" : "RW",
                                 this.id,
                                 (this.properties != null && this.properties.ContainsKey(JalderiaStorageProperty.TemporaryStorageId.ToString())) ? this.properties[JalderiaStorageProperty.TemporaryStorageId.ToString()] : "P");
        }

        #region ISerializable implementation

        /// <summary>
        /// Assigning this = new JalderiaStorageInfo() first gives every field its default, as a
        /// struct constructor must before the fields are set one by one. The names present in the
        /// stream are listed once by EnumKeys, and that list is passed to every read.
        /// </summary>
        public JalderiaStorageInfo(SerializationInfo info, StreamingContext context)
        {
            this = new JalderiaStorageInfo();
            var members = SerializationHelpers.EnumKeys(info);
            this.id = SerializationHelpers.GetValueOrDefault<Guid>(info, "id", members);
            this.name = SerializationHelpers.GetValueOrDefault<string>(info, "name", members);
            this.computerId = SerializationHelpers.GetValueOrDefault<Guid>(info, "computerId", members);
            this.address = SerializationHelpers.GetValueOrDefault<string>(info, "address", members);
            this.mediumType = SerializationHelpers.GetValueOrDefault<JalderiaStorageMediumType>(info, "mediumType", members);
            this.creationTime = SerializationHelpers.GetValueOrDefault<DateTime>(info, "creationTime", members);
            this.modificationTime = SerializationHelpers.GetValueOrDefault<DateTime>(info, "modificationTime", members);
            this.properties = SerializationHelpers.GetValueOrDefault<Hashtable>(info, "properties", members);
            this.role = SerializationHelpers.GetValueOrDefault<JalderiaStorageRole>(info, "role", members);
            this.state = SerializationHelpers.GetValueOrDefault<StorageState>(info, "state", members);
            this.checkResult = SerializationHelpers.GetValueOrDefault<CheckCode>(info, "checkResult", members);
            this.MetadataPathname = SerializationHelpers.GetValueOrDefault<string>(info, "MetadataPathname", members);
            this.CaptureTaskId = SerializationHelpers.GetValueOrDefault<Guid>(info, "CaptureTaskId", members);
            this.storageVersion = SerializationHelpers.GetValueOrDefault<int?>(info, "storageVersion", members);
            this.jalderiaVersion = SerializationHelpers.GetValueOrDefault<string>(info, "jalderiaVersion", members);
            this.OffsiteEndpointId = SerializationHelpers.GetValueOrDefault<Guid>(info, "OffsiteEndpointId", members);
        }

        /// <summary>
        /// Entry names here must match the names read in the serialization constructor. Renaming
        /// one side alone breaks the round trip for that field.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("id", this.id, typeof(Guid));
            info.AddValue("name", this.name, typeof(string));
            info.AddValue("computerId", this.computerId, typeof(Guid));
            info.AddValue("address", this.address, typeof(string));
            info.AddValue("mediumType", this.mediumType, typeof(JalderiaStorageMediumType));
            info.AddValue("creationTime", this.creationTime, typeof(DateTime));
            info.AddValue("modificationTime", this.modificationTime, typeof(DateTime));
            info.AddValue("properties", this.properties, typeof(Hashtable));
            info.AddValue("role", this.role, typeof(JalderiaStorageRole));
            info.AddValue("state", this.state, typeof(StorageState));
            info.AddValue("checkResult", this.checkResult, typeof(CheckCode));
            info.AddValue("MetadataPathname", this.MetadataPathname, typeof(string));
            info.AddValue("CaptureTaskId", this.CaptureTaskId, typeof(Guid));
            // A null storageVersion writes no entry at all. On reading, the field is then left to
            // GetValueOrDefault for a missing name.
            if (this.storageVersion.HasValue)
            {
                info.AddValue("storageVersion", this.storageVersion, typeof(int));
            }
            info.AddValue("jalderiaVersion", this.jalderiaVersion, typeof(string));
            info.AddValue("OffsiteEndpointId", this.OffsiteEndpointId, typeof(Guid));
        }
        #endregion
    };
}
