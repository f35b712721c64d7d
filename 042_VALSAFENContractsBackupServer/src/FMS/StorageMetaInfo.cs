/*
 * Describes a backup storage as a list of machines, each with software and hardware details, and a
 * list of backup sessions, each with its volumes. ErrorMessage is a separate field for error text.
 * The list fields start as empty lists, so a freshly constructed object returns empty lists rather
 * than null until a setter assigns something else. Nested types keep the XML nested: each
 * ComputerInfo holds SoftwareInfo and HardwareInfo, and each SessionInfo holds VolumeInfo entries.
 * A few session fields are written as XML attributes rather than child elements.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace VALSAFEN.Contracts.BackupServer.FMS {
    public class StorageMetaInfo {
        #region Public Properties

        /// <summary>
        /// This returns the _computers field. The setter accepts null, which replaces the default
        /// empty list.
        /// </summary>
        public List<ComputerInfo> Computers {
            get { return _computers; }
            set { _computers = value; }
        }

        public List<SessionInfo> Sessions {
            get { return _sessions; }
            set { _sessions = value; }
        }

        public string ErrorMessage {
            get; set;
        }

        #endregion

        #region Data Members

        /// <summary>
        /// These are initialised inline, so a new StorageMetaInfo starts with empty lists that
        /// items can be added to right away.
        /// </summary>
        List<ComputerInfo> _computers = new List<ComputerInfo>();
        List<SessionInfo> _sessions = new List<SessionInfo>();

        #endregion

        #region Nested Classes

        public class ComputerInfo {
            #region Public Properties

            public string MachineName {
                get; set;
            }

            public string JalderiaVersion {
                get; set;
            }

            public SoftwareInfo Software {
                get; set;
            }

            public HardwareInfo Hardware {
                get; set;
            }

            #endregion

            #region Nested Classes

            public class HardwareInfo {
                #region Public Properties
                public int CpuCount {
                    get; set;
                }

                public int CpuSpeed {
                    get; set;
                }

                public string CpuType {
                    get; set;
                }

                /// <summary>
                /// RamSize is a ulong, so it cannot be negative and can hold values beyond the
                /// Int64 range.
                /// </summary>
                public ulong RamSize {
                    get; set;
                }
                #endregion
            }
            #endregion

            #region Nested Classes

            public class SoftwareInfo {
                #region Public Properties

                public bool Is64BitOperatingSystem { get; set; }

                public OperatingSystemInfo OperatingSystem { get; set; }

                public bool IsWorkstation { get; set; }

                #endregion

                #region Nested Classes

                public class OperatingSystemInfo {
                    #region Public Properties

                    /// <summary>
                    /// Platform uses the System.PlatformID enum, which XmlSerializer writes by
                    /// member name.
                    /// </summary>
                    public PlatformID Platform {
                        get; set;
                    }

                    public string ServicePack {
                        get; set;
                    }

                    public string Version {
                        get; set;
                    }
                    #endregion
                }
                #endregion

                /// <summary>
                /// A public parameterless constructor, which XmlSerializer needs to create
                /// instances.
                /// </summary>
                public SoftwareInfo() { }
            }
            #endregion
        }

        public class SessionInfo {
            #region Public Properties
            /// <summary>
            /// Like the outer lists, this starts as an empty list and can be replaced, even with
            /// null, through the setter.
            /// </summary>
            public List<VolumeInfo> Volumes {
                get { return _volumes; }
                set { _volumes = value; }
            }

            /// <summary>
            /// This refers to the FirmwareType enum nested at the end of StorageMetaInfo.
            /// </summary>
            public FirmwareType FirmwareType { get; set; }

            /// <summary>
            /// CompletionTime is a non-nullable DateTime, so a session that never sets it carries
            /// DateTime.MinValue.
            /// </summary>
            public DateTime CompletionTime { get; set; }

            public DateTime CreationTime { get; set; }

            /// <summary>
            /// XmlAttribute writes IsCompleted, Path and CatalogName as attributes of the session
            /// element rather than child elements. Removing the attribute changes the XML layout.
            /// </summary>
            [XmlAttribute]
            public bool IsCompleted { get; set; }

            [XmlAttribute]
            public string Path { get; set; }

            [XmlAttribute]
            public string CatalogName { get; set; }

            #endregion

            #region Data Members

            List<VolumeInfo> _volumes = new List<VolumeInfo>();

            #endregion

            #region Nested Classes
            public class VolumeInfo {
                #region Public Properties
                public string Name {
                    get; set;
                }

                public string FileSystem {
                    get; set;
                }

                public ulong FreeSpace {
                    get; set;
                }

                public string Label {
                    get; set;
                }

                public ulong Size {
                    get; set;
                }

                /// <summary>
                /// IsFullBackup is set per volume, so one session can list both full and non-full
                /// volumes.
                /// </summary>
                public bool IsFullBackup {
                    get; set;
                }
                #endregion
            }
            #endregion
        }
        #endregion

        #region Enums

        /// <summary>
        /// Unknown is the first member, so it is the default value 0. A session whose firmware type
        /// is never set reports Unknown.
        /// </summary>
        public enum FirmwareType {
            Unknown,
            Bios,
            Uefi,
        }
        #endregion
    }
}
