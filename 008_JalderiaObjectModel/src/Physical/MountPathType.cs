/*
 * Mount target kind: Path is 0 and Letter is 1.
 */
namespace Jalderia.ObjectModel.Physical
{
    public enum MountPathType
    {
        Path = 0,
        Letter
    }
}
