/*
 * Bus event raised with a string, a long and a DateTime.
 */
using System;
using VALSAFEN.Client.Core.Events.EventBus;

namespace VALSAFEN.Client.Core.Events.FileFolder
{
    public class FileUnchanged : Event<string, long, DateTime>
    {
    }
}
