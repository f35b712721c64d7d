/*
 * A file node in the recovery tree that stores the file's backup ID, date, size and version list,
 * and exposes itself through IRecoveryNode.
 */
using System;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Domain.FileTree;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;

namespace VALSAFEN.Client.Core.Recovery.Tree
{
  public class RecoveryFileNode : FileNode, IRecoveryNode
  {
    public RecoveryFileNode(String name, Node parent)
      : base(name, parent)
    {
    }

    public bool InfoLoaded { get; set; }
    
    public long FileID { get; set; }

    public DateTime BackupDate { get; set; }

    public long FileSize { get; set; }

    public FileVersion[] FileVersions { get; set; }

    #region IRecoveryNode

    /// <summary>
    /// The cast throws if the parent node does not implement IRecoveryNode; a null parent gives
    /// null.
    /// </summary>
    public IRecoveryNode RecoveryNodeParent { get { return (IRecoveryNode)Parent; } }

    public IRecoveryNode GetRecoveryNodeChild(int idx)
    {
      return (IRecoveryNode)Get(idx);
    }

    public String RecoveryName { get { return Name.Replace("\\", ""); } }

    public String FullPath { get { return Path; } }

    /// <summary>
    /// Always false, and assignments are ignored.
    /// </summary>
    public bool IsSystem { get { return false; } set { } }

    #endregion
  }
}
