/*
 * Three members that tell file-system, Exchange and SQL shadow-copy operations apart.
 */
namespace DorbeVex.Client.Library.Core.ShadowCopy
{
    public enum OperationType
    {
        FileSystem,
        MsExchange,
        MsSql,
    }
}
