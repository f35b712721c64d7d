/*
 * Describes one release as an XML-serializable tree. Version, download URL, build type and release
 * date sit beside nested prerequisite objects for host OS, .NET level, update groups and update
 * types, plus one polymorphic update step. The nested prerequisite classes share min/max range
 * bases.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using VALSAFEN.SharedEverywhere;

using Updater.UpdateLogics;


namespace Updater
{
	public class VersionDescription
	{
		[XmlAttribute]
		public string ProductVersion
		{
			get;
			set;
		}

		public string UpdateUrl
		{
			get;
			set;
		}

		public HostOSPrerequisite HostOS
		{
			get;
			set;
		}

		public DotNetPrerequisite DotNetPlatform
		{
			get;
			set;
		}

		[XmlAttribute]
		public string BuildType
		{
			get;
			set;
		}

		/// <summary>
		/// Serialized as xs:dateTime text. When the attribute is absent, the property stays
		/// DateTime.MinValue.
		/// </summary>
		[XmlAttribute]
		public DateTime ReleaseDate
		{
			get;
			set;
		}

		public List<UpdateGroupPrerequisite> UpdateGroups
		{
			get;
			set;
		}

		public List<UpdateTypePrerequisite> UpdateTypes
		{
			get;
			set;
		}

		/// <summary>
		/// Declared as the abstract base. The XmlInclude attributes on that base let XmlSerializer
		/// write and read the concrete subclass through an xsi:type attribute.
		/// </summary>
		public UpdateLogicBase UpdateLogic
		{
			get;
			set;
		}

		/// <summary>
		/// Both bounds serialize as XML attributes, so TVersion has to be a simple type such as
		/// string or int.
		/// </summary>
		public abstract class MinMaxPrerequisite<TVersion>
		{
			[XmlAttribute]
			public TVersion MinVersion
			{
				get;
				set;
			}

			[XmlAttribute]
			public TVersion MaxVersion
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Same min/max pattern with int bounds. An omitted bound deserializes to 0.
		/// </summary>
		public abstract class MinMaxHashcodePrerequisite
		{
			[XmlAttribute]
			public int MinHashcode
			{
				get;
				set;
			}

			[XmlAttribute]
			public int MaxHashcode
			{
				get;
				set;
			}
		}

		public class HostOSPrerequisite : MinMaxPrerequisite<string>
		{
			public PlatformPrerequisite Platform
			{
				get;
				set;
			}

			/// <summary>
			/// Flags enum where Any equals x86 | x64 (1 | 2 = 3). A HasFlag test for either depth
			/// therefore succeeds on Any.
			/// </summary>
			[Flags]
			public enum CompatibleBitDepths
			{
				x86 = 0x0001,
				x64 = 0x0002,
				Any = 0x0003
			}

			public CompatibleBitDepths CompatibleBitDepth
			{
				get;
				set;
			}

			public class PlatformPrerequisite
			{
				[XmlAttribute]
				public Compatibilities Compatibility
				{
					get;
					set;
				}

				public List<PlatformID> Platforms
				{
					get;
					set;
				}
			}
		}

		/// <summary>
		/// None is 0, which is the value an enum field keeps when the XML omits it.
		/// </summary>
		public enum Compatibilities
		{
			None = 0,
			Compatible = 1,
			Incompatible = 2
		}

		public class EntityIDPrerequisite
		{
			public List<string> Entities
			{
				get;
				set;
			}

			[XmlAttribute]
			public Compatibilities Compatibility
			{
				get;
				set;
			}
		}

		public class DotNetPrerequisite : MinMaxPrerequisite<int>
		{
		}

		public class InstalledVersionPrerequisite : MinMaxPrerequisite<string>
		{
		}

		public class UpdateGroupPrerequisite
		{
			public EntityIDPrerequisite EntityID
			{
				get;
				set;
			}

			public string AccountNameMask
			{
				get;
				set;
			}

			public class AccountNameHashcodePrerequisite : MinMaxHashcodePrerequisite
			{
			}

			public AccountNameHashcodePrerequisite AccountNameHashcode
			{
				get;
				set;
			}

			[XmlAttribute]
			public DateTime AvailableFrom
			{
				get;
				set;
			}
		}

		public class UpdateTypePrerequisite
		{
			/// <summary>
			/// The members have fixed numbers, but XmlSerializer writes enum names, so renaming a
			/// member breaks existing XML.
			/// </summary>
			public enum UpdateTypes
			{
				Notify = 0,
				AutoUpdateIfAllowedForAccount = 1,
				ForceAutoUpdate = 2
			}

			public UpdateTypes UpdateType
			{
				get;
				set;
			}

			public InstalledVersionPrerequisite InstalledClientVersion
			{
				get;
				set;
			}

			public string DisplayMessage
			{
				get;
				set;
			}
		}
	}
}
