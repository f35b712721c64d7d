/*
 * Bundles an agent monitor with a WCF context channel as an immutable pair, readable only through
 * the two accessor methods.
 */
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.ObraLio
{
	internal sealed class MonitorEntry
	{
		#region Fields

		private readonly IAgentMonitor m_AgentMonitor;
		private readonly global::System.ServiceModel.IContextChannel m_ContextChannel;

		#endregion

		#region Constructors

		/// <summary>
		/// Stores both arguments as given, with no null checks.
		/// </summary>
		public MonitorEntry(IAgentMonitor monitor, global::System.ServiceModel.IContextChannel contextChannel)
		{
			m_AgentMonitor = monitor;
			m_ContextChannel = contextChannel;
		}

		#endregion

		#region Methods

		public IAgentMonitor Monitor()
		{
			return m_AgentMonitor;
		}

		public global::System.ServiceModel.IContextChannel ContextChannel()
		{
			return m_ContextChannel;
		}

		#endregion
	}
}
