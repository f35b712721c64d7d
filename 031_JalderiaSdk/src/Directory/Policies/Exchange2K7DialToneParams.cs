using System;

using Jalderia.Base;
using Jalderia.Common;
using Exchange2K7DialtoneAction = Jalderia.Common.JalderiaExchange2K7DialtoneAction;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>
	/// This class defines the parameters required by Exchange2K7 to recover databases to new location.
	/// This is a simple wrapper for JalderiaExchange2K7DialToneRule.
	/// </summary>
	public class Exchange2K7DialToneParams
	{
		/// <summary>
		/// A struct rule held by value, so the public constructor fills its fields in place and the
		/// internal property returns a copy.
		/// </summary>
		private JalderiaExchange2K7DialtoneRule jalderiaExchange2K7DialtoneRule;

		/// <param name="storageGroupName">This is a dummy parameter used for storing Storage Group in policy table.</param>
		/// <param name="systemFolderPath">Valid path of new location to which to recovery database files.</param>
		/// <param name="logFolderPath">Valid path of new location to which to recovery log files and system files.</param>
		/// <param name="dialtoneAction">DialToneAction to be invoked.</param>
		public Exchange2K7DialToneParams(string storageGroupName,
			string systemFolderPath,
			string logFolderPath,
			Exchange2K7DialtoneAction dialtoneAction)
		{
			// Only null is rejected; empty strings pass, and storageGroupName is checked even
			// though it only fills the policy table.
			if(storageGroupName == null)
			{
				throw new ArgumentNullException("storageGroupName");
			}
			if(systemFolderPath == null)
			{
				throw new ArgumentNullException("systemFolderPath");
			}
			if(logFolderPath == null)
			{
				throw new ArgumentNullException("logFolderPath");
			}
			jalderiaExchange2K7DialtoneRule.storageGroupName = storageGroupName;
			jalderiaExchange2K7DialtoneRule.systemFolderPath = systemFolderPath;
			jalderiaExchange2K7DialtoneRule.logFolderPath = logFolderPath;
			jalderiaExchange2K7DialtoneRule.actions = dialtoneAction;
		}

		/// <summary>
		/// Wraps a rule read from a stored policy without any null checks on its fields.
		/// </summary>
		internal Exchange2K7DialToneParams(JalderiaExchange2K7DialtoneRule jalderiaExchange2K7DialtoneRule)
		{
			this.jalderiaExchange2K7DialtoneRule = jalderiaExchange2K7DialtoneRule;
		}

		public string StorageGroupName
		{
			get
			{
				return jalderiaExchange2K7DialtoneRule.storageGroupName;
			}
		}

		public string SystemFolderPath
		{
			get
			{
				return jalderiaExchange2K7DialtoneRule.systemFolderPath;
			}
		}

		public string LogFolderPath
		{
			get
			{
				return jalderiaExchange2K7DialtoneRule.logFolderPath;
			}
		}

		public Exchange2K7DialtoneAction DialtoneAction
		{
			get
			{
				return jalderiaExchange2K7DialtoneRule.actions;
			}
		}

		internal JalderiaExchange2K7DialtoneRule JalderiaExchange2K7DialtoneRule
		{
			get
			{
				return jalderiaExchange2K7DialtoneRule;
			}
		}
	}
}
