using VALSAFEN.Client.Core.Engines.Domain;
using System;
namespace VALSAFEN.Client.Core.Engines.Backup;

/// <summary>
/// Represents catalog entry poiting to a baseline entry. Used during fast folder/file rename.
/// </summary>
public class LinkedFile : BackupsetFile
{
    private readonly DataUnit _original;
    private long _baselineId;

    /// <summary>
    /// The base gets no name; the target path is set directly and the original is required
    /// non-null.
    /// </summary>
    public LinkedFile(DataUnit original, string targetFile) : base(null)
    {
        this.name = Guard.AgainstNullOrEmpty(targetFile, nameof(targetFile));
        _original = Guard.AgainstNull(original, nameof(original));
    }

    /// <summary>
    /// Id of entry in protectDB
    /// </summary>
    public override long ID
    {
        get => _baselineId;
        // Setting the ID also sets it on the original entry, keeping both pointing to the same
        // baseline row.
        set
        {
            _baselineId = value;
            if (_original != null) _original.ID = value;
        }
    }

    /// <summary>
    /// Protect path and end of backup are taken from the original entry, so the renamed copy reuses
    /// its protected data.
    /// </summary>
    public override string ProtectPath()
    {
        return _original.ProtectPath();
    }

    public override void EndBackup()
    {
        _original.EndBackup();
    }
}
