/*
 * Declares a marker attribute with no properties or constructor arguments.
 */
using System;

namespace Jalderia.Common
{
    public class RemotingShareInterfaceAttribute : Attribute
    {
        public RemotingShareInterfaceAttribute()
        {
        }
    }
}
