/*
 * Gives any location a name, a path and a count of its children.
 */
namespace Jalderia.Sdk.FileSystem
{
    public interface ILocationItemInfo
    {
        // Properties

        string Name { get; }
        string Path { get; }
        int ChildCount { get; }
    }
}
