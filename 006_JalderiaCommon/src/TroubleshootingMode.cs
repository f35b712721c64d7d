/*
 * Two troubleshooting modes; Default is zero and therefore the field default.
 */
using System;

namespace Jalderia.Common
{
    [Serializable]

    public enum TroubleshootingMode : int
    {
        Default             = 0,
        FileSystemDump      = 1
    };
}
