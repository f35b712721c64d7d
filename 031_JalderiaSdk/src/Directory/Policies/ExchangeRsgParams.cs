using System;

using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>
	/// This class defines the parameters required by Exchange2K7 to create RSG.
	/// This is a simple wrapper for JalderiaExchange2K7CreateRecoveryStorageGroupRule.
	/// </summary>
	public class ExchangeRsgParams
	{
		/// <summary>
		/// A struct rule held by value; the internal property hands out a copy.
		/// </summary>
		private JalderiaExchange2K7CreateRecoveryStorageGroupRule jalderiaExchangeRsgParams;

		/// <param name="systemFolderPath">Valid path of new location to which to recovery database files.</param>
		/// <param name="logFolderPath">Valid path of new location to which to recovery log files and system files.</param>
		public ExchangeRsgParams(string systemFolderPath, string logFolderPath)
		{
			// Only null is rejected; empty paths pass.
			if(systemFolderPath == null)
			{
				throw new ArgumentNullException("systemFolderPath");
			}
			if(logFolderPath == null)
			{
				throw new ArgumentNullException("logFolderPath");
			}
			jalderiaExchangeRsgParams.systemFolderPath = systemFolderPath;
			jalderiaExchangeRsgParams.logFolderPath = logFolderPath;
		}

		internal ExchangeRsgParams(JalderiaExchange2K7CreateRecoveryStorageGroupRule jalderiaExchangeRsgParams)
		{
			this.jalderiaExchangeRsgParams = jalderiaExchangeRsgParams;
		}

		public string SystemFolderPath
		{
			get
			{
				return jalderiaExchangeRsgParams.systemFolderPath;
			}
		}

		public string LogFolderPath
		{
			get
			{
				return jalderiaExchangeRsgParams.logFolderPath;
			}
		}

		internal JalderiaExchange2K7CreateRecoveryStorageGroupRule JalderiaExchangeRsgParams
		{
			get
			{
				return jalderiaExchangeRsgParams;
			}
		}
	}
}
