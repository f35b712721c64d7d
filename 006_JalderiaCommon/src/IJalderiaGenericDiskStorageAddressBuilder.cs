/*
 * Adds an IStorageLocker getter for an address; the credential may be null.
 */
using System;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface IJalderiaGenericDiskStorageAddressBuilder : IJalderiaLocationAddressBuilder
    {
        IStorageLocker GetLocker(String address, JalderiaCredential? credential);
    }
}
