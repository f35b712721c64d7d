/*
 * Serializable field bag holding a source address and port and a target address and port for a
 * cross-site task.
 */
using System;
namespace Jalderia.ObjectModel
{
    [Serializable]
    public class CrossSiteTaskParameters
    {
        public string SourceAddress;
        public int SourceRwblPort;
        public string TargetAddress;
        public int TargetSecurePort;

    }
}
