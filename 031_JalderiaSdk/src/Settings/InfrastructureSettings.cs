/*
 * Groups the infrastructure's settings objects and creates each one lazily on first read of its
 * property. A missing policy therefore only surfaces as an exception when that property is first
 * used. The two database maintenance settings differ only in the component flag they pass.
 */
using Jalderia.Common;

namespace Jalderia.Sdk.Settings
{
	public sealed class InfrastructureSettings : InfrastructureObject
	{
        private DataBaseMaintenanceSetting taskManagerDbMaintenance;
        private DataBaseMaintenanceSetting eventManagerDbMaintenance;
	    private EsxAgentConfigurationSettings esxAgentSettings;


		internal InfrastructureSettings(Infrastructure infrastructure)
			: base(infrastructure)
		{
		}

		#region Public Methods

		public DataBaseMaintenanceSetting TaskManagerDbMaintenance
		{
			// If the constructor throws, nothing is assigned and the field stays null, so the next
			// read tries again.
			get { return taskManagerDbMaintenance ?? (taskManagerDbMaintenance = new DataBaseMaintenanceSetting(this.Infrastructure, JalderiaComponentFlag.TaskManagerDB)); }
		}
		
        public DataBaseMaintenanceSetting EventManagerDbMaintenance
		{
            get { return eventManagerDbMaintenance ?? (eventManagerDbMaintenance = new DataBaseMaintenanceSetting(this.Infrastructure, JalderiaComponentFlag.EventManagerDB)); }
		}

	    public EsxAgentConfigurationSettings EsxAgentSettings
	    {
	        get { return esxAgentSettings ?? (esxAgentSettings = new EsxAgentConfigurationSettings(this.Infrastructure)); }
	    }

		/// <summary>
		/// Reading each property creates any setting not yet built. An exception from one stops the
		/// refreshes after it.
		/// </summary>
		public override void Refresh()
		{
		    TaskManagerDbMaintenance.Refresh();
		    EventManagerDbMaintenance.Refresh();
		    EsxAgentSettings.Refresh();
		}

        #endregion
	}
}
