/*
 * Serializable BackupTaskResult subclass that adds no members or behaviour.
 */
using System;

using Jalderia.Common;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class EsxAgentBackupTaskResult : BackupTaskResult
    {
    }
}
