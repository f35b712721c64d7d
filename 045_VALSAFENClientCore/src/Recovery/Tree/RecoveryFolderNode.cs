/*
 * A folder node in the recovery tree exposed through IRecoveryNode. Its settable IsSystem flag is
 * read by its children.
 */
using System;
using VALSAFEN.Client.Core.Domain.FileTree;

namespace VALSAFEN.Client.Core.Recovery.Tree
{
  public class RecoveryFolderNode : FolderListNode, IRecoveryNode
  {
    public RecoveryFolderNode(String name, Node parent)
      : base(name, parent)
    {
    }

    public bool InfoLoaded { get; set; }

    #region IRecoveryNode

    public IRecoveryNode RecoveryNodeParent { get { return (IRecoveryNode)Parent; } }

    public IRecoveryNode GetRecoveryNodeChild(int idx)
    {
      return (IRecoveryNode)Get(idx);
    }

    public String RecoveryName { get { return Name.Replace("\\", ""); } }

    public String FullPath { get { return Path; } }
    
    public bool IsSystem { get; set; }

    /// <summary>
    /// True only for a direct child of a node flagged IsSystem; a node without a parent gives
    /// false.
    /// </summary>
    public bool IsHDD => RecoveryNodeParent != null && RecoveryNodeParent.IsSystem;

    #endregion
  }
}
