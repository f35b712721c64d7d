/*
 * A single-method contract that produces a location's address as a string through BuildAddress.
 */
using System.Security.Principal;

namespace Jalderia.Sdk.FileSystem
{
    public interface IAddressableLocation
    {
        string BuildAddress();
    }
}
