/*
 * Kinds of license restriction, with None at zero and the rest numbered 1 through 6.
 */
namespace Jalderia.ObjectModel.Licensing
{
    public enum LicenseRestriction
    {
        None = 0,
        SibStorageSize,
        Platform,
        EsxConnection,
        EsxBackup,
        BackupStrategy,
        StorageMediumType
    }
}
