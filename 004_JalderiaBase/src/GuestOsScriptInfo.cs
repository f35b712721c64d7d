using System;


namespace Jalderia.Base
{
	/// <summary>
	/// Encapsulates information about a script file to be executed in the
	/// guest OS.
	/// </summary>
	[Serializable]
	public class GuestOsScriptInfo
	{

		/// <summary>
		/// Selection of the VMs the script applies to.
		/// </summary>
		public MetaItemSelection vmSelection;

		/// <summary>
		/// Determines the script trigger type - pre or post operation.
		/// </summary>
		public GuestOsScriptTriggerType triggerType;

		/// <summary>
		/// Path to the command interpreter to be used to execute the script file.
		/// Environment variables in the string are expanded
		/// </summary>
		public string commandInterpreter;

		/// <summary>
		/// Command interpreter specific arguments. Environment variables in the 
		/// strings '$(SCRIPTPATH)' and '$(SCRIPTBODY)' are expanded using the actual 
		/// script path and contents.
		/// </summary>
		public string commandInterpreterArgs;

		/// <summary>
		/// Path to the script file relative to the guest OS folder that JALDERIA uses
		/// to transfer script files inside VMs.
		/// </summary>
		public string scriptPath;

		/// <summary>
		/// The contents of the script. Will be written to 'scriptPath'.
		/// </summary>
		public string scriptBody;

		/// <summary>
		/// The exit code that indicates success. The value can be zero or an error code that determines the success of the guest action
		/// </summary>
		public int expectedExitCode;

		/// <summary>
		/// Maximum time in seconds to wait for the script to finish execution.
		/// </summary>
		public int maxTimeout;

		/// <summary>
		/// Indicates whether the script file should be deleted after the execution.
		/// </summary>
		public bool deleteOnSuccess;

		/// <summary>
		/// Defaults used when the caller sets no value: two retries, ten apart. The unit of the
		/// interval is not set here.
		/// </summary>
		public int retryCount = 2;
		/// <summary>
		/// Only retryCount and retryInterval carry initializers; every other field starts at its
		/// type default, so maxTimeout and expectedExitCode are zero unless set.
		/// </summary>
		public int retryInterval = 10;

	}
}
