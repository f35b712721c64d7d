/*
 * A single-method contract for deleting the file at a given path.
 */
namespace DorbeVex.Client.Library.Core.Caching
{
    public interface IFileRemover
    {
        void DeleteFile( string path );
    }
}
