/*
 * Creates a maintenance policy fixed to the DeleteMarkedSessions mode, either as a new policy or
 * bound to existing policy info.
 */
using Jalderia.Common;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Directory.Policies
{
    public sealed class StorageDeleteMarkedSessionsPolicy : MaintenancePolicy
    {
        /// <summary>
        /// Static type constructor.
        /// </summary>
        static StorageDeleteMarkedSessionsPolicy()
        {
            // Raise this property in case when Storage object was changed
            InfrastructureObservableObject.AddRaisedProperties(typeof(StorageDeleteMarkedSessionsPolicy));
        }

        public StorageDeleteMarkedSessionsPolicy(Infrastructure infrastructure) : base(infrastructure, JalderiaMaintenanceMode.DeleteMarkedSessions) 
        { }

        internal StorageDeleteMarkedSessionsPolicy(Infrastructure infrastructure, JalderiaPolicyInfo info) : base(infrastructure, JalderiaMaintenanceMode.DeleteMarkedSessions) 
        {
            // Assigned after the base constructor has run, so the supplied info replaces whatever
            // PolicyInfo held after base initialization.
            PolicyInfo = info;
        }
    }
}
