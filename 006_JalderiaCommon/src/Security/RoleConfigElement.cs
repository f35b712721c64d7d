/*
 * Maps a role between its configuration form and an AuthorityRole. The constructor copies a role's
 * fields plus a group into attributes, and ToRole rebuilds a role from them with an optional
 * account list. Permission, Guid and UserCreated are stored as plain attribute values and
 * converted when read, and entries are keyed by name.
 */
#region

using System;
using System.Collections.Generic;
using System.Configuration;

using Jalderia.Base.Tracing;

#endregion

namespace Jalderia.Common.Security
{
	public class RoleConfigElement : JalderiaConfigurationElement
	{
		public override object Key
		{
			get { return Name; }
		}

		[ConfigurationProperty("name", DefaultValue = "", IsKey = true, IsRequired = true)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		[ConfigurationProperty("description", DefaultValue = "", IsKey = false, IsRequired = true)]
		public string Description
		{
			get { return (string)this["description"]; }
			set { this["description"] = value; }
		}

		/// <summary>
		/// Raw integer storage for the permission; Permission below casts to and from it, so a
		/// number with no named enum value still round-trips unchanged.
		/// </summary>
		[ConfigurationProperty("permission", DefaultValue = 0, IsKey = false, IsRequired = false)]
		public int _Permission
		{
			get { return (int)this["permission"]; }
			set { this["permission"] = value; }
		}

		public Permission Permission
		{
			get { return (Permission)_Permission; }
			set { _Permission = (int)value; }
		}

		[ConfigurationProperty("group", DefaultValue = "", IsKey = false, IsRequired = false)]
		public string Group
		{
			get { return (string)this["group"]; }
			set { this["group"] = value; }
		}

		[ConfigurationProperty("guid", DefaultValue = "00000000-0000-0000-0000-000000000000", IsKey = false, IsRequired = false)]
		public Guid Guid
		{
			// Parses the stored value's text on each read, so both the string default and a Guid
			// written by the setter come back as a Guid; text that does not parse throws.
			get { return Guid.Parse(this["guid"].ToString()); }
			set { this["guid"] = value; }
		}

		[ConfigurationProperty("usercreated", DefaultValue = "false", IsKey = false, IsRequired = false)]
		public bool UserCreated
		{
			get
			{
				bool result;
				// Any text other than "true" or "false" in either case leaves result false.
				bool.TryParse(this["usercreated"].ToString(), out result);
				return result;
			}
			set { this["usercreated"] = value; }
		}

		public RoleConfigElement()
		{
		}

		public RoleConfigElement(AuthorityRole role, string group)
			: this()
		{
			Guid = role.Guid;
			Name = role.Name;
			Description = role.Description;
			Permission = role.Permission;
			Group = group;
			UserCreated = role.UserCreated;
		}

		public AuthorityRole ToRole(IEnumerable<string> accounts = null)
		{
			return new AuthorityRole(Name, Description, Permission, accounts, Guid, UserCreated, Group);
		}
	}
}
