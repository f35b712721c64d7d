/*
 * Describes one authorization server entry as a configuration element. The address is its key, so
 * a keyed collection holds at most one entry per address, and the port falls back to zero when its
 * attribute is absent.
 */
#region

using System.Configuration;
using Jalderia.Base.Tracing;
using Jalderia.Common.Security;

#endregion

namespace Jalderia.Common.Security
{
	public class AuthorizationServerConfigElement : JalderiaConfigurationElement
	{
		public override object Key
		{
			get { return Address; }
		}

		[ConfigurationProperty("address", DefaultValue = "", IsKey = true, IsRequired = true)]
		public string Address
		{
			get { return (string)this["address"]; }
			set { this["address"] = value; }
		}

		[ConfigurationProperty("port", DefaultValue = 0, IsKey = false, IsRequired = false)]
		public int Port
		{
			get { return (int)this["port"]; }
			set { this["port"] = value; }
		}

		public AuthorizationServerConfigElement()
		{
		}

		/// <summary>
		/// Assigns through the property setters, so both values are written into the element's
		/// attribute store.
		/// </summary>
		public AuthorizationServerConfigElement(string address, int port)
			: this()
		{
			Address = address;
			Port = port;
		}
	}
}
