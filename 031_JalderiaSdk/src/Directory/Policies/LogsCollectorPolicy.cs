using System;
using System.Linq;
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Tasks;
using Jalderia.Sdk.Directory;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>
	/// Logs collection Policy.
	/// </summary>
	sealed class LogsCollectorPolicy : Policy
	{
		#region Static Constructor

		/// <summary>
		/// Registers the RaisedProperty members of this type once, before any instance raises
		/// change notifications.
		/// </summary>
		static LogsCollectorPolicy()
		{
			InfrastructureObservableObject.AddRaisedProperties(typeof(LogsCollectorPolicy));
		}

		#endregion

		public LogsCollectorPolicy(Infrastructure infrastructure)
			: base(infrastructure, JalderiaPolicyType.LogsCollector, true)
		{
			// Log collection is not tied to a licensed component, so no component flag is
			// assigned.
			ComponentId = JalderiaComponentFlag.NotAssigned;
		}


		#region Public Interface

		/// <summary>
		/// Gets or sets computer to collect logs from. Null if just DB server is to be used. 
		/// </summary>
		[RaisedProperty]
		public Computer CollectFromComputer
		{
			get
			{
			    lock (SyncRoot)
			    {
			        // The rule stores only the computer id. If no computer with that id is in
			        // Infrastructure.Computers, the getter returns null, the same as when no rule
			        // is set.
			        return GetSingleRuleValue<Guid>(JalderiaPolicyRuleType.LogCollectionFromMachineId,
			                                        out Guid id)
			                   ? Infrastructure.Computers.FirstOrDefault(
			                                                   comp => comp.Id == id)
			                   : null;
			    }
			}

			set
			{
			    lock (SyncRoot)
			    {
			        // A null computer is written as null rather than dereferenced, which clears
			        // the stored id.
			        if (value == null)
			            SetSingleRuleValue(JalderiaPolicyRuleType.LogCollectionFromMachineId, value);
			        else
			            SetSingleRuleValue(JalderiaPolicyRuleType.LogCollectionFromMachineId, value.Id);

			        IsDirty = true;
			    }

				// Raised outside the lock so that handlers reading other properties cannot block
				// on SyncRoot.
				NotifyPropertyChanged("CollectFromComputer");
			}
		}

		/// <summary>
		/// Gets or sets from date to get logs

		/// </summary>
		[RaisedProperty]
		public DateTime? FromDate
		{
			get
			{
			    lock (SyncRoot)
			    {
			        // When no rule is set the result is null, not DateTime.MinValue, so callers
			        // can tell an open start from an explicit date.
			        return GetSingleRuleValue(JalderiaPolicyRuleType.LogCollectionFromDateTime,
			                                  out DateTime date)
			                   ? date
			                   : (DateTime?) null;
			    }
			}
			set
			{
			    lock (SyncRoot)
			    {
			        // A null value is passed straight through to the rule store.
			        SetSingleRuleValue(JalderiaPolicyRuleType.LogCollectionFromDateTime, value);
			        IsDirty = true;
			    }

			    NotifyPropertyChanged("FromDate");
			}
		}

		/// <summary>
		/// Gets or sets to dare to get logs
		/// </summary>
		[RaisedProperty]
		public DateTime? ToDate
		{
			get
			{
			    lock (SyncRoot)
			    {
			        // Reads the same way as FromDate. No ordering between FromDate and ToDate is
			        // enforced here.
			        return GetSingleRuleValue(JalderiaPolicyRuleType.LogCollectionToDateTime,
			                                  out DateTime date)
			                   ? date
			                   : (DateTime?) null;
			    }
			}
			set
			{
			    lock (SyncRoot)
			    {
			        SetSingleRuleValue(JalderiaPolicyRuleType.LogCollectionToDateTime, value);
			        IsDirty = true;
			    }

			    NotifyPropertyChanged("ToDate");
			}
		}

		#endregion
	}
}
