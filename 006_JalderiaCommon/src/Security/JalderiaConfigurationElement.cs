/*
 * Base for configuration elements that expose the value a collection uses as their unique key.
 */
#region

using System.Configuration;
using Jalderia.Base.Tracing;


#endregion

namespace Jalderia.Common.Security
{
	public abstract class JalderiaConfigurationElement : ConfigurationElement
	{
		public abstract object Key { get; }
	}
}
