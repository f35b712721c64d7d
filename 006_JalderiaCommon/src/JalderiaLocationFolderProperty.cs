/*
 * Lists folder properties, two sizes and four info kinds, numbered 0 to 5 implicitly.
 */
namespace Jalderia.Common {
    public enum JalderiaLocationFolderProperty {
        TotalSize,
        FreeSize,
        DriveInfo,
        DirectoryInfo,
        NetworkContainerInfo,
        NetworkComputerInfo
    }
}
