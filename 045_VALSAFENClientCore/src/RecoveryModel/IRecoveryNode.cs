/*
 * Declares a recovery tree node with names, a full path, a parent link, children reached by index
 * and counted by NodesCount, flags and deletion.
 */
using VALSAFEN.Client.Core.Domain.FileTree;

// ReSharper disable once CheckNamespace
namespace VALSAFEN.Client.Core.RecoveryModel {
  public interface IRecoveryNode {
    bool InfoLoaded { get; set; }
    string Name { get; }
    string FullPath { get; }
    string RecoveryName { get; }
    bool IsContainer { get; }
    int NodesCount { get; }
    bool IsSystem { get; set; }
    IRecoveryNode RecoveryNodeParent { get; }
    IRecoveryNode GetRecoveryNodeChild(int idx);
    void Delete();
  }
}
