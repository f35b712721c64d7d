/*
 * Joins IJalderiaComponent and all eight manager interfaces shown into one interface marked
 * RemotingShareInterface. InitializeServer returns an IVsphere handle for a server, port and
 * credentials.
 */
using System;
using System.Xml.Serialization;


using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;
using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Common;


namespace Jalderia.ObjectModel.Esx.Autotest.Managers
{
    [RemotingShareInterface]
    public interface IVmwareManager : IJalderiaComponent, IMachineManager, IDataTransferManager, IEnumerator, IFileManager, IDatacenterManager, ISnapshotManager, IComputeResorceManager, IInventoryManager
    {

        IVsphere InitializeServer(string targetServer, Int32 port, string username, string password);





    }
}
