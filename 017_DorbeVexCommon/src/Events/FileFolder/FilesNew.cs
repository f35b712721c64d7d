/*
 * Same empty shape as FilesChanged, so only the class type tells them apart.
 */
using System;

namespace DorbeVex.Common.Events.FileFolder
{
    public class FilesNew : DorbeVex.Common.EventBus.Event<Int64, Int64>
    {
    }
}
