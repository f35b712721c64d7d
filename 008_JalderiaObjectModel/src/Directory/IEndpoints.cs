/*
 * Declares endpoint management with an EndpointChanged event; add and update take the endpoint by
 * ref, and update and delete return bool.
 */
using System;
using System.Collections.Generic;

using Jalderia.Common;
using Jalderia.Common.Security;


namespace Jalderia.ObjectModel.Directory
{
    [RemotingShareInterface]
    public interface IEndpoints
    {
        event EventHandler<ChangedEventArgs<Endpoint>> EndpointChanged;
        
        void AddEndpoint(ref Endpoint endpoint);
        bool UpdateEndpoint(ref Endpoint endpoint);
        bool DeleteEndpoint(Guid endpointId);
        Endpoint GetEndpoint(Guid endpointId);
        
        [AllowedRole(Permission.Read)] IEnumerable<Endpoint> EnumEndpoints();


    }
}
