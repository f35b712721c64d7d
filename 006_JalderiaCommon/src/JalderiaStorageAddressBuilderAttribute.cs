/*
 * Marker attribute with no members that, by default, can be applied to any target.
 */
using System;

namespace Jalderia.Common
{
    public class JalderiaStorageAddressBuilderAttribute : Attribute
    {
    }
}
