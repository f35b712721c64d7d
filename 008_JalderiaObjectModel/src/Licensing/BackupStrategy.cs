/*
 * Backup strategy used in licensing; Full, with the value zero, is its only member.
 */
namespace Jalderia.ObjectModel.Licensing
{
    public enum BackupStrategy
    {
        Full = 0
    }
}
