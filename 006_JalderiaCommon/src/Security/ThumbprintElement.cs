/*
 * Stores a thumbprint string that also serves as the element's collection key, so a keyed
 * collection holds one entry per thumbprint.
 */
#region

using System.Configuration;
using Jalderia.Base.Tracing;

#endregion

namespace Jalderia.Common.Security
{
	public class ThumbprintElement : JalderiaConfigurationElement
	{

		[ConfigurationProperty("thumbprint", DefaultValue = "", IsRequired = false)]
		public string Thumbprint
		{
			get { return (string)this["thumbprint"]; }
			set { this["thumbprint"] = value; }
		}

		public override object Key
		{
			get { return Thumbprint; }
		}
	}
}
