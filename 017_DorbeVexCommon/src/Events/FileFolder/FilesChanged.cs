/*
 * An empty event class whose behavior all comes from Event<Int64, Int64>.
 */
using System;

namespace DorbeVex.Common.Events.FileFolder
{
    public class FilesChanged : DorbeVex.Common.EventBus.Event<Int64, Int64>
    {
    }
}
