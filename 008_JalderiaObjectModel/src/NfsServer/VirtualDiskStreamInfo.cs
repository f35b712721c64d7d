/*
 * A serializable record linking a stream Guid to a disk file name and an ESX disk controller type.
 */
using System;

using Jalderia.Base.VMware;

namespace Jalderia.ObjectModel.NfsServer
{
    [Serializable]
    public class VirtualDiskStreamInfo
    {
        public Guid StreamId { get; set; }
        public string FileName { get; set; }
        public EsxDiskControllerType ControllerType { get; set; }

        public override string ToString()
        {
            // Lists all three values, for example "StreamId: <guid>, FileName: <name>,
            // ControllerType: <type>".
            return string.Format("StreamId: {0}, FileName: {1}, ControllerType: {2}", StreamId, FileName, ControllerType);
        }
    }
}
