/*
 * Stores a single name that also serves as the element's collection key, so a keyed collection
 * holds one entry per name; the name defaults to empty.
 */
#region

using System.Configuration;
using Jalderia.Base.Tracing;

#endregion

namespace Jalderia.Common.Security
{
	public class JalderiaOuConfigElement : JalderiaConfigurationElement
	{
		[ConfigurationProperty("name", DefaultValue = "", IsRequired = false)]
		public string Name
		{
			get { return (string)this["name"]; }
			set { this["name"] = value; }
		}

		public override object Key
		{
			get { return Name; }
		}
	}
}
