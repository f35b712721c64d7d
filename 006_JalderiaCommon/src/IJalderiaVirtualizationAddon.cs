/*
 * Storage addon that can detach a virtual machine identified by a catalog id.
 */
using System;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface IJalderiaVirtualizationAddon : IJalderiaStorageAddon
    {
        void DetachVirtualMachine(Guid catalogId);
    }
}
