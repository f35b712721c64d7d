/*
 * Serializable TaskResult subclass that adds no members or behaviour of its own.
 */
using System;

using Jalderia.Common;

namespace Jalderia.ObjectModel
{
    [Serializable]
    public class EsxAgentTaskResult : TaskResult
    {
    }
}
