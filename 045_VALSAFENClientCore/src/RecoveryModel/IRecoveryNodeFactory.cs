/*
 * Declares a factory that builds recovery file and folder nodes from a name and a parent Node.
 */
using VALSAFEN.Client.Core.Domain.FileTree;

namespace VALSAFEN.Client.Core.RecoveryModel
{
    public interface IRecoveryNodeFactory
    {
        RecoveryFileNode NewFileNode(string name, Node parent);
        RecoveryFolderNode NewFolderNode(string name, Node parent);
    }
}
