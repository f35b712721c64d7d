using System;

namespace Jalderia.Common
{
	/// <summary>
	/// Class defines the component configurator.
	/// Class tagged with this option can be used to configure and unconfigure
	/// JALDERIA Agents.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class JalderiaAgentEngineConfigurationAttribute : Attribute
	{
		/// <summary>
		/// Constructor &#59; Defines the component name.
		/// </summary>
		/// <param name="name"> 
		/// string &#59; component name
		/// </param>
		public JalderiaAgentEngineConfigurationAttribute(string name)
		{
			// With no method name given, the configurator must expose a method named "Configure".
			// Both properties stay settable after construction.
			this.EngineName = name;
			this.MethodName = "Configure";
		}

		/// <summary>
		/// Constructor &#59; Defines the component name and the method to call.
		/// </summary>
		/// <param name="name"> 
		/// string &#59; component name
		/// </param>
		/// <param name="methodname"> 
		/// method to call
		/// </param>
		public JalderiaAgentEngineConfigurationAttribute(string name, string methodname)
		{
			this.EngineName = name;
			this.MethodName = methodname;
		}

		/// <summary>
		/// Component name
		/// </summary>
		public string EngineName { get; set; }

		/// <summary>
		/// Method to call
		/// </summary>
		public string MethodName { get; set; }
	}
}
