/*
 * Holds one authority entry from configuration: its kind, a name and an assembly-qualified type
 * name, all optional.
 */
#region

using System;
using System.Configuration;

#endregion

namespace Jalderia.Common.Security
{
	public class JalderiaAuthorityConfigElement : JalderiaConfigurationElement
	{
		[ConfigurationProperty("type", DefaultValue = AuthorityType.None, IsRequired = false)]
		public AuthorityType Type
		{
			get { return (AuthorityType)this["type"]; }
			set { this["type"] = value; }
		}

		[ConfigurationProperty("name", IsRequired = false)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		[ConfigurationProperty("typeAssemblyQualifiedName", IsRequired = false)]
		public string ClassQualifiedName
		{
			get { return (string)this["typeAssemblyQualifiedName"]; }
			set { this["typeAssemblyQualifiedName"] = value; }
		}

		/// <summary>
		/// The authority kind is the collection key, so a collection keeps one entry per
		/// AuthorityType value, and entries left unset share the None key.
		/// </summary>
		public override object Key
		{
			get { return Type; }
		}
	}
}
