/*
 * A contravariant callback: a handler declared for object senders also serves any more specific
 * reference-type sender.
 */
using System;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface IJalderiaEventHandler<in TSender, in TArgs>
    {
        [AllowedRole(Permission.ReadOnly)]
        void EventHandler(TSender sender, TArgs args);
    }
}
