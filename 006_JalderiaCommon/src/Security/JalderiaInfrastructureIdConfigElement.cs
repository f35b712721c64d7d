/*
 * Stores an infrastructure id whose value also serves as the element's collection key.
 */
#region

using System.Configuration;
using Jalderia.Base.Tracing;

#endregion

namespace Jalderia.Common.Security
{
	public class JalderiaInfrastructureIdConfigElement : JalderiaConfigurationElement
	{
		[ConfigurationProperty("id", DefaultValue = "", IsRequired = false)]
		public string Id
		{
			get { return (string)this["id"]; }
			// Dashes are stripped on write, so "ab-12" and "ab12" end up as the same key.
			set { this["id"] = value.Replace("-", ""); }
		}

		public override object Key
		{
			get { return Id; }
		}
	}
}
