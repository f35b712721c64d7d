/*
 * A visitor over file-tree items gets one callback for each folder and one for each file.
 */
namespace DorbeVex.Client.Library.Core.FileTree
{

    public interface IFiletreeVisitor
    {
        void OnFolder(FiletreeItem folder);
        void OnFile(FiletreeItem file);
    }

}
