using System;

namespace Jalderia.Common
{
	/// <summary>
	/// Class defines the component configurator.
	/// Class tagged with this option can be used to configure and unconfigure
	/// jalderia components.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class JalderiaComponentConfigurationAttribute : Attribute
	{		
		#region Fields

		/// <summary>
		/// All fields are readonly, and NeedConfigureMethodName is always "NeedConfigure" because
		/// no constructor sets it. The single-name constructor uses "Configure" and "Unconfigure".
		/// </summary>
		public readonly string ComponentName;
		
		public readonly string ConfigureMethodName;
		public readonly string UnconfigureMethodName;
		 public readonly string NeedConfigureMethodName = "NeedConfigure";

		#endregion
		
		/// <summary>
		/// Constructor &#59; Defines the component name.
		/// </summary>
		/// <param name="name"> 
		/// string &#59; component name
		/// </param>
		public JalderiaComponentConfigurationAttribute(string name)
			:this(name, "Configure", "Unconfigure")
		{
		}

		/// <summary>
		/// Constructor &#59; Defines the component name and the configure and unconfigure methods.
		/// </summary>
		/// <param name="name"> 
		/// string &#59; component name
		/// </param>
		/// <param name="configureMethodname"> 
		/// configure method to call
		/// </param>
		/// <param name="unconfigureMethodname"> 
		/// unconfigure method to call
		/// </param>
		public JalderiaComponentConfigurationAttribute(string name, string configureMethodname, string unconfigureMethodname)
		{
			this.ComponentName = name;
			this.ConfigureMethodName = configureMethodname;
			this.UnconfigureMethodName = unconfigureMethodname;
		}

	}
}
