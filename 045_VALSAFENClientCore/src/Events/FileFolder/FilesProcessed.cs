/*
 * Bus event raised with a sequence of strings and a long.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FilesProcessed : Event<IEnumerable<string>, long>
    {
    }
}
