/*
 * Declares one parameterless Unconfigure method with no result.
 */
namespace Jalderia.Common
{
    public interface IJalderiaUnconfigurable
    {
        void Unconfigure();
    }
}
