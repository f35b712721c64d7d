/*
 * Tells whether a path is present, absent or unreadable, and gives its size and UTC modify time.
 */
namespace VALSAFEN.Client.Core.Engines.Migration
{
    public enum FileFactsAnswer { Present, Absent, Unreadable }

    public interface IFileFacts
    {
        FileFactsAnswer Read(string path, out long sizeBytes, out System.DateTime modifyDateUtc);
    }
}
